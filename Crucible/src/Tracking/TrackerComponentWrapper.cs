using UnityEngine;

namespace Crucible.Tracking
{
	/// <summary>
	/// Top-level Unity component that relays messages to a properly
	/// initialized Tracker instance.
	/// </summary>
	public class TrackerComponentWrapper : MonoBehaviour
	{
		/// <summary>
		/// Commits any tracker data to the underlying driver.
		/// </summary>
		public void Commit()
		{
			// A public method, so a message sent by name to the helper object can reach the static
			// Tracker.
			Tracker.Commit ();
		}

		/// <summary>
		/// Closes and cleans-up any tracker data.
		/// </summary>
		public void Close()
		{
			Tracker.Close ();
		}
	}
}
