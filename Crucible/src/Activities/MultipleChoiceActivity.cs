using System;
using System.Linq;
using System.Collections.Generic;
using Crucible.Activities;
using UnityEngine;
using Crucible.Tracking;
using Crucible.UI.Widgets;

namespace Crucible.Activities {
	/// <summary>
	/// Manages the state of an activity which consists of multiple multiple-choice
	/// questions.
	/// </summary>
	public class MultipleChoiceActivity : MonoBehaviour {
		/// <summary>
		/// Questions to ask during this activity.
		/// </summary>
		[SerializeField] List<MultipleChoiceQuestion> questions;

		public List<MultipleChoiceQuestion> Questions {
			get {
				return questions;
			} set {
				questions = value;
			}
		}

		public bool Complete {
			get {
				// An empty question list counts as complete, because All returns true on an empty
				// sequence.
				return questions.All(x => x.Answered);
			}
		}

		public int NumberCorrect {
			get {
				return questions.Count(x => x.Correct);
			}
		}

		public float Score {
			get {
				// Returns a fraction from 0 to 1, unlike the 0 to 100 scale of UnitData.Score.
				// Three of four correct gives 0.75. An empty list gives 0 instead of dividing by
				// zero.
				if (questions.Count <= 0) return 0;
				return (float)NumberCorrect / questions.Count;
			}
		}
	}
}
