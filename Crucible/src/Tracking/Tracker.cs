using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Crucible.Tracking
{
	/// <summary>
	/// A SCORM 1.2-compatible interface to legacy SCORM 1.2
	/// and Moodle-style backends.
	/// </summary>
	/// <example>
	/// // Start a tracking session
	/// Tracker.Open(new MoodleBackend());
	///
	/// // Track a complationable unit.
	/// Tracker.BeginUnit("intro");
	/// Tracker.RegisterScore(50);
	///
	/// // Commit to the backend and close the session.
	/// Tracker.Commit();
	/// Tracker.Close();
	/// </example>
	public class Tracker
	{
		/// <summary>
		/// Starts with a null-object driver, so calls made before Open have no effect. Terminate
		/// and Close set the driver to null instead.
		/// </summary>
		private static Driver driver = new NullDriver();
		private static Action<bool> onReady;

		/// <summary>
		/// The static constructor creates a hidden GameObject that carries the wrapper component,
		/// so messages such as Commit and Close have a receiver.
		/// </summary>
		static Tracker()
		{
			// Add an underlying interface mapping to run the periodic commit
			// and teardown methods.
			GameObject obj = new GameObject("TrackerComponentWrapper");
			// The helper object is hidden from both the hierarchy and the inspector.
			obj.hideFlags = HideFlags.HideInHierarchy | HideFlags.HideInInspector;
			obj.AddComponent<TrackerComponentWrapper>();
		}

		/// <summary>
		/// Gets the current tracker driver.
		/// </summary>
		/// <value>The driver in use.</value>
		public static Driver Driver { get { return driver; } }

		/// <summary>
		/// Opens a tracking session on a particular backend driver.
		/// </summary>
		/// <param name="driver">The driver to use, such as a MoodleBackend.</param>
		public static void Open(Driver driver)
		{
			// The default passing score is 80.
			Tracker.Open(driver, 80);
		}

		/// <summary>
		/// Opens a tracking session on a particular backend driver.
		/// </summary>
		/// <param name="driver">The driver to use, such as a MoodleBackend.</param>
		/// <param name="passingScore">The score to pass.</param>
		public static void Open(Driver driver, float passingScore)
		{
			Tracker.Open(driver, passingScore, null);
		}

		/// <summary>
		/// Opens a tracking session on a particular backend driver.
		/// </summary>
		/// <param name="driver">The driver to use, such as a MoodleBackend.</param>
		/// <param name="passingScore">The score to pass.</param>
		/// <param name="units">The collection of unit IDs to track.</param>
		public static void Open(Driver driver, float passingScore, IEnumerable<string> units)
		{
			// No units are passed, and the scoring policy defaults to Minimum.
			Tracker.Open(driver, passingScore, units, ScoringPolicy.Minimum);
		}

		/// <summary>
		/// Opens a tracking session on a particular backend driver.
		/// </summary>
		/// <param name="driver">The driver to use, such as a MoodleBackend.</param>
		/// <param name="passingScore">The score to pass.</param>
		/// <param name="units">The collection of unit IDs to track.</param>
		/// <param name="scoringPolicy">The policy to use when decided how to average scores
		/// across units.</param>
		public static void Open(Driver driver, float passingScore, IEnumerable<string> units, 
			ScoringPolicy scoringPolicy) 
		{
			// An empty callback is passed, so drivers always receive a non-null OnReady from this
			// overload.
			Tracker.Open(driver, passingScore, units, scoringPolicy, delegate(bool ok) {});
		}

		/// <summary>
		/// Opens a tracking session on a particular backend driver.
		/// </summary>
		/// <param name="driver">The driver to use, such as a MoodleBackend.</param>
		/// <param name="passingScore">The score to pass.</param>
		/// <param name="units">The collection of unit IDs to track.</param>
		/// <param name="scoringPolicy">The policy to use when decided how to average scores
		/// across units.</param>
		/// <param name="onReady">Delegate to handle the ready callback.</param>
		public static void Open(Driver driver, float passingScore, IEnumerable<string> units, 
			ScoringPolicy scoringPolicy, Action<bool> onReady) 
		{
			// A null driver is ignored, and the current driver is kept.
			if (driver == null) return;

			Tracker.driver = driver;
			// The callback is assigned before any setup, so the driver can signal readiness once
			// its connection completes.
			driver.OnReady = onReady;

			// Set the passing score for these units.
			driver.SetPassingScore(passingScore);

			// Optional tracking units
			driver.RequireUnits(units, scoringPolicy);

			// Check if were in Unity-Player.
			if (!Application.isWebPlayer)
			{
				// Just fire off the handler right away because the user
				// can't talk to the LMS.
				if (onReady != null) onReady(false);
			}

		}

		/// <summary>
		/// Starts tracking a particular unit.
		/// </summary>
		/// <param name="id">The unit to track.</param>
		public static void BeginUnit(string id)
		{
			if (driver != null) driver.BeginUnit(id);
		}

		/// <summary>
		/// Registers the score for the SCO.
		/// </summary>
		/// <param name="score">Score.</param>
		public static void RegisterScore(float score)
		{
			if (driver != null)  driver.RegisterScore(score);
		}

		/// <summary>
		/// Commits the tracked data to the LMS.
		/// </summary>
		public static void Commit()
		{
			if (driver != null) driver.Commit();
		}

		/// <summary>
		/// Terminates the tracking session.
		/// </summary>
		public static void Terminate()
		{
			if (driver != null) driver.Terminate();
			// After this call every Tracker method does nothing until Open is called again, and
			// GetData returns an empty string.
			driver = null;
		}

		/// <summary>
		/// Notifys the tracker that the application is being closed. This
		/// is used specifically to issue a SCORM 1.2 commit. Moodle does
		/// not need this.
		/// </summary>
		public static void Close()
		{
			if (driver != null) driver.Close();
			// Like Terminate, this drops the driver, so a later Commit does nothing.
			driver = null;
		}

		/// <summary>
		/// Registers a user input non-unit interaction.
		/// </summary>
		/// <param name="basename">The tracker name of the base widget being tracked.</param>
		/// <param name="description">Description.</param>
		/// <param name="type">The type of the value. Numeric or Text.</param>
		/// <param name="value">The data value, as a string.</param>
		/// <param name="correct">True if the interaction is assessed as correct.</param>
		public static void RegisterInteraction(string basename, string description, InteractionType type, string value, bool correct)
		{
			if (driver != null) driver.RegisterInteraction(basename, description, type, value, correct);
		}

		/// <summary>
		/// Clears any registered interactions.
		/// </summary>
		public static void ClearInteractions()
		{
			if (driver != null) driver.ClearInteractions();
		}

		/// <summary>
		/// Sets some bit of data for the learner.
		/// </summary>
		/// <param name="key">The key under which the data is stored.</param>
		/// <param name="value">The value to store for the given key.</param>
		public static void SetData(string key, string value)
		{
			if (driver != null) driver.SetData (key, value);
		}

		/// <summary>
		/// Retrieves some bit of data for the learner.
		/// </summary>
		/// <returns>The value stored under the given key, or the empty string if the key is
		/// absent.</returns>
		/// <param name="key">The key under with the data is stored.</param>
		public static string GetData(string key)
		{
			if (driver != null) return driver.GetData (key);

			return string.Empty;
		}
	}
}
