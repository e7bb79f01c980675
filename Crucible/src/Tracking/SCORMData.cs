using UnityEngine;
using System.Collections.Generic;

namespace Crucible.Tracking
{
	/// <summary>
	/// Container for SCORM data fields.
	/// </summary>
	internal class SCORMData
	{
		/// <summary>
		/// The scorm fields.
		/// </summary>
		public static Dictionary<string, string> Fields = new Dictionary<string, string>();

		/// <summary>
		/// Retrieves some field key.
		/// </summary>
		/// <returns>The field.</returns>
		/// <param name="key">Key.</param>
		public static string GetField(string key)
		{
			string result;
			// A missing key returns an empty string rather than null. The dictionary is static and
			// shared by every caller.
			if (Fields.TryGetValue(key, out result)) return result;
			return string.Empty;
		}
	}
}
