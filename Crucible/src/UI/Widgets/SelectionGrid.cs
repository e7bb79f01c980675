/*
 * Draws a grid of localized buttons and keeps a selected string value in step with it. Display
 * names and their values are two parallel serialized lists. optionIndexMap maps each value to its
 * index so that setting Value can find the highlighted cell, with -1 meaning none. Each DrawGUI
 * draws the grid in the normal or the disabled style. A click on a new cell while enabled is
 * written back through Value, which raises Changed.
 */
using Crucible.Extensions;
using Crucible.Localization;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Crucible;
using Crucible.Collections;

namespace Crucible.UI.Widgets
{
    public class SelectionGrid : Widget
    {
        public delegate void ChangedEventHandler(string value);

        [SerializeField]
        private string value;

        public event ChangedEventHandler Changed;

        [SerializeField]
        private int columnsPerRow = 1;

        /// <summary>
        /// Index into optionValues of the highlighted cell, or -1 when Value matches no option. It
        /// is not serialized and changes only in the Value and Options setters.
        /// </summary>
        private int selection = -1;

        [SerializeField]
        private List<string> optionNames = new List<string>();

        [SerializeField]
        private List<string> optionValues = new List<string>();

        /// <summary>
        /// Rebuilt only by the Options setter. If a value appears twice, the later index wins.
        /// </summary>
        private Dictionary<string, int> optionIndexMap = new Dictionary<string, int>();

        [SerializeField]
        private bool enabled = true;

        [SerializeField]
        private string disabled_style = "button";

        public string Value
        {
            get { return value; }
            set
            {
                this.value = value;

                // Changed fires on every set, even for an unchanged value, and before selection is
                // recalculated.
                if (Changed != null)
                {
                    Changed(value);
                }

                int index;
                if (optionIndexMap.TryGetValue(value, out index))
                {
                    selection = index;
                }
                else
                {
                    selection = -1;
                }
            }
        }

        public int ColumnsPerRow
        {
            get { return columnsPerRow; }
            // Counts of zero or less become 1, so setting -3 stores 1.
            set { columnsPerRow = (value > 0) ? value : 1; }
        }

        public string DisabledStyle
        {
            get { return disabled_style; }
            set { disabled_style = value; }
        }

        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        public Dictionary<string, string> Options
        {
            get
            {
                var d = new Dictionary<string, string>();
                // Pairs the two lists by position: each key is an option value and each entry its
                // display name. A repeated value makes Add throw.
                foreach (var pair in optionValues.Zip(optionNames))
                {
                    d.Add(pair.First, pair.Second);
                }
                return d;
            }
            set
            {
                // Cell order follows the enumeration order of the given dictionary.
                optionNames = value.Select(x => x.Value).ToList();
                optionValues = value.Select(x => x.Key).ToList();
                optionIndexMap = new Dictionary<string, int>();
                for (int i = 0; i < optionValues.Count; i++)
                {
                    optionIndexMap[optionValues[i]] = i;
                }
                // The selection follows Value into the new options.
                int index;
                selection = optionIndexMap.TryGetValue(this.value ?? "", out index) ? index : -1;
            }
        }

        public SelectionGrid()
        {
            Style = "button";
            Options = new Dictionary<string, string>();
            Value = "";
            ColumnsPerRow = 1;
        }

        public override void DrawGUI()
        {
            string[] names = new string[optionNames.Count];
            for (int i = 0; i < optionNames.Count; i++)
                names[i] = Localizer.Translate(optionNames[i]);
                                               
            // With selection at -1, no cell is shown as pressed.
            int newSel = GUI.SelectionGrid(DrawRect, selection, names, columnsPerRow, (enabled) ? GetStyle(Style) : GetStyle(DisabledStyle));

            // Clicks while disabled are drawn but ignored, so the stored value and selection stay
            // as they were.
            if (newSel != selection && enabled)
            {
                Value = optionValues[newSel];
            }
        }
    }
}
