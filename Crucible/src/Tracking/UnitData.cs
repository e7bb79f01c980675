using System;

namespace Crucible.Tracking {
	/// <summary>
	/// Contains information about the state of a unit.
	/// </summary>
	public class UnitData {
		/// <summary>
		/// The unit's score, in SCORM terms, a decimal number between 0 and 100 inclusive.
		/// </summary>
		public float Score {
			get;
			set;
		}
		
		/// <summary>
		/// Whether or not the unit is complete.
		/// </summary>
		public Boolean Complete {
			get;
			set;
		}

		/// <summary>
		/// Defaults to a score of 0 and not complete.
		/// </summary>
		public UnitData() {
			
		}


	}
}
