using System;
using System.Collections.Generic;
using System.Linq;

namespace Crucible.Tracking {
	/// <summary>
	/// The base of every tracking backend: keeps the session's units, scores, custom data and
	/// interactions, which the backend commits in its own way.
	/// </summary>
	public abstract class Driver {
		/// <summary>
		/// One learner response, as it is reported to the backend.
		/// </summary>
		public class Interaction {
			public string Id { get; set; }
			public InteractionType Type { get; set; }
			public string Response { get; set; }
			public bool Correct { get; set; }
		}

		private readonly DateTime started = DateTime.UtcNow;
		private ScoringPolicy scoringPolicy = ScoringPolicy.Minimum;
		private UnitData currentUnit;
		private float? moduleScore;
		private readonly Dictionary<string, string> data = new Dictionary<string, string>();
		private readonly List<Interaction> interactions = new List<Interaction>();

		/// <summary>
		/// Called once the backend is ready, with false when it cannot be reached.
		/// </summary>
		public Action<bool> OnReady { get; set; }

		public float PassingScore { get; private set; }

		public Dictionary<string, UnitData> Units { get; private set; }

		public Dictionary<string, string> Data { get { return data; } }

		public IEnumerable<Interaction> Interactions { get { return interactions; } }

		/// <summary>
		/// Seconds since the driver was created.
		/// </summary>
		public double TotalTime { get { return (DateTime.UtcNow - started).TotalSeconds; } }

		/// <summary>
		/// The unit scores combined by the scoring policy, an incomplete unit counting 0; with no
		/// units, the registered score.
		/// </summary>
		public float Score {
			get {
				if (Units.Count == 0)
					return moduleScore ?? 0;
				var scores = Units.Values.Select(u => u.Complete ? u.Score : 0);
				switch (scoringPolicy) {
					case ScoringPolicy.Maximum:
						return scores.Max();
					case ScoringPolicy.Mean:
						return scores.Average();
					default:
						return scores.Min();
				}
			}
		}

		/// <summary>
		/// Every unit is complete; with no units, a score has been registered.
		/// </summary>
		public bool ModuleComplete {
			get {
				if (Units.Count == 0)
					return moduleScore.HasValue;
				return Units.Values.All(u => u.Complete);
			}
		}

		protected Driver() {
			Units = new Dictionary<string, UnitData>();
		}

		public abstract void Commit();
		public abstract void Terminate();
		public abstract void Close();

		public void SetPassingScore(float score) {
			PassingScore = score;
		}

		public void RequireUnits(IEnumerable<string> units, ScoringPolicy policy) {
			scoringPolicy = policy;
			Units = new Dictionary<string, UnitData>();
			currentUnit = null;
			if (units != null) {
				foreach (var id in units)
					Units[id] = new UnitData();
			}
		}

		public void BeginUnit(string id) {
			UnitData unit;
			if (!Units.TryGetValue(id, out unit)) {
				unit = new UnitData();
				Units[id] = unit;
			}
			currentUnit = unit;
		}

		public void RegisterScore(float score) {
			if (currentUnit == null) {
				moduleScore = score;
				return;
			}
			currentUnit.Score = score;
			currentUnit.Complete = true;
		}

		public void SetData(string key, string value) {
			data[key] = value;
		}

		public string GetData(string key) {
			string value;
			return data.TryGetValue(key, out value) ? value : string.Empty;
		}

		public void RegisterInteraction(string basename, string description, InteractionType type, string value, bool correct) {
			interactions.Add(new Interaction { Id = basename, Type = type, Response = value, Correct = correct });
		}

		public void ClearInteractions() {
			interactions.Clear();
		}
	}
}
