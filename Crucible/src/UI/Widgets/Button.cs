/*
 * A widget that draws a localized label and raises Clicked when pressed. When disabled, it draws
 * in DisabledStyle and never raises Clicked; Click raises the event from code whatever Enabled is.
 */
using UnityEngine;
using Crucible.Localization;
using System.Runtime.CompilerServices;

namespace Crucible.UI.Widgets {
	/// <summary>
	/// A simple button widget.
	/// </summary>
	public class Button : Widget {
		public delegate void ClickedEventHandler();
		
		/// <summary>
		/// Method to execute when the button is pressed.
		/// </summary>
		public event ClickedEventHandler Clicked;

		[SerializeField] bool enabled = true;
		[SerializeField] string disabledStyle;
		
		
		public bool Enabled {
			get {
				return enabled;
			} set {
				enabled = value;
			}
		}

		public string DisabledStyle {
			get {
				return disabledStyle;
			} set {
				disabledStyle = value;
			}
		}
		
		public Button() : base() {
			Style = "button";
			Enabled = true;
			DisabledStyle = "button-disabled";
		}
		
		public override void DrawGUI() {
			if (enabled) {
				// The GUI button returns true only for the event that completes a press, so each
				// click fires Clicked once.
				if (GUIHax.Button(DrawRect, Localizer.Translate(Text), GetStyle(Style))) {
					if (Clicked != null) {
						Clicked();
					}
				}
			} else {
				// The click result is discarded, so a disabled button still draws but never
				// reacts.
				GUIHax.Button(DrawRect, Localizer.Translate(Text), GetStyle(disabledStyle));
			}
		}
		
		public void Click() {
			if (Clicked != null) {
				Clicked();
			}
		}
	}
}
