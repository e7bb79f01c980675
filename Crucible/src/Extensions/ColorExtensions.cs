using System;
using UnityEngine;

namespace Crucible.Extensions
{
	/// <summary>
	/// Color extensions.
	/// </summary>
	public static class ColorExtensions
	{

		/// <summary>
		/// Returns a copy of this color with the red channel substituted.
		/// </summary>
		/// <returns>A new color.</returns>
		/// <param name="c">The color.</param>
		/// <param name="x">The red channel amount.</param>
		public static Color WithR(this Color c, float x)
		{
			// Color is a struct, so the original value is left unchanged.
			return new Color(x, c.g, c.b, c.a);
		}

		/// <summary>
		/// Returns a copy of this color with the green channel substituted.
		/// </summary>
		/// <returns>A new color.</returns>
		/// <param name="c">The color.</param>
		/// <param name="x">The green channel amount.</param>
		public static Color WithG(this Color c, float x)
		{
			return new Color(c.r, x, c.b, c.a);
		}

		/// <summary>
		/// Returns a copy of this color with the blue channel substituted.
		/// </summary>
		/// <returns>A new color.</returns>
		/// <param name="c">The color.</param>
		/// <param name="x">The blue channel amount.</param>
		public static Color WithB(this Color c, float x)
		{
			return new Color(c.r, c.g, x, c.a);
		}

		/// <summary>
		/// Returns a copy of this color with the alpha channel substituted.
		/// </summary>
		/// <returns>A new color.</returns>
		/// <param name="c">The color.</param>
		/// <param name="x">The alpha channel amount.</param>
		public static Color WithA(this Color c, float x)
		{
			// Setting alpha to 0 makes the colour fully transparent without changing its RGB
			// values.
			return new Color(c.r, c.g, c.b, x);
		}

		/// <summary>
		/// Returns a random color.
		/// </summary>
		/// <returns>A random color.</returns>
		public static Color Random()
		{
			// The three-argument Color constructor sets alpha to 1, so random colours are always
			// opaque. Each channel lies in the inclusive range 0 to 1.
			return new Color(
				UnityEngine.Random.Range(0.0f, 1.0f),
				UnityEngine.Random.Range(0.0f, 1.0f),
				UnityEngine.Random.Range(0.0f, 1.0f)
			);
		}

	}
}
