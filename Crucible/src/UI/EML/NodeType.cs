/*
 * Enumerates the token kinds: a word, an opening tag, or a closing tag.
 */
#pragma warning disable 1591
using UnityEngine;
using Crucible;

namespace Crucible.UI.EML {
public enum NodeType {
    Word,
    Tag,
    TagCloser,
}

}
#pragma warning restore 1591
