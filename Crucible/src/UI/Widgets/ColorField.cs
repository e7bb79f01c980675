/*
 * Lets the user pick a color, only inside the editor. DrawGUI finds UnityEditor's
 * EditorGUI.ColorField by reflection, draws it over DrawRect and writes back any new color through
 * the Color setter, which raises Changed. Outside the editor, drawing throws.
 */
using System;
using UnityEngine;
using Crucible;

namespace Crucible.UI.Widgets
{
    public class ColorField : Widget
    {
        public delegate void ChangeHandler(Color c);

        [SerializeField]
        private Color color;

        public event ChangeHandler Changed;

        public Color Color
        {
            get { return color; }
            set
            {
                color = value;
                if (Changed != null)
                    Changed(color);
            }
        }

        public ColorField()
        {
            Color = Color.white;
        }

        public override void DrawGUI()
        {
            if (Application.isEditor)
            {
                var editorType = Type.GetType("UnityEditor.EditorGUI,UnityEditor");

                var methodInfo = editorType.GetMethod("ColorField", new[] { typeof(Rect), typeof(Color) });
                if (methodInfo != null)
                {
                    Color c = (Color)methodInfo.Invoke(null, new object[] { DrawRect, Color });
                    // Assigning only on a real change keeps Changed from firing every frame,
                    // because the setter raises it on each assignment.
                    if (c != Color)
                    {
                        Color = c;
                    }
                }
            }
            else
            {
                throw new Exception("Son you can't use ColorField at runtime.  Get on my level.");
            }
        }
    }
}
