using UnityEngine;

namespace Crucible.UI {
	/// <summary>
	/// Contains experimental GUI methods.
	/// </summary>
	public class GUIHax {
		/// <summary>
		/// Draw a button.
		/// </summary>
		/// <param name="bounds">Bounding box of the button.</param>
		/// <param name="label">Button label.</param>
		/// <param name="style">Button style.</param>
		/// <returns>True if the button was clicked.</returns>
		public static bool Button(Rect bounds, string label, GUIStyle style) {
			// Every widget button goes through this one point, so changing it affects Button and
			// HoverButton together.
			return GUI.Button(bounds, label, style);
		}
	}
}
