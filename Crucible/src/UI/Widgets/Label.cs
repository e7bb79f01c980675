/*
 * Text widget that renders either plain text as one label or light markup with word wrapping,
 * styles and clickable links. For markup, CreateRawLines parses the translated Text into word and
 * space chunks sized in the current style and splits them at br tags, using a stack to restore the
 * style when a, font, b or i closes. CacheTextFormatted then wraps those chunks into positioned
 * lines. DrawGUI rebuilds the cached lines whenever they are marked dirty, the draw rect changes,
 * or Text changes. It then draws each chunk as a label or, for links, as a button that opens its
 * href.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Crucible.UI.EML;
using Crucible.Extensions;

namespace Crucible.UI.Widgets
{
    public class Label : Widget
    {
        [SerializeField] bool  formatted;
        public bool Formatted {
            get { return formatted; }
            set {
                formatted = value;
                dirty     = true;
            }
        }

        /// <summary>
        /// Counts the cached lines, so it is 0 before the first layout. A formatted layout always
        /// ends with one extra, empty line.
        /// </summary>
        public int LineCount {
            get { return lines.Count; }
        }

        /// <summary>
        /// Rect starts as the measured size; layout sets x and y relative to DrawRect, and the
        /// line's Offset is added at draw time.
        /// </summary>
        class Chunk
        {
            public Rect Rect;
            public string Text;
            public BlockStyle Style;
        }

        class Line
        {
            public Vector2 Offset = Vector2.zero;
            public Vector2 Size = Vector2.zero;
            public List<Chunk> Chunks = new List<Chunk>();
        }

        /// <summary>
        /// Only the constructor that takes a link marks a style as a link.
        /// </summary>
        class BlockStyle
        {
            public GUIStyle Style;
            public bool IsLink;
            public string LinkHref;

            public BlockStyle(GUIStyle s)
            {
                Style = s;
            }

            public BlockStyle(GUIStyle s, string link)
            {
                Style    = s;
                IsLink   = true;
                LinkHref = link;
            }
        }

        /// <summary>
        /// Together with dirty and cacheRect, decides in DrawGUI when the cached lines are stale.
        /// </summary>
        string lastText = "";
        bool dirty = false;
        Rect cacheRect;

        List<Line> lines = new List<Line>();

        /// <summary>
        /// Forces a layout on the next DrawGUI after the widget is enabled.
        /// </summary>
        void OnEnable()
        {
            dirty = true;
        }

        void CacheTextUnformatted()
        {
            // Unformatted text is one chunk spanning the whole rect with a zero line offset, so
            // any wrapping is left to the GUI style.
            var raw_chunk = new Chunk()
            {
                Rect = DrawRect,
                Text = Localization.Localizer.Translate(Text),
                Style = new BlockStyle(GetStyle(Style))
            };

            var raw_line = new Line()
            {
                Offset = Vector2.zero,
                Chunks = { raw_chunk }
            };

            lines.Clear();
            lines.Add(raw_line);
        }

        void CacheTextFormatted()
        {
            CacheTextFormatted(DrawRect.width);
        }

        void CacheTextFormatted(float drawWidth)
        {
            var default_style = new BlockStyle(GetStyle(Style));
            // The wrapping width excludes the style's left and right padding, and the cursor
            // begins at the content offset plus the top-left padding.
            var draw_width = drawWidth - default_style.Style.padding.horizontal;
            
            var raw_lines = CreateRawLines();
            lines.Clear();

            Vector2 cursor = default_style.Style.contentOffset;
            cursor += new Vector2(default_style.Style.padding.left, default_style.Style.padding.top);
            Vector2 start = new Vector2(cursor.x, cursor.y);
            BlockStyle previous_chunk_style = default_style;

            var current_line = new Line()
            {
                Offset = cursor,
            };

            foreach (var rawline in raw_lines)
            {
                foreach (var chunk in rawline)
                {
                    previous_chunk_style = chunk.Style;

                    // The gap before a chunk is the width of "i" in the preceding chunk's style.
                    // There is no gap before a line's first chunk or before "." and ",", so
                    // punctuation hugs the previous word.
                    float measureBuffer = 0;
                    if (current_line.Chunks.Count > 0 && chunk.Text != "." && chunk.Text != ",")
                        measureBuffer = current_line.Chunks[current_line.Chunks.Count - 1].Style.Style.CalcSize(new GUIContent("i")).x;


                    float measured_width = chunk.Rect.width + measureBuffer;

                    // Example with draw_width 100 and a gap of 5: chunks of 40 and 40 fill the
                    // line to 85. A third chunk of 30 needs 35, and 120 exceeds 100, so the line
                    // is closed and the chunk starts the next one with its gap removed.
                    if (current_line.Chunks.Count > 0 && current_line.Size.x + measured_width > draw_width)
                    {
                        cursor.y += current_line.Size.y;
                        cursor.x = start.x;
                        measured_width -= measureBuffer;
                        lines.Add(current_line);

                        current_line = new Line()
                        {
                            Offset = new Vector2(cursor.x, cursor.y)
                        };
                    }

                    // After a wrap the new line is empty, so every chunk is placed; a single chunk
                    // wider than draw_width sits alone and overflows.
                    if (current_line.Chunks.Count == 0 || current_line.Size.x + measured_width <= draw_width)
                    {
                        current_line.Size.x   += measured_width;
                        current_line.Size.y    = Mathf.Max(current_line.Size.y, chunk.Rect.height);
                        // Chunk x is measured from the line's start (plus DrawRect.x), because
                        // DrawGUI adds line.Offset, which holds the padding and content offset.
                        chunk.Rect.x  = cursor.x - start.x + (current_line.Chunks.Count == 0 ? 0 : measureBuffer);
                        chunk.Rect.x += DrawRect.x;
                        // Chunk y stays at DrawRect.y; vertical placement comes entirely from
                        // line.Offset.
                        chunk.Rect.y += DrawRect.y;
                        current_line.Chunks.Add(chunk);
                        cursor.x += measured_width;
                    }
                }

                // Each raw line advances by at least 0.85 of the last chunk style's line height,
                // so an empty raw line from consecutive br tags still adds vertical space.
                cursor.y += Mathf.Max(current_line.Size.y, previous_chunk_style.Style.lineHeight * 0.85f);
                cursor.x  = start.x;
                lines.Add(current_line);

                current_line = new Line()
                {
                    Offset = new Vector2(cursor.x, cursor.y)
                };
            }
            // The trailing line added here is always empty.
            lines.Add(current_line);
        }


        void CacheTextLayout()
        {
            dirty     = false;
            // Records the rect the layout was built for, so DrawGUI can detect a move or resize.
            cacheRect = DrawRect;
            if (!formatted)
            {
                CacheTextUnformatted();
            }
            else
            {
                CacheTextFormatted();
            }
        }

        public void ForceFormat()
        {
            // Only marks the layout stale; it is rebuilt on the next DrawGUI.
            dirty = true;
        }

        /// <summary>
        /// Lays out at the given width and returns the span between the topmost and bottommost
        /// chunk tops; chunk heights are not included, so a single line, or no text, returns 0.
        /// Also overwrites the cached lines.
        /// </summary>
        public float ComputeHeight(float width)
        {
            // Uses the formatted layout even when Formatted is off, and leaves dirty and cacheRect
            // untouched, so the next DrawGUI may lay out again.
            LocalRect = LocalRect.WithWidth(width);

            CacheTextFormatted(width);

            // Sentinels: with no chunks, max stays below min and 0 is returned. Two lines with
            // offsets at y 2 and 22 return 20, since DrawRect.y cancels out.
            float min = 10000;
            float max = -10000;
            Vector2 offset;
            Rect rect;

            foreach (var line in lines)
            {
               
                offset = line.Offset;
                foreach (var chunk in line.Chunks)
                {
                    rect    = chunk.Rect;
                    rect.x += offset.x;
                    rect.y += offset.y;

                    if (rect.y < min)
                        min = rect.y;

                    if (rect.y > max)
                        max = rect.y;
                }
            }

            return max < min ? 0 : max - min;
        }

        List<List<Chunk>> CreateRawLines()
        {
            var rtn           = new List<List<Chunk>>();
            var buffer        = new List<Chunk>();
            
            var default_style = new BlockStyle(GetStyle(Style));
            // Clipping is set to Overflow so text can draw past its rect.
            default_style.Style.clipping = TextClipping.Overflow;

            var style_stack = new Stack<BlockStyle>();
            // Markup is parsed after translation, so translated strings may carry their own tags.
            var parser      = new Parser(Localization.Localizer.Translate(Text));

            foreach (var node in parser)
            {
                switch (node.Type)
                {
                    case NodeType.Word:
                        {
                            // Word chunks take their width from the current style and 80% of its
                            // height, which sets how tall the line becomes.
                            var size = default_style.Style.CalcSize(new GUIContent(node.Word));
                            var c = new Chunk()
                            {
                                Text = node.Word,
                                Style = default_style,
                                Rect = new Rect(0, 0, size.x * 1f, size.y * 0.8f)
                            };
                            buffer.Add(c);
                            break;
                        }
                    case NodeType.Tag:
                        {
                            switch (node.Tag.Name)
                            {
                                case "a":
                                    {
                                        // Links take the attributes as their style, including
                                        // href, and are tinted cyan. Each opener pushes the outer
                                        // style so the matching closer can restore it.
                                        style_stack.Push(default_style);
                                        default_style = NewStyle(default_style, node.Tag.Attributes);
                                        default_style.Style.normal.textColor = Color.cyan;
                                    }
                                    break;
                                case "font":
                                    {
                                        style_stack.Push(default_style);
                                        default_style = NewStyle(default_style, node.Tag.Attributes);
                                    }
                                    break;
                                case "b":
                                    {
                                        style_stack.Push(default_style);
                                        default_style = NewStyle(default_style,
                                                                 new Dictionary<string, string>() { {"style", "bold"} });
                                    }
                                    break;
                                case "i":
                                    {
                                        style_stack.Push(default_style);
                                        default_style = NewStyle(default_style,
                                                                 new Dictionary<string, string>() { {"style", "italic"} });
                                    }
                                    break;
                                case "br":
                                    {
                                        // A br ends the current raw line even when it is empty,
                                        // which gives blank lines in the layout.
                                        rtn.Add(buffer);
                                        buffer = new List<Chunk>();
                                    }
                                    break;
                                case "space":
                                    {
                                        // An explicit space is as wide as "I" in the current
                                        // style.
                                        var s = default_style.Style.CalcSize(new GUIContent("I"));
                                        var c = new Chunk()
                                        {
                                            Text = " ",
                                            Style = default_style,
                                            Rect = new Rect(0, 0, s.x * 1f, s.y * 0.8f)
                                        };
                                        buffer.Add(c);
                                    }
                                    break;
                            }
                            break;
                        }
                    case NodeType.TagCloser:
                        {
                            // Closers pop only for the four style tags; br and space have no
                            // closer effect, and unknown tags are ignored throughout.
                            if (new List<string>() { "font", "b", "i", "a" }.Contains(node.Tag.Name))
                                default_style = style_stack.Pop();
                        }
                        break;
                }

            }

            // Text after the last br becomes a final raw line only if it produced chunks.
            if (buffer.Count > 0)
                rtn.Add(buffer);

            return rtn;
        }

        BlockStyle NewStyle(BlockStyle source, Dictionary<string, string> attr)
        {
            var newstyle = new GUIStyle(source.Style);
            var style    = newstyle.fontStyle;

            // Bold combines with an existing italic into BoldAndItalic, and italic combines with
            // bold; any unrecognized value resets to Normal. The result is applied as fontStyle
            // or, with font resources on, by swapping in a matching font asset.
            if (attr.ContainsKey("style"))
            {
                switch (attr["style"])
                {
                    case "bold":
                        style = newstyle.fontStyle == FontStyle.Italic || newstyle.fontStyle == FontStyle.BoldAndItalic ? FontStyle.BoldAndItalic : FontStyle.Bold;
                        break;
                    case "italic":
                        style = newstyle.fontStyle == FontStyle.Bold || newstyle.fontStyle == FontStyle.BoldAndItalic ? FontStyle.BoldAndItalic : FontStyle.Italic;
                        break;
                    case "bolditalic":
                        style = FontStyle.BoldAndItalic;
                        break;
                    default:
                        style = FontStyle.Normal;
                        break;
                }

                if (!use_font_resources)
                {
                    newstyle.fontStyle = style;
                } else {
                    newstyle.font = AdjustFontResource(newstyle.font, style);
                }
            }


            if (attr.ContainsKey("color"))
            {
                // The color attribute is given without the leading '#', which is added here.
                newstyle.normal.textColor = ValueConverter.ToColor("#" + attr["color"]);
            }

            if (attr.ContainsKey("size"))
            {
                // int.Parse throws FormatException if size is not an integer.
                newstyle.fontSize = int.Parse(attr["size"]);
            }

            if (attr.ContainsKey("justification"))
            {
                // Only left, centered and right are recognized, always with middle vertical
                // anchoring; other values keep the inherited alignment.
                switch (attr["justification"])
                {
                    case "left":
                        newstyle.alignment = TextAnchor.MiddleLeft;
                        break;
                    case "centered":
                        newstyle.alignment = TextAnchor.MiddleCenter;
                        break;
                    case "right":
                        newstyle.alignment = TextAnchor.MiddleRight;
                        break;
                }
            }
            
            newstyle.clipping = TextClipping.Overflow;

            // Only an href makes the result a link, so a style nested inside a link without its
            // own href is a plain style.
            if (attr.ContainsKey("href"))
            {
                return new BlockStyle(newstyle, attr["href"]);
            }

            return new BlockStyle(newstyle);
        }

        public override void DrawGUI()
        {
            // Layout is rebuilt when marked dirty, when the draw rect differs from the cached one,
            // or when Text changed since the last layout.
            if (dirty || DrawRect != cacheRect || !lastText.Equals(Text))
            {
                lastText = Text;
                CacheTextLayout();
            }

            foreach (var line in lines)
            {
                var offset = line.Offset;
                // First pass: if the mouse is over any link chunk on this line, all link chunks on
                // the line are highlighted together. Each link's hit area is widened by 10.
                bool shouldHighlight = false;
                foreach (var chunk in line.Chunks)
                {
                    var rect = chunk.Rect;
                    rect.x += offset.x;
                    rect.y += offset.y;
                    if (chunk.Style.IsLink)
                    {
                        rect.width += 10;
                        if (rect.Contains(UserInterface.GetMousePosition()))
                        {
                            shouldHighlight = true;
                        }
                    }
                }
                foreach (var chunk in line.Chunks)
                {
                    var rect = chunk.Rect;
                    var style = chunk.Style.Style;
                    rect.x += offset.x;
                    rect.y += offset.y;

                    if (chunk.Style.IsLink)
                    {
                        rect.width += 10;
                        if (shouldHighlight)
                        {
                            style = new GUIStyle(style);
                            style.normal.textColor = Color.white;
                        }
                        if (GUI.Button(rect, chunk.Text, style))
                        {
                            // In a web player the href opens through JavaScript window.open, with
                            // backslashes and single quotes escaped so it stays inside the quoted
                            // string; elsewhere it goes to Application.OpenURL.
                            if (Application.isWebPlayer)
                            {
                                var escaped_href = (chunk.Style.LinkHref ?? "").Replace("\\", "\\\\").Replace("'", "\\'");
                                Application.ExternalEval(String.Format("window.open('{0}')", escaped_href));
                            }
                            else
                            {
                                Application.OpenURL(chunk.Style.LinkHref);
                            }
                        }
                    }
                    else
                    {
                        GUI.Label(rect, chunk.Text, chunk.Style.Style);
                    }
                }
            }
        }


        /// <summary>
        /// When set, bold and italic markup switch to separate font assets instead of setting
        /// fontStyle.
        /// </summary>
        [SerializeField]
        bool use_font_resources;

        public bool UseFontResources {
            get { return use_font_resources; }
            set { use_font_resources = value; }
        }

        /// <summary>
        /// Expects font names shaped as family-style-size, and the regex matches the last three
        /// dash-separated parts. For a font named Family-Medium-16 and Bold, it loads the Resources
        /// path Fonts/Family-Bold-16. It returns the original font when the name does not match or
        /// nothing loads.
        /// </summary>
        private Font AdjustFontResource(Font font, FontStyle desired_style)
        {
            var s_name = font.name; // for instance, Geogrotesque-Medium-16
            var regex  = new Regex(@"([^-]*?)-([^-]*?)-(\d+)$");
            var m      = regex.Match(s_name);
            if (m.Success)
            {
                var family = m.Groups[1].Value;
                var size   = m.Groups[3].Value;
                var style  = "";
                switch (desired_style)
                {
                    case FontStyle.Bold:
                        style = "Bold";
                        break;
                    case FontStyle.BoldAndItalic:
                        style = "BoldAndItalic";
                        break;
                    case FontStyle.Italic:
                        style = "Italic";
                        break;
                    default:
                        style = "Regular";
                        break;
                }

                var path = "Fonts/" + family + "-" + style + "-" + size;
                var f    = Resources.Load(path) as Font;
                if (f != null)
                {
                    return f;
                }
            }
            return font;
        }
    }

}
