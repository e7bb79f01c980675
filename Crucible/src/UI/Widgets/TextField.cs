/*
 * Single-line text input. Each DrawGUI compares the text before and after Unity's GUI.TextField,
 * which caps input at MaxLength characters. On any difference it stores the new Text and raises
 * Changed with it.
 */
using UnityEngine;
using Crucible;

namespace Crucible.UI.Widgets
{
    public class TextField : Widget
    {
        public delegate void ChangeHandler(string newText);

        [SerializeField]
        private int maxLength;

        public int MaxLength
        {
            get { return maxLength; }
            set { maxLength = value; }
        }

        public event ChangeHandler Changed;

        public TextField()
        {
            Style = "textField";
            Text = "";
            MaxLength = 500;
        }

        public override void DrawGUI()
        {
            string oldText = string.Copy(Text);

            string newText = GUI.TextField(DrawRect, oldText, maxLength, GetStyle(Style));

            if (string.Compare(oldText, newText) != 0)
            {
                Text = newText;
                if (Changed != null)
                    Changed(newText);
            }
        }
    }
}
