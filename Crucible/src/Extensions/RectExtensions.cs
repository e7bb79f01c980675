using UnityEngine;

namespace Crucible.Extensions {
	/// <summary>
	/// Extension methods for Rect structures.  These allow common construction
	/// patterns like changing one or two parameters of the rect to be expressed
	/// concisely and without creating temporaries.  Since Rect is a value, not
	/// a reference, many more often occur than in C++.
	/// </summary>
	public static class RectExtensions {
		/// <summary>
		/// Create a new rectangle by adding a vector to this rectangle's position.
		/// </summary>
		/// <param name="offset">The vector to add.</param>
		/// <returns>New rectangle.</returns>
		public static Rect WithOffset(this Rect r, Vector2 offset) {
			return WithOffset(r, offset.x, offset.y);
		}

		/// <summary>
		/// Create a new rectangle by adding a vector to this rectangle's position.
		/// </summary>
		/// <param name="x">Amount to add to horizontal position.</param>
		/// <param name="y">Amount to add to vertical position.</param>
		/// <returns>New rectangle.</returns>
		public static Rect WithOffset(this Rect r, float x, float y) {
			return new Rect(r.x + x, r.y + y, r.width, r.height);
		}

		/// <summary>
		/// Create new rectangle which is identical, except positioned to the
		/// new location.
		/// </summary>
		/// <param name="position">New position of top-left corner.</param>
		/// <returns>New rectangle.</returns>
		public static Rect WithPosition(this Rect r, Vector2 position) {
			return WithPosition(r, position.x, position.y);
		}

		/// <summary>
		/// Create new rectangle which is identical, except positioned to the
		/// new location.
		/// </summary>
		/// <param name="x">New position x of top-left corner.</param>
		/// <param name="y">New position y of top-left corner.</param>
		/// <returns>New rectangle.</returns>
		public static Rect WithPosition(this Rect r, float x, float y) {
			return new Rect(x, y, r.width, r.height);
		}
		
		/// <summary>
		/// Create new rectangle which is identical, except positioned 
		/// to the new location in the y axis.
		/// </summary>
		/// <param name="top">New y-position of top-left corner.</param>
		/// <returns>New rectangle.</returns>
		public static Rect WithTop(this Rect r, float top) {
			// Moves the rect without resizing it, so the bottom edge shifts too.
			return WithPosition(r, r.xMin, top);
		}

		/// <summary>
		/// Create new rectangle which is identical, except positioned
		/// to the new location in the x axis.
		/// </summary>
		/// <param name="left">New x-position of top-left corner.</param>
		/// <returns>New rectangle.</returns>
		public static Rect WithLeft(this Rect r, float left) {
			// Moves the rect without resizing it, so the right edge shifts too.
			return WithPosition(r, left, r.yMin);
		}

		/// <summary>
		/// Create new rectangle which is identical, except with new width.
		/// </summary>
		/// <param name="width">New width.</param>
		/// <returns>New rectangle.</returns>
		public static Rect WithWidth(this Rect r, float width) {
			// Keeps the top-left corner fixed, so the rect grows to the right.
			return WithSize(r, width, r.height);
		}

		/// <summary>
		/// Create new rectangle which is identical, except with new height.
		/// </summary>
		/// <param name="height">New height.</param>
		/// <returns>New rectangle.</returns>
		public static Rect WithHeight(this Rect r, float height) {
			// Keeps the top-left corner fixed, so the rect grows downward.
			return WithSize(r, r.width, height);
		}

		/// <summary>
		/// Create new rectangle which is identical, except with new size.
		/// </summary>
		/// <param name="size">New size.</param>
		/// <returns>New rectangle.</returns>
		public static Rect WithSize(this Rect r, Vector2 size) {
			return WithSize(r, size.x, size.y);
		}

		/// <summary>
		/// Create new rectangle which is identical, except with new size.
		/// </summary>
		/// <param name="w">New size along x axis.</param>
		/// <param name="h">New size along y axis.</param>
		/// <returns>New rectangle.</returns>
		public static Rect WithSize(this Rect r, float w, float h) {
			return new Rect(r.x, r.y, w, h);
		}

		/// <summary>
		/// Return coordinates of the top-left corner of this rectangle.
		/// </summary>
		/// <returns>A vector containing the top-left corner of this rectangle.</returns>
		public static Vector2 GetTopLeft(this Rect r) {
			return new Vector2(r.x, r.y);
		}

		/// <summary>
		/// Get the size of this rectangle.
		/// </summary>
		/// <returns>A vector containing the values {width, height} for this rectangle.</returns>
		public static Vector2 GetSize(this Rect r) {
			return new Vector2(r.width, r.height);
		}

		/// <summary>
		/// Create a new rectangle in which all components have been multiplied
		/// component-wise by the corresponding parameter of the argument rect.
		/// 
		/// This is similar to Vector2.Scale.
		/// </summary>
		/// <param name="s">Rectangle scaling factors.</param>
		/// <returns>New rectangle.</returns>
		public static Rect Scale(this Rect r, Rect s) {
			return Scale(r, s.x, s.y, s.width, s.height);
		}

		/// <summary>
		/// Create a new rectangle in which all componenets have been multiplied
		/// component-wise by a corresponding parameter of the arguments passed.
		/// </summary>
		/// <param name="a">x-position scaling factor.</param>
		/// <param name="b">y-position scaling factor.</param>
		/// <param name="c">width scaling factor.</param>
		/// <param name="d">height scaling factor.</param>
		/// <returns>New rectangle.</returns>
		public static Rect Scale(this Rect r, float a, float b, float c, float d) {
			// Position is scaled as well, so the rect moves away from the origin and is not scaled
			// about its own centre. For (10,10,20,20) with 2 it becomes (20,20,40,40).
			return new Rect(r.x * a, r.y * b, r.width * c, r.height * d);
		}

		/// <summary>
		/// Scale this rectangle by a single scalar.
		/// 
		/// This method of scaling is equivalent to scaling x, y, width, and height by
		/// the same scale.  It is roughly equivalent to vector-scalar multiplication.
		/// </summary>
		/// <param name="z">The scale by which to expand this rectangle.</param>
		/// <returns>New rectangle.</returns>
		public static Rect Scale(this Rect r, float z) {
			// Scales about the origin, which suits converting whole coordinate spaces such as UI
			// scaling.
			return Scale(r, z, z, z, z);
		}
	}
}
