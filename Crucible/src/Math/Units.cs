using System;
using System.Linq;
using UnityEngine;

namespace Crucible.Math {
	/// <summary>
	/// Factory helpers that convert a value in the named unit into meters or kilograms.
	/// </summary>
	public static class Units {
		public static LengthUnit M(float x) { return new LengthUnit(x); }
		public static LengthUnit Dm(float x) { return new LengthUnit(x / 10.0f); }
		public static LengthUnit Cm(float x) { return new LengthUnit(x / 100.0f); }
		public static LengthUnit Mm(float x) { return new LengthUnit(x / 1000.0f); }
		public static LengthUnit Km(float x) { return new LengthUnit(x * 1000.0f); }
		public static LengthUnit In(float x) { return new LengthUnit(x * 0.0254f); }
		/// <summary>
		/// Divides by 3.281 feet per meter, so Ft(1) is about 0.3048 m.
		/// </summary>
		public static LengthUnit Ft(float x) { return new LengthUnit(x / 3.281f); }

		/// <summary>
		/// Returns a length from the supplied feet and inches.
		/// </summary>
		/// <returns>A length expressed in feet and inches.</returns>
		/// <param name="ft">Feet.</param>
		/// <param name="ins">Inches.</param>
		public static LengthUnit FtIn(float ft, float ins)
		{
			// Both parts are converted to meters before adding, so FtIn(5, 6) is about 1.524 +
			// 0.1524 = 1.676 m.
			return Ft(ft) + In(ins);
		}

		public static WeightUnit Kg(float x) { return new WeightUnit(x); }
		/// <summary>
		/// Divides by 2.20462 pounds per kilogram, so Lbs(10) is about 4.536 kg.
		/// </summary>
		public static WeightUnit Lbs(float x) { return new WeightUnit(x / 2.20462f); }

	}


	/// <summary>
	/// Represents some unit of distance.
	/// </summary>
	public class LengthUnit
	{
		/// <summary>
		/// All arithmetic and every conversion property work from this single meter value.
		/// </summary>
		private float _lengthInMeters; // All lengths are kept in meters.

		/// <summary>
		/// Initialize with the specified length in meters.
		/// </summary>
		/// <param name="length">Length, in meters.</param>
		public LengthUnit(float length)
		{
			_lengthInMeters = length;
		}

		/// <summary>
		/// Adds two lengths.
		/// </summary>
		/// <param name="l">L.</param>
		/// <param name="r">The right hand side.</param>
		public static LengthUnit operator +(LengthUnit l, LengthUnit r)
		{
			return new LengthUnit( l._lengthInMeters + r._lengthInMeters );
		}

		/// <summary>
		/// Multiplies the raw meter values and wraps the result as a length, so 2 m * 3 m gives a
		/// LengthUnit of 6.
		/// </summary>
		public static LengthUnit operator *(LengthUnit l, LengthUnit r)
		{
			return new LengthUnit( l._lengthInMeters * r._lengthInMeters );
		}

		public static LengthUnit operator -(LengthUnit l, LengthUnit r)
		{
			return new LengthUnit( l._lengthInMeters - r._lengthInMeters );
		}

		/// <summary>
		/// Dividing by a zero length follows float rules and gives Infinity or NaN, not an
		/// exception.
		/// </summary>
		public static LengthUnit operator /(LengthUnit l, LengthUnit r)
		{
			return new LengthUnit( l._lengthInMeters / r._lengthInMeters );
		}


		/// <summary>
		/// Converts a length unit to a raw float value.
		/// </summary>
		/// <param name="l">The unit.</param>
		public static implicit operator float (LengthUnit l)
		{
			// The implicit conversion yields meters, so a LengthUnit can be passed wherever a
			// float is expected. A null LengthUnit throws NullReferenceException here.
			return l._lengthInMeters;
		}



		/// <summary>
		/// Converts the length to meters.
		/// </summary>
		/// <value>The length in meters.</value>
		public float M
		{ 
			get { return _lengthInMeters; }
		}

		/// <summary>
		/// Converts the length to decimeters.
		/// </summary>
		/// <value>The length in decimeters.</value>
		public float Dm
		{ 
			get { return _lengthInMeters * 10.0f; }
		}

		/// <summary>
		/// Converts the length to centimeters.
		/// </summary>
		/// <value>The length in centimeters.</value>
		public float Cm
		{ 
			get { return _lengthInMeters * (100.0f); }
		}

		/// <summary>
		/// Converts the length to millimeters.
		/// </summary>
		/// <value>The length in millimeters.</value>
		public float Mm
		{ 
			get { return _lengthInMeters * (1000.0f); }
		}

		/// <summary>
		/// Converts the length to kilometers.
		/// </summary>
		/// <value>The length in kilometers.</value>
		public float Km
		{ 
			get { return _lengthInMeters / 1000.0f; }
		}

		/// <summary>
		/// Converts the length to inches.
		/// </summary>
		/// <value>The length in inches.</value>
		public float In
		{ 
			get { return _lengthInMeters * 39.37008f; }
		}

		/// <summary>
		/// Converts the length to feet.
		/// </summary>
		/// <value>The length in feet.</value>
		public float Ft
		{ 
			// Multiplies by the same 3.281 factor used in Units.Ft, so converting there and back
			// round-trips.
			get { return _lengthInMeters * 3.281f; }
		}

		/// <summary>
		/// Converts a metric length to a feet and inches tuple.
		/// </summary>
		/// <param name="ft">Feet</param>
		/// <param name="ins">Inches</param>
		public void ToFtIn(out float ft, out float ins)
		{
			// Only whole feet are kept, rounded down.
			ft  = Mathf.Floor(Ft);
			// The inches are the remainder of the total inches, not of the leftover after the
			// feet. For 1 m: Ft is 3.281, giving ft = 3, and In is 39.37 % 12, giving about 3.37.
			// For negative lengths, % keeps the sign of the dividend.
			ins = (In % 12.0f);
		}
	}

	/// <summary>
	/// Represents some unit of mass.
	/// </summary>
	public class WeightUnit
	{
		/// <summary>
		/// Every conversion and operator works from this single kilogram value.
		/// </summary>
		private float _massInKilograms; // All mass are kept in kg.

		/// <summary>
		/// Initialize with the specified mass in kilograms.
		/// </summary>
		/// <param name="massInKilograms">Mass, in kg.</param>
		public WeightUnit(float massInKilograms)
		{
			_massInKilograms = massInKilograms;
		}

		/// <summary>
		/// Adds two masses.
		/// </summary>
		/// <param name="l">L.</param>
		/// <param name="r">The right hand side.</param>
		public static WeightUnit operator +(WeightUnit l, WeightUnit r)
		{
			return new WeightUnit( l._massInKilograms + r._massInKilograms );
		}

		public static WeightUnit operator *(WeightUnit l, WeightUnit r)
		{
			return new WeightUnit( l._massInKilograms * r._massInKilograms );
		}

		public static WeightUnit operator -(WeightUnit l, WeightUnit r)
		{
			return new WeightUnit( l._massInKilograms - r._massInKilograms );
		}

		public static WeightUnit operator /(WeightUnit l, WeightUnit r)
		{
			return new WeightUnit( l._massInKilograms / r._massInKilograms );
		}


		/// <summary>
		/// Converts a mass unit to a raw float value.
		/// </summary>
		/// <param name="l">The unit.</param>
		public static implicit operator float (WeightUnit l)
		{
			// The implicit conversion yields kilograms. A null WeightUnit throws
			// NullReferenceException here.
			return l._massInKilograms;
		}



		/// <summary>
		/// Converts the mass to grams.
		/// </summary>
		/// <value>The mass in grams.</value>
		public float G
		{ 
			get { return _massInKilograms * 1000.0f; }
		}

		/// <summary>
		/// Converts the mass to pounds.
		/// </summary>
		/// <value>The mass in pounds.</value>
		public float Lbs
		{ 
			get { return _massInKilograms * 2.20462f; }
		}

	}
}
