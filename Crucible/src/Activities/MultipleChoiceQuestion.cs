using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

namespace Crucible.Activities {
	
	/// <summary>
	/// Despite its name, a multiple choice question is essentially a set of facts about a
	/// question and does not actually manage its own state.  The MultipleChoiceActivity class
	/// contains a list of these and manages the activity state.  However, these objects
	/// are designed to hold all of their relevant data so other systems can make use of
	/// it, especially in the debugging interface (where it would be very, very bad to
	/// meddle with activity state) and when editing (which is painful).
	/// </summary>
	[Serializable()]
	public class MultipleChoiceQuestion  {
		/// <summary>
		/// The content of the question, stated as an interrogative sentence with no leading subject.
		/// </summary>
		[SerializeField] string questionText;
		/// <summary>
		/// A list of all possible choices.  Exactly one is (MUST BE) marked correct.
		/// </summary>
		[SerializeField] List<Choice> choices;
		/// <summary>
		/// A collection of optional media content to be included with the question.
		/// </summary>
		[SerializeField] List<MediaContent> media;

		public string QuestionText {
			get {
				return questionText;
			} set {
				questionText = value;
			}
		}

		public List<Choice> Choices {
			get {
				return choices;
			} set {
				choices = value;
			}
		}

		public List<MediaContent> Media {
			get {
				return media;
			} set {
				media = value;
			}
		}

		/// <summary>
		/// The player's currently chosen answer.  Null if player has not answered.
		/// </summary>
		public Choice Answer {
			get {
				// The first selected choice counts, so if several are flagged only the earliest in
				// the list is the answer. A null choices list throws here.
				return choices.FirstOrDefault(x => x.Selected);
			}
		}

		public bool Answered {
			get {
				return Answer != null;
			}
		}

		public bool Correct {
			get {
				// Answered is checked first so Answer is never null when its Correct is read.
				return Answered && Answer.Correct;
			}
		}

		/// <summary>
		/// One of the possible answers to a question.
		/// </summary>
		[Serializable()]
		public class Choice {
			/// <summary>
			/// Selected holds the player's state inside this data object, and Answer is derived
			/// from it.
			/// </summary>
			public string Text;
			public bool Selected;
			/// <summary>
			/// Private and without a setter, so correctness can only be set through serialized
			/// data.
			/// </summary>
			[SerializeField] bool correct;

			public bool Correct {
				get {
					return correct;
				}
			}
		}

		/// <summary>
		/// An item of media shown with a question.
		/// </summary>
		[Serializable()]
		public class MediaContent {
			public UnityEngine.Object Object;
			public string Label;
		}
	}
}
