/*
 * Horizontal slider widget: DrawGUI draws Unity's slider over the widget rect, and when the user
 * drags it, stores the new value and raises Changed. Setting Value in code also raises Changed.
 */
using UnityEngine;
using Crucible.Extensions;

namespace Crucible.UI.Widgets
{
    public class HorizontalSlider : Widget
    {
        public event ChangedEventHandler Changed;
        public delegate void ChangedEventHandler(float value);

        [SerializeField] float currentValue;
        public float Value {
            get { return currentValue; }
            set {
                // Raises Changed on every assignment, whether or not the value differs.
                currentValue = value;
                if (Changed != null)
                    Changed.Invoke(currentValue);
            }
        }

        [SerializeField] float minValue;
        /// <summary>
        /// Changing the bounds does not clamp the stored value.
        /// </summary>
        public float MinValue {
            get { return minValue; }
            set { minValue = value; }
        }

        [SerializeField] float maxValue;
        public float MaxValue {
            get { return maxValue; }
            set { maxValue = value; }
        }

        [SerializeField] string thumbStyle;
        public string ThumbStyle {
            get { return thumbStyle; }
            set { thumbStyle = value; }
        }

        public HorizontalSlider()
        {
            Style      = "horizontalSlider";
            ThumbStyle = "horizontalSliderThumb";

            Value    = 0;
            MinValue = 0;
            MaxValue = 1;
        }


        public override void DrawGUI()
        {
            // The comparison means Changed fires only for a real move, not on every repaint.
            var newValue = GUI.HorizontalSlider(DrawRect, currentValue, minValue, maxValue, GetStyle(Style), GetStyle(thumbStyle));
            if (newValue != currentValue)
            {
                currentValue = newValue;
                if (Changed != null)
                    Changed.Invoke(currentValue);
            }
        }

    }

}
