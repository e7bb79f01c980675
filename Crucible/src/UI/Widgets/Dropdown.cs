/*
 * Single-choice dropdown. The control shows the translated label of the selected option beside a
 * square nub button, and either button toggles a scroll list of option buttons that is built on
 * demand. Options are kept in two parallel serialized lists of keys and labels. These lists are
 * mirrored into a key-to-label dictionary that drawing reads directly, and OnEnable rebuilds that
 * dictionary from the lists. Picking a row sets Value, which raises Changed, and hides the list;
 * DrawGUI detaches the list on its next call.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Crucible.Extensions;
using Crucible.Collections;

namespace Crucible.UI.Widgets
{
    public class Dropdown : Widget
    {
        public delegate void ChangeHandler(string value);
        public event ChangeHandler Changed;

        /// <summary>
        /// Parallel lists: optionValues[i] is the key whose label is optionLabels[i]. These lists
        /// are what gets serialized; the dictionary below has no SerializeField.
        /// </summary>
        [SerializeField] List<string> optionValues;
        [SerializeField] List<string> optionLabels;
        /// <summary>
        /// Cache read directly by DrawGUI and AttachListWidget. It is filled only through the
        /// Options getter or setter, so it stays empty until one of them runs.
        /// </summary>
        Dictionary<string, string> options = new Dictionary<string, string>();
        public Dictionary<string, string> Options {
            get {
                // The getter rebuilds and replaces the cached dictionary from the two lists on
                // every read. Dictionary.Add throws if a key appears twice in optionValues.
                options = new Dictionary<string, string>();
                foreach (Pair<string, string> item in optionValues.Zip(optionLabels))
                    options.Add(item.First, item.Second);
                return options;
            }
            set {
                // Keeps the caller's dictionary as the cache and regenerates both lists in its
                // enumeration order, so keys and labels stay index-aligned.
                options = value;
                optionValues = options.Select(x => x.Key).ToList();
                optionLabels = options.Select(x => x.Value).ToList();
            }
        }
        [SerializeField] string selection;
        /// <summary>
        /// Unlike Value, setting Selection does not raise Changed.
        /// </summary>
        public string Selection {
            get { return selection; }
            set { selection = value; }
        }

        [SerializeField] bool dropUp;
        public bool DropUp {
            get { return dropUp; }
            set { dropUp = value; }
        }

        bool listVisible = false;

        ScrollView listWidget;

        /// <summary>
        /// Each list row is as tall as the closed control.
        /// </summary>
        private float rowHeight {
            get { return DrawRect.height; }
        }

        /// <summary>
        /// Unscaled cap on the list's height; AttachListWidget multiplies it by the UI scale when
        /// ScaleToDPI is set.
        /// </summary>
        [SerializeField] float maxListHeight = 200; 
        public float MaxListHeight {
            get { return maxListHeight; }
            set { maxListHeight = value; }
        }

        [SerializeField] string valueButtonStyle;
        public string ValueButtonStyle {
            get { return valueButtonStyle; }
            set {
                valueButtonStyle = value;
            }
        }

        [SerializeField] string nubButtonStyle;
        public string NubButtonStyle {
            get { return nubButtonStyle; }
            set {
                nubButtonStyle = value;
            }
        }

        [SerializeField] string listStyle;
        public string ListStyle {
            get { return listStyle; }
            set {
                listStyle = value;
            }
        }

        [SerializeField] string listButtonStyle;
        public string ListButtonStyle {
            get { return listButtonStyle; }
            set {
                listButtonStyle = value;
            }
        }

        /// <summary>
        /// Options is assigned before the lists are replaced with fresh empty ones. Value is set
        /// while Changed can have no subscribers, so no event fires here.
        /// </summary>
        public Dropdown()
        {
            Options = new Dictionary<string, string>();
            optionValues = new List<string>();
            optionLabels = new List<string>();
            Style        = "button";
            Value        = "";

            ValueButtonStyle = "button";
            NubButtonStyle = "button";
            ListStyle = "box";
            ListButtonStyle = "button";

            DropUp = false;
        }

        /// <summary>
        /// Rebuilds the cached dictionary from the lists through the Options setter, which also
        /// rewrites the lists in dictionary order.
        /// </summary>
        void OnEnable()
        {
            var dict = new Dictionary<string, string>();
            foreach (var pair in optionValues.Zip(optionLabels))
                dict.Add(pair.First, pair.Second);
            Options = dict;
        }

        /// <summary>
        /// Uses the same backing field as Selection, but every assignment raises Changed, even when
        /// the value is unchanged.
        /// </summary>
        public string Value {
            get { return selection; }
            set {
                selection = value;
                if (Changed != null)
                    Changed.Invoke(selection);
            }
        }

        /// <summary>
        /// Builds a scroll list with one button per option, each one row high, placed above the
        /// control when dropUp. The list is widened by one row height, leaving room for a
        /// scrollbar, and its height is capped at maxListHeight (scaled by UI scale when
        /// ScaleToDPI); a list that drops up is raised by its capped height.
        /// </summary>
        void AttachListWidget(float width)
        {
            listWidget         = ScriptableObject.CreateInstance<ScrollView>();
            listWidget.Layer   = "top";
            listWidget.HAlign  = HorizontalAlignment.Left;
            listWidget.VAlign  = dropUp ? VerticalAlignment.Bottom : VerticalAlignment.Top;
            listWidget.Style   = listStyle;
            // Example with 3 options and a 20-unit row: dropping up starts at (0, -60, 0, 60),
            // dropping down at (0, 0, 0, 60). The width is filled in below.
            listWidget.LocalRect = dropUp
                ? new Rect(0, options.Count * -rowHeight, 0, options.Count * rowHeight)
                : new Rect(0, 0, 0, options.Count * rowHeight);

            float count = 0;
            foreach (var option_in in options)
            {
                // Captured per iteration, so each button's handler sets its own key rather than
                // the last one.
                var option = option_in.Key;
                var button = ScriptableObject.CreateInstance<Button>();
                button.Layer          = "top";
                button.Style          = listButtonStyle;
                button.Text           = option_in.Value;
                // Clearing listVisible only flags the list; DrawGUI removes it on its next call.
                button.Clicked       += (() => {
                                             Value        = option;
                                             listVisible = false;
                                         });
                button.LocalRect = new Rect(0, count, 0, rowHeight);
                count += rowHeight;
                listWidget.AddChild(button);
            }
            var temp = listWidget.LocalRect;
            temp.width = width;
            // ViewRect spans every row even when the visible height is capped, which gives the
            // scroll view its scrollable range.
            listWidget.ViewRect  = new Rect(temp.x, temp.y, width, options.Count * rowHeight);
            // With 15 rows of 20, maxListHeight 200 and no DPI scaling, the content is 300 and the
            // height becomes 200, so a drop-up list sits at y = -200.
            var height = Mathf.Min(temp.height, maxListHeight * (ScaleToDPI ? UserInterface.GetUIScale() : 1));
            listWidget.LocalRect = new Rect(temp.x, dropUp ? -height : temp.y, temp.width + rowHeight, height);

            // Rows take the passed width, not the widened list width, so they stop short of the
            // extra strip.
            foreach (var item in listWidget.Children)
            {
                temp = item.LocalRect;
                temp.width = width;
                item.LocalRect = temp;
            }

            AddChild(listWidget);
        }

        public override void DrawGUI()
        {
            // The value area is the rect minus a square of side DrawRect.height on the right,
            // which is the nub. For example, DrawRect (10, 5, 150, 20) gives area (10, 5, 130, 20)
            // and nub (140, 5, 20, 20).
            var area     = new Rect(DrawRect.x, DrawRect.y, DrawRect.width - DrawRect.height, DrawRect.height);
            var nubarea  = new Rect(DrawRect.x + DrawRect.width - rowHeight, DrawRect.y, DrawRect.height, DrawRect.height);

            string val;

            // A selection that is not among the keys leaves val null, so the value button shows an
            // empty string.
            options.TryGetValue(selection, out val);
            if (GUIHax.Button(area, Localization.Localizer.Translate(val ?? ""), GetStyle(valueButtonStyle)))
            {
                listVisible = !listVisible;
            }
            if (GUIHax.Button(nubarea, "", GetStyle(nubButtonStyle)))
            {
                listVisible = !listVisible;
            }

            // The list is built once when opened and dropped when closed, so option changes made
            // while it is open appear only after reopening. Passing area.width makes the list,
            // widened by one row, as wide as the whole control: 130 + 20 = 150.
            if (listVisible && listWidget == null)
            {
                AttachListWidget(area.width);
            }
            else if (!listVisible && listWidget != null)
            {
                RemoveChild(listWidget);
                listWidget = null;
            }
        }

    }

}
