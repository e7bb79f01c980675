using UnityEngine;
using Crucible.Localization;
using System;
using System.Runtime.CompilerServices;

namespace Crucible.UI.Widgets {
	/// <summary>
	/// Like Button, but has additional MouseEntered, MouseExited and MouseOver events.
	/// </summary>
	public class HoverButton : Widget {
		[SerializeField] bool enabled = true;
		[SerializeField] string disabledStyle;

		public delegate void ClickedEventHandler();

		/// <summary>
		/// Method to execute when the button is pressed.
		/// </summary>
		public event ClickedEventHandler Clicked;

		/// <summary>
		/// An event raised when the cursor enters the button.
		/// </summary>
		public event Action MouseEntered;
		
		/// <summary>
		/// An event raised when the cursor exits the button.
		/// </summary>
		public event Action MouseExited;

		/// <summary>
		/// An event raised every update frame when the cursor is inside the button.
		/// At the time this fires, the Clicked event has already been raised.  This
		/// event is useful for modifying the appearance of the button as a whole based
		/// on mouse over behavior outside of the MouseEntered and MouseExited contexts.
		/// </summary>
		public event Action MouseOver;

		/// <summary>
		/// Whether this widget should be enabled for input.
		/// </summary>
		public bool Enabled {
			get {
				return enabled;
			} set {
				enabled = value;
			}
		}

		/// <summary>
		/// Style to use when the button is disabled.
		/// </summary>
		public string DisabledStyle {
			get {
				return disabledStyle;
			} set {
				disabledStyle = value;
			}
		}
		
		public HoverButton() : base() {
			Style = "button";
			Enabled = true;
			DisabledStyle = "button-disabled";
		}
		
		/// <summary>
		/// Remembers the previous frame's hover state so that entering and leaving each fire once.
		/// </summary>
		bool mouseOver = false;
		
		public override void DrawGUI() {
			if (enabled) {
				// The disabled branch below still draws a button but ignores its click result, and
				// hover tracking is skipped there, so mouseOver keeps its last value.
				if (GUIHax.Button(DrawRect, Localizer.Translate(Text), GetStyle(Style))) {
					if (Clicked != null) {
						Clicked();
					}
				}
				
				// Hover is checked after the click, which is why Clicked has already been raised
				// when MouseOver fires.
				if (DrawRect.Contains(UserInterface.GetMousePosition())) {
					var over = mouseOver;
					mouseOver = true;
					
					if (!over && MouseEntered != null) {
						MouseEntered();
					}
					
					if (MouseOver != null) {
						MouseOver();
					}
				} else if (mouseOver) {
					mouseOver = false;
					
					if (MouseExited != null) {
						MouseExited();
					}
				}
			} else {
				GUIHax.Button(DrawRect, Localizer.Translate(Text), GetStyle(disabledStyle));
			}
		}
		
		/// <summary>
		/// Raises Clicked no matter whether the button is enabled.
		/// </summary>
		public void Click() {
			if (Clicked != null) {
				Clicked();
			}
		}
	}
}
