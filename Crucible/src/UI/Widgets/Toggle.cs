using UnityEngine;
using Crucible.Localization;

namespace Crucible.UI.Widgets
{
    /// <summary>
    /// A check box with a label; Changed is raised whenever State changes, by code or by a click.
    /// </summary>
    public class Toggle : Widget
    {
        public delegate void ChangedEventHandler(bool state);
        public event ChangedEventHandler Changed;

        [SerializeField] bool state;
        public bool State {
            get { return state; }
            set {
                if (state == value)
                    return;
                state = value;
                if (Changed != null)
                    Changed(state);
            }
        }

        public Toggle()
        {
            Style = "toggle";
        }

        public override void DrawGUI()
        {
            State = GUI.Toggle(DrawRect, state, Localizer.Translate(Text), GetStyle(Style));
        }
    }
}
