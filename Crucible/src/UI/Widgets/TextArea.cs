/*
 * Multi-line text box: each draw shows Text in Unity's text area, capped at MaxLength characters.
 * On any edit it stores the result in Text and raises Changed with it.
 */
using UnityEngine;

namespace Crucible.UI.Widgets {
    public class TextArea : Widget {

        [SerializeField] int maxLength;
        public int MaxLength {
            get {return maxLength;}
            set {maxLength = value;}
        }

        public delegate void ChangeHandler(string newText);
        public event ChangeHandler Changed;

        public TextArea() {
            Style = "textArea";
            Text = "";
            MaxLength = 500;
        }

        public override void DrawGUI() {
            var oldText = string.Copy(Text);
            string newText = GUI.TextArea(DrawRect, oldText, maxLength, GetStyle(Style));
            // Changed fires only when the returned text differs.
            if (string.Compare(oldText, newText) != 0) {
                Text = newText;
                if (Changed != null) Changed.Invoke(newText);
            }
        }
    }
}
