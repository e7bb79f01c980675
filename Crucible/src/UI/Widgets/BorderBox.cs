/*
 * Draws a texture as a nine-slice box. The borders split both the texture and DrawRect into a
 * three-by-three grid: corners keep their border size, while edges and centre stretch to fill.
 * updateInnerRect turns the borders into normalized texture coordinates and is rerun when Borders
 * or Texture is set, or on first draw. With ScaleToDPI, the on-screen border widths are scaled by
 * the UI scale divided by ScaleFactor.
 */
using UnityEngine;

namespace Crucible.UI.Widgets {
	public class BorderBox : Widget {
		[SerializeField] RectOffset borders = new RectOffset(0, 0, 0, 0);
		/// <summary>
		/// Divides the scaled border widths, so it must not be zero while ScaleToDPI is on.
		/// </summary>
		[SerializeField] int scale_factor = 1;
		[SerializeField] Texture texture;

		public RectOffset Borders {
			get {
				return borders;
			}
			set {
				borders = value;
				updateInnerRect();
			}
		}

		/// <summary>
		/// Hides the base Texture member; setting it recomputes the texture coordinates, which
		/// depend on the texture's pixel size.
		/// </summary>
		public new Texture Texture {
			get {
				return texture;
			}
			set {
				texture = value;
				updateInnerRect();
			}
		}

		public int ScaleFactor {
			get {
				return scale_factor;
			}
			set {
				// Changes only on-screen border sizes, not texture coordinates, so no recompute is
				// needed.
				scale_factor = value;
			}
		}
		
		public BorderBox() : base() {
			Style = "box";
		}
		
		bool inner_rect_set;
		/// <summary>
		/// Normalized texture coordinates of the centre cell, with y measured from the top: a 64x64
		/// texture with 8-pixel borders gives (0.125, 0.125, 0.75, 0.75), so xMax is 0.875.
		/// </summary>
		Rect inner_rect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
		
		public override void DrawGUI() {
			var bounds = DrawRect;
			
			// Serialized borders and texture are restored without passing through the setters, so
			// the coordinates are computed here on first draw.
			if (!inner_rect_set) {
				updateInnerRect();
			}
			
			// With no texture nothing is drawn and the coordinates stay unset.
			if (texture != null) {
				if (!ScaleToDPI) {
					// Texture coordinates start at the bottom, so the top row uses v from 1 - yMin
					// to 1; with yMin 0.125 that is the top 8 of 64 pixels.
					GUI.DrawTextureWithTexCoords(new Rect(bounds.xMin, bounds.yMin, borders.left, borders.top), texture, new Rect(0.0f, 1.0f - inner_rect.yMin, inner_rect.xMin, inner_rect.yMin), true);
					GUI.DrawTextureWithTexCoords(new Rect(bounds.xMin + borders.left, bounds.yMin, bounds.width - borders.horizontal, borders.top), texture, new Rect(inner_rect.xMin, 1.0f - inner_rect.yMin, inner_rect.width, inner_rect.yMin), true);
					GUI.DrawTextureWithTexCoords(new Rect(bounds.xMax - borders.right, bounds.yMin, borders.right, borders.top), texture, new Rect(inner_rect.xMax, 1.0f - inner_rect.yMin, 1.0f - inner_rect.xMax, inner_rect.yMin), true);
					
					// The middle row stretches vertically over the bounds height minus top and
					// bottom borders.
					GUI.DrawTextureWithTexCoords(new Rect(bounds.xMin, bounds.yMin + borders.top, borders.left, bounds.height - borders.vertical), texture, new Rect(0.0f, 1.0f - inner_rect.yMax, inner_rect.xMin, inner_rect.height), true);
					GUI.DrawTextureWithTexCoords(new Rect(bounds.xMin + borders.left, bounds.yMin + borders.top, bounds.width - borders.horizontal, bounds.height - borders.vertical), texture, new Rect(inner_rect.xMin, 1.0f - inner_rect.yMax, inner_rect.width, inner_rect.height), true);
					GUI.DrawTextureWithTexCoords(new Rect(bounds.xMax - borders.right, bounds.yMin + borders.top, borders.right, bounds.height - borders.vertical), texture, new Rect(inner_rect.xMax, 1.0f - inner_rect.yMax, 1.0f - inner_rect.xMax, inner_rect.height), true);

					// The bottom row samples v from 0 to 1 - yMax, which is the bottom border's
					// share of the texture height.
					GUI.DrawTextureWithTexCoords(new Rect(bounds.xMin, bounds.yMax - borders.bottom, borders.left, borders.bottom), texture, new Rect(0.0f, 0.0f, inner_rect.xMin, 1.0f - inner_rect.yMax), true);
					GUI.DrawTextureWithTexCoords(new Rect(bounds.xMin + borders.left, bounds.yMax - borders.bottom, bounds.width - borders.horizontal, borders.bottom), texture, new Rect(inner_rect.xMin, 0.0f, inner_rect.width, 1.0f - inner_rect.yMax), true);
					GUI.DrawTextureWithTexCoords(new Rect(bounds.xMax - borders.right, bounds.yMax - borders.bottom, borders.right, borders.bottom), texture, new Rect(inner_rect.xMax, 0.0f, 1.0f - inner_rect.xMax, 1.0f - inner_rect.yMax), true);
					
				} else {
					
					var scale = UserInterface.GetUIScale();
					
					RectOffset scaled_borders = new RectOffset();
					// Integer arithmetic, multiplied before dividing so only the result truncates:
					// border 8, scale 3, factor 2 gives 12, and border 5, scale 1, factor 2 gives
					// 2.
					scaled_borders.left = borders.left * scale / scale_factor;
					scaled_borders.right = borders.right * scale / scale_factor;
					scaled_borders.top = borders.top * scale / scale_factor;
					scaled_borders.bottom = borders.bottom * scale / scale_factor;
					
					// Only the on-screen cell sizes change; the texture coordinates are still
					// those from the unscaled borders.
					GUI.DrawTextureWithTexCoords(new Rect(bounds.xMin, bounds.yMin, scaled_borders.left, scaled_borders.top), texture, new Rect(0.0f, 1.0f - inner_rect.yMin, inner_rect.xMin, inner_rect.yMin), true);
					GUI.DrawTextureWithTexCoords(new Rect(bounds.xMin + scaled_borders.left, bounds.yMin, bounds.width - scaled_borders.horizontal, scaled_borders.top), texture, new Rect(inner_rect.xMin, 1.0f - inner_rect.yMin, inner_rect.width, inner_rect.yMin), true);
					GUI.DrawTextureWithTexCoords(new Rect(bounds.xMax - scaled_borders.right, bounds.yMin, scaled_borders.right, scaled_borders.top), texture, new Rect(inner_rect.xMax, 1.0f - inner_rect.yMin, 1.0f - inner_rect.xMax, inner_rect.yMin), true);
					
					GUI.DrawTextureWithTexCoords(new Rect(bounds.xMin, bounds.yMin + scaled_borders.top, scaled_borders.left, bounds.height - scaled_borders.vertical), texture, new Rect(0.0f, 1.0f - inner_rect.yMax, inner_rect.xMin, inner_rect.height), true);
					GUI.DrawTextureWithTexCoords(new Rect(bounds.xMin + scaled_borders.left, bounds.yMin + scaled_borders.top, bounds.width - scaled_borders.horizontal, bounds.height - scaled_borders.vertical), texture, new Rect(inner_rect.xMin, 1.0f - inner_rect.yMax, inner_rect.width, inner_rect.height), true);
					GUI.DrawTextureWithTexCoords(new Rect(bounds.xMax - scaled_borders.right, bounds.yMin + scaled_borders.top, scaled_borders.right, bounds.height - scaled_borders.vertical), texture, new Rect(inner_rect.xMax, 1.0f - inner_rect.yMax, 1.0f - inner_rect.xMax, inner_rect.height), true);

					GUI.DrawTextureWithTexCoords(new Rect(bounds.xMin, bounds.yMax - scaled_borders.bottom, scaled_borders.left, scaled_borders.bottom), texture, new Rect(0.0f, 0.0f, inner_rect.xMin, 1.0f - inner_rect.yMax), true);
					GUI.DrawTextureWithTexCoords(new Rect(bounds.xMin + scaled_borders.left, bounds.yMax - scaled_borders.bottom, bounds.width - scaled_borders.horizontal, scaled_borders.bottom), texture, new Rect(inner_rect.xMin, 0.0f, inner_rect.width, 1.0f - inner_rect.yMax), true);
					GUI.DrawTextureWithTexCoords(new Rect(bounds.xMax - scaled_borders.right, bounds.yMax - scaled_borders.bottom, scaled_borders.right, scaled_borders.bottom), texture, new Rect(inner_rect.xMax, 0.0f, 1.0f - inner_rect.xMax, 1.0f - inner_rect.yMax), true);
				}
			}
		}
		
		/// <summary>
		/// Without a texture, the flag stays false, so each draw retries until one is set.
		/// </summary>
		void updateInnerRect() {
			if (texture != null) {
				inner_rect = new Rect((float)borders.left / texture.width, (float)borders.top / texture.height, 1.0f - (float)borders.horizontal / texture.width, 1.0f - (float)borders.vertical / texture.height);
				inner_rect_set = true;
			}
		}
	}
}
