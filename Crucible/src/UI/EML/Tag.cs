/*
 * Holds a tag name and an optional map of attribute names to values, both readable only through
 * getters.
 */
using System.Collections.Generic;

namespace Crucible.UI.EML
{
    public class Tag
    {
        string name;
        Dictionary<string, string> attributes;
        public string Name
        {
            get
            {
                return this.name;
            }
        }
        public Dictionary<string, string> Attributes
        {
            get
            {
                return this.attributes;
            }
        }
        /// <summary>
        /// Leaves Attributes null, so callers must check for null before reading it.
        /// </summary>
        public Tag(string name)
        {
            this.name = name;
        }
        public Tag(string name, Dictionary<string, string> attributes)
        {
            this.name = name;
            // Stores the caller's dictionary itself, so later changes to it show through
            // Attributes.
            this.attributes = attributes;
        }
    }
}
