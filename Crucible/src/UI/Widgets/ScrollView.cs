using UnityEngine;

namespace Crucible.UI.Widgets
{
    /// <summary>
    /// Scrolls its children inside its rect; ViewRect is the area they cover, in the view's own
    /// coordinates.
    /// </summary>
    public class ScrollView : Widget
    {
        [SerializeField] Rect viewRect;
        public Rect ViewRect {
            get { return viewRect; }
            set { viewRect = value; }
        }

        Vector2 scrollPosition = Vector2.zero;

        public override void BeginGUI()
        {
            // Inside the scroll view the origin is its own corner, so the children are drawn
            // offset back by its position.
            ChildOffset = new Vector2(-DrawRect.x, -DrawRect.y);
            scrollPosition = GUI.BeginScrollView(DrawRect, scrollPosition, ViewRect);
        }

        public override void EndGUI()
        {
            GUI.EndScrollView();
        }
    }
}
