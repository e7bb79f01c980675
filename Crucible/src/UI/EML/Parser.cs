using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Crucible.UI.EML
{
    /// <summary>
    /// One piece of parsed markup: a word, an opening tag or a closing tag.
    /// </summary>
    public class Node
    {
        public NodeType Type { get; private set; }
        public string Word { get; private set; }
        public Tag Tag { get; private set; }

        public Node(string word)
        {
            Type = NodeType.Word;
            Word = word;
        }

        public Node(NodeType type, Tag tag)
        {
            Type = type;
            Tag = tag;
        }
    }

    /// <summary>
    /// Splits markup into words (separated by white space) and tags: &lt;name a="v" b='v'&gt;,
    /// &lt;/name&gt; and &lt;name/&gt;. Malformed markup throws ParseErrorException.
    /// </summary>
    public class Parser : IEnumerable<Node>
    {
        readonly string text;
        int pos;

        public Parser(string text)
        {
            // A null text is read as empty, so enumerating yields no nodes.
            this.text = text ?? "";
        }

        public IEnumerator<Node> GetEnumerator()
        {
            // Each enumeration restarts at the beginning, so the same parser can be walked more
            // than once.
            pos = 0;
            var word = new StringBuilder();
            while (pos < text.Length)
            {
                char c = text[pos];
                // '<' ends a word even without white space: "ab<b>" gives the word "ab", then the
                // tag.
                if (char.IsWhiteSpace(c) || c == '<')
                {
                    if (word.Length > 0)
                    {
                        yield return new Node(word.ToString());
                        word.Length = 0;
                    }
                    if (c == '<')
                        yield return ParseTag();
                    else
                        pos++;
                }
                else
                {
                    word.Append(c);
                    pos++;
                }
            }
            if (word.Length > 0)
                yield return new Node(word.ToString());
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        Node ParseTag()
        {
            pos++; // '<'
            // The slash must follow '<' directly; "< /b>" throws because ParseName finds a space.
            bool closer = Peek() == '/';
            if (closer)
                pos++;
            string name = ParseName();
            var attributes = new Dictionary<string, string>();
            while (true)
            {
                SkipWhiteSpace();
                char c = Peek();
                if (c == '>')
                {
                    pos++;
                    break;
                }
                // Self-closing needs '/' then '>'; a '/' followed by anything else fails in
                // ParseName below.
                if (c == '/' && !closer && pos + 1 < text.Length && text[pos + 1] == '>')
                {
                    pos += 2;
                    break;
                }
                // Closing tags take no attributes, so anything but '>' after the name throws.
                if (closer)
                    throw new ParseErrorException();
                string key = ParseName();
                SkipWhiteSpace();
                if (Peek() != '=')
                    throw new ParseErrorException();
                pos++;
                SkipWhiteSpace();
                char quote = Peek();
                if (quote != '"' && quote != '\'')
                    throw new ParseErrorException();
                // There are no escapes: a value ends at the next matching quote, so it may hold
                // the other quote but not its own.
                int end = text.IndexOf(quote, pos + 1);
                if (end < 0)
                    throw new ParseErrorException();
                // A repeated key keeps its last value.
                attributes[key] = text.Substring(pos + 1, end - pos - 1);
                pos = end + 1;
            }
            return new Node(closer ? NodeType.TagCloser : NodeType.Tag, new Tag(name, attributes));
        }

        string ParseName()
        {
            int start = pos;
            // A name may start with a digit or '-'; any other character ends it.
            while (pos < text.Length && (char.IsLetterOrDigit(text[pos]) || text[pos] == '_' || text[pos] == '-'))
                pos++;
            if (pos == start)
                throw new ParseErrorException();
            return text.Substring(start, pos - start);
        }

        void SkipWhiteSpace()
        {
            while (pos < text.Length && char.IsWhiteSpace(text[pos]))
                pos++;
        }

        char Peek()
        {
            // Running out of text inside a tag throws, so "<b" is an error.
            if (pos >= text.Length)
                throw new ParseErrorException();
            return text[pos];
        }
    }
}
