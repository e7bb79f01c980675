/*
 * Checks the tracking and web side of the runtime: drag input turned into messages, and the
 * Tracker combining unit scores under a ScoringPolicy. It also covers the SCORM 1.2 driver, which
 * talks to the page through evaluated script strings and messages sent back to its wrapper object,
 * plus the WebAdapter's page scripts, type-addressed messages and multiple-choice scoring. Tracker
 * is used through static calls, so each test that needs it opens its own driver. The module
 * initializer captures the first web-player output before any SceneTest constructor clears
 * Application.EvaluatedScripts, and WebAdapterRunsScriptsInThePage checks that capture.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Crucible.Activities;
using Crucible.Integration;
using Crucible.Tracking;
using Crucible.UI;
using Crucible.UnityInput;
using UnityEngine;
using Xunit;

public class TrackingTests : SceneTest
{
	/// <summary>
	/// The page scripts WebAdapter and SCORM12Driver hand over when first used in the web player.
	/// Their static constructors run once a process, so this happens before any test runs.
	/// </summary>
	static List<string> firstPageScripts;
	/// <summary>
	/// True only if the API object found at start-up bears the adapter's name and has exactly both
	/// hide flags.
	/// </summary>
	static bool apiObjectHidden;

	/// <summary>
	/// ModuleInitializer runs as the assembly loads, before any test, so this code sees the first
	/// use of the drivers in the process.
	/// </summary>
	[ModuleInitializer]
	internal static void OpenInTheWebPlayer()
	{
		Application.isWebPlayer = true;
		// Forcing SCORM12Driver's static constructor while isWebPlayer is true makes it emit its
		// page scripts now.
		RuntimeHelpers.RunClassConstructor(typeof(SCORM12Driver).TypeHandle);
		// ToList copies the scripts, because SceneTest clears the live list before each test.
		firstPageScripts = Application.EvaluatedScripts.ToList();
		var api = (CrucibleAPI)UnityEngine.Object.FindObjectOfType(typeof(CrucibleAPI));
		apiObjectHidden = api.name == "Crucible-WebAdapter-API" && api.gameObject.hideFlags == (HideFlags.HideInHierarchy | HideFlags.HideInInspector);
		// Reset so that tests start outside the web player unless they set it themselves.
		Application.isWebPlayer = false;
	}

	[Fact]
	public void DragsBecomeMessagesUnlessTheyStartOverUI()
	{
		var recorder = new GameObject("Camera").AddComponent<Recorder>();
		recorder.gameObject.AddComponent<DragInput>();
		// Positions here are raw Input coordinates, not the top-left GUI ones that MoveMouse
		// takes.
		Input.mousePosition = new Vector3(100, 100, 0);
		Input.SetMouseButton(0, true);
		FrameLoop.RunFrame();
		Input.mousePosition = new Vector3(110, 120, 0);
		FrameLoop.RunFrame();
		Input.SetMouseButton(0, false);
		FrameLoop.RunFrame();
		// The press at (100,100) gives start, a zero delta and the position in one frame; the move
		// adds delta (10,20) and the new position; the release gives stop at the last position.
		Assert.Equal(new[] {
			"OnDragStart (100.0, 100.0)", "OnDragDelta (0.0, 0.0)", "OnDragPosition (100.0, 100.0)",
			"OnDragDelta (10.0, 20.0)", "OnDragPosition (110.0, 120.0)",
			"OnDragStop (110.0, 120.0)" }, recorder.Messages);

		recorder.Messages.Clear();
		// A button covering the whole 1024x768 screen lies under the press, so no drag starts.
		Host("<Widget type='Button' name='B' rect='0 0 1024 768'/>");
		Input.SetMouseButton(0, true);
		FrameLoop.RunFrame();
		Input.SetMouseButton(0, false);
		FrameLoop.RunFrame();
		Assert.Empty(recorder.Messages);

		// With the UI gone, a touch that begins counts as a drag start at its position.
		Input.touches = new[] { new Touch { phase = TouchPhase.Began, position = new Vector2(5, 5) } };
		UnityEngine.Object.DestroyImmediate(UnityEngine.Object.FindObjectOfType(typeof(UserInterface)));
		FrameLoop.RunFrame();
		Assert.Equal("OnDragStart (5.0, 5.0)", recorder.Messages.First());
	}

	[Fact]
	public void TrackerCombinesUnitScoresByPolicy()
	{
		bool? ready = null;
		// With the NullDriver, the ready callback has already run with false by the time Open
		// returns.
		Tracker.Open(new NullDriver(), 70, new[] { "intro", "quiz" }, ScoringPolicy.Mean, ok => ready = ok);
		Assert.False(ready);
		Tracker.BeginUnit("intro");
		Tracker.RegisterScore(60);
		Assert.False(Tracker.Driver.ModuleComplete);
		// Mean over both required units with quiz still unscored as 0: (60 + 0) / 2 = 30; once
		// quiz has 90 it is (60 + 90) / 2 = 75.
		Assert.Equal(30, Tracker.Driver.Score);
		Tracker.BeginUnit("quiz");
		Tracker.RegisterScore(90);
		Assert.True(Tracker.Driver.ModuleComplete);
		Assert.Equal(75, Tracker.Driver.Score);
		Assert.Equal(70, Tracker.Driver.PassingScore);

		Tracker.SetData("colour", "red");
		Assert.Equal("red", Tracker.GetData("colour"));
		// A missing key reads as an empty string, not null.
		Assert.Equal("", Tracker.GetData("missing"));
		Tracker.RegisterInteraction("q1", "First question", InteractionType.Choice, "b", true);
		Assert.Equal("q1", Tracker.Driver.Interactions.Single().Id);
		Tracker.ClearInteractions();
		Assert.Empty(Tracker.Driver.Interactions);
		Tracker.Commit();
		Tracker.Terminate();
		Assert.Null(Tracker.Driver);
		// Terminate drops the driver and its data, so colour reads as empty again.
		Assert.Equal("", Tracker.GetData("colour"));
	}

	[Fact]
	public void ScoringPolicyEdgeCases()
	{
		var driver = new NullDriver();
		Tracker.Open(driver, 80, new[] { "a", "b" }, ScoringPolicy.Minimum);
		Tracker.BeginUnit("a");
		Tracker.RegisterScore(50);
		// Under Minimum the unscored unit b counts as 0, so a's 50 still yields 0.
		Assert.Equal(0, driver.Score);
		// RequireUnits switches the same driver to Maximum partway through.
		driver.RequireUnits(new[] { "a", "b" }, ScoringPolicy.Maximum);
		Tracker.BeginUnit("b");
		Tracker.RegisterScore(40);
		Tracker.BeginUnit("c");
		Tracker.RegisterScore(55);
		// The maximum of 50, 40 and 55 is 55, so unit c counts toward the score though it is not
		// in the required list.
		Assert.Equal(55, driver.Score);
		Assert.False(driver.ModuleComplete);

		// With no units the module's own score counts, once one is registered.
		Tracker.Open(new NullDriver(), 80);
		Assert.False(Tracker.Driver.ModuleComplete);
		Tracker.RegisterScore(85);
		Assert.Equal(85, Tracker.Driver.Score);
		Assert.True(Tracker.Driver.ModuleComplete);
		Tracker.Close();
		Assert.Null(Tracker.Driver);
		// Opening with a null driver leaves no driver open.
		Tracker.Open(null);
		Assert.Null(Tracker.Driver);
	}

	static Dictionary<string, string> CommittedFields()
	{
		// Reads the field list from the last script sent, which must be a SCORM12_Commit call.
		var script = Application.EvaluatedScripts.Last();
		Assert.StartsWith("SCORM12_Commit('", script);
		// 16 is the length of SCORM12_Commit(' and 18 adds the closing '), which leaves the quoted
		// payload.
		var data = script.Substring(16, script.Length - 18);
		// Fields are separated by U+FDD0 and name from value by U+FDD1; the empty piece before the
		// first separator is dropped.
		return data.Split('\uFDD0').Where(f => f.Length > 0).Select(f => f.Split('\uFDD1'))
			.ToDictionary(p => p[0], p => p[1]);
	}

	[Fact]
	public void Scorm12RestoresAndCommitsThroughThePage()
	{
		Application.isWebPlayer = true;
		bool? ready = null;
		var driver = new SCORM12Driver();
		// Unlike with the NullDriver, the ready callback stays null until the page answers.
		Tracker.Open(driver, 80, new[] { "intro", "quiz" }, ScoringPolicy.Minimum, ok => ready = ok);
		FrameLoop.RunFrame();
		// Open reaches the page as a script string once a frame has run.
		Assert.Equal("SCORM12_Open()", Application.EvaluatedScripts.Last());
		Assert.Null(ready);

		// The page answers with the LMS's fields.
		var wrapper = (SCORM12ComponentWrapper)UnityEngine.Object.FindObjectOfType(typeof(SCORM12ComponentWrapper));
		// Uses the same separators as a commit; the suspend data holds key/value pairs split by
		// U+FDD2 and U+FDD3. A unit score of -1 leaves that unit incomplete, and the interaction
		// count of 2 sets where new interactions are numbered.
		wrapper.gameObject.SendMessage("InitializeFields",
			"\uFDD0cmi.core.student_name\uFDD1Ada\uFDD0cmi.core.lesson_mode\uFDD0cmi.interactions._count\uFDD12" +
			"\uFDD0cmi.suspend_data\uFDD1colour\uFDD3red\uFDD2UnitintroScore\uFDD345\uFDD2UnitquizScore\uFDD3-1");
		Assert.True(ready);
		Assert.Equal("red", Tracker.GetData("colour"));
		Assert.Equal(45, driver.Units["intro"].Score);
		Assert.True(driver.Units["intro"].Complete);
		Assert.False(driver.Units["quiz"].Complete);

		Tracker.Commit();
		// With quiz still incomplete, the lesson status is incomplete.
		Assert.Equal("incomplete", CommittedFields()["cmi.core.lesson_status"]);

		Tracker.BeginUnit("quiz");
		Tracker.RegisterScore(90);
		Tracker.RegisterInteraction("q1", "First question", InteractionType.Choice, "b", true);
		Tracker.RegisterInteraction("q2", "Second question", InteractionType.Unknown, "", false);
		Tracker.SetData("note", "it's\nfine");
		Tracker.Commit();
		var fields = CommittedFields();
		Assert.Equal("0000:00:00", fields["cmi.core.session_time"]);
		// The minimum of 45 and 90 gives raw 45, which is below the passing 80, hence failed.
		Assert.Equal("45", fields["cmi.core.score.raw"]);
		Assert.Equal("100", fields["cmi.core.score.max"]);
		Assert.Equal("failed", fields["cmi.core.lesson_status"]);
		Assert.Equal("suspend", fields["cmi.core.exit"]);
		// Suspend data is written back with quiz's new score, and the note's apostrophe and
		// newline are escaped as \' and \n for the script string.
		Assert.Equal(new[] { "colour\uFDD3red", "UnitintroScore\uFDD345", "UnitquizScore\uFDD390", "note\uFDD3it\\'s\\nfine" },
			fields["cmi.suspend_data"].Split('\uFDD2'));
		// Interactions continue after the two the page reported, so q1 is number 2 and q2 number
		// 3.
		Assert.Equal("q1", fields["cmi.interactions.2.id"]);
		Assert.Equal("choice", fields["cmi.interactions.2.type"]);
		Assert.Equal("b", fields["cmi.interactions.2.student_response"]);
		Assert.Equal("correct", fields["cmi.interactions.2.result"]);
		Assert.Equal("wrong", fields["cmi.interactions.3.result"]);
		// An interaction of type Unknown writes no type field, and the student name read from the
		// page is not written back.
		Assert.False(fields.ContainsKey("cmi.interactions.3.type"));
		Assert.False(fields.ContainsKey("cmi.core.student_name"));

		driver.SetPassingScore(40);
		Tracker.Commit();
		// Lowering the pass mark to 40 makes the same 45 pass.
		Assert.Equal("passed", CommittedFields()["cmi.core.lesson_status"]);

		Tracker.Terminate();
		Assert.Equal("SCORM12_Terminate()", Application.EvaluatedScripts.Last());
		// The engine's relay object passes Commit and Close messages on to the tracker.
		Tracker.Open(driver);
		// The relay forwards Close to the open tracker, whose driver emits SCORM12_Close().
		new GameObject("Relay").AddComponent<TrackerComponentWrapper>().Close();
		Assert.Equal("SCORM12_Close()", Application.EvaluatedScripts.Last());
	}

	[Fact]
	public void Scorm12ReportsAnUnavailableLms()
	{
		Application.isWebPlayer = true;
		bool? ready = null;
		// A null unit list is accepted.
		Tracker.Open(new SCORM12Driver(), 80, null, ScoringPolicy.Minimum, ok => ready = ok);
		FrameLoop.RunFrame();
		var wrapper = (SCORM12ComponentWrapper)UnityEngine.Object.FindObjectOfType(typeof(SCORM12ComponentWrapper));
		// The page's SCORMUnavailable message makes the ready callback report false.
		wrapper.gameObject.SendMessage("SCORMUnavailable", "");
		Assert.False(ready);
	}

	[Fact]
	public void WebAdapterRunsScriptsInThePage()
	{
		var resource = typeof(WebAdapter).Assembly;
		// Reads a page script embedded in the runtime assembly.
		Func<string, string> text = name => new StreamReader(resource.GetManifestResourceStream(name)).ReadToEnd();
		// The three scripts captured at start-up are these embedded ones, in this order.
		Assert.Equal(new[] {
			text("CrucibleRuntime.Resources.Web.jquery-1.6.4.min.js"),
			text("CrucibleRuntime.Resources.Web.Crucible-API.js"),
			text("CrucibleRuntime.Resources.Tracking.SCORM12-API-ancient.js") }, firstPageScripts);
		Assert.True(apiObjectHidden);

		WebAdapter.RunScript("alert(1)");
		WebAdapter.CloseWindow();
		var file = Path.GetTempFileName();
		File.WriteAllText(file, "console.log('from a file')");
		WebAdapter.RunScriptFromFile(file);
		// CloseWindow emits window.top.close() and RunScriptFromFile sends the file's text;
		// nothing else reaches the page, since SceneTest cleared the list.
		Assert.Equal(new[] { "alert(1)", "window.top.close()", "console.log('from a file')" }, Application.EvaluatedScripts);
	}

	[Fact]
	public void PageScriptsReachObjectsByType()
	{
		var api = new GameObject("Crucible-WebAdapter-API").AddComponent<CrucibleAPI>();
		var recorder = new GameObject("Receiver").AddComponent<Recorder>();
		// A type is named by its assembly-qualified name; an unknown name and a type with no
		// object in the scene both pass without error, so only one Ping arrives.
		api.SendTypeMessage(typeof(Recorder).AssemblyQualifiedName, "Ping");
		api.SendTypeMessage("No.Such.Type", "Ping");
		api.SendTypeMessage(typeof(Camera).AssemblyQualifiedName, "Ping");
		Assert.Equal(new[] { "Ping" }, recorder.Messages);
	}

	/// <summary>
	/// Builds a three-choice question with one correct choice and the choice at selected marked; -1
	/// selects none.
	/// </summary>
	static MultipleChoiceQuestion Question(int correct, int selected)
	{
		var choices = Enumerable.Range(0, 3).Select(i => new MultipleChoiceQuestion.Choice { Text = "Choice " + i, Selected = i == selected }).ToList();
		// Correctness comes only from serialized data.
		typeof(MultipleChoiceQuestion.Choice).GetField("correct", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
			.SetValue(choices[correct], true);
		return new MultipleChoiceQuestion { QuestionText = "Which?", Choices = choices };
	}

	[Fact]
	public void MultipleChoiceActivityScores()
	{
		var activity = new GameObject("Quiz").AddComponent<MultipleChoiceActivity>();
		// Questions 1 and 3 are right, 2 is wrong and 4 is unanswered, which gives incomplete, 2
		// correct and a Score of 2 / 4 = 0.5.
		activity.Questions = new List<MultipleChoiceQuestion> { Question(0, 0), Question(1, 2), Question(2, 2), Question(0, -1) };
		Assert.False(activity.Complete);
		Assert.Equal(2, activity.NumberCorrect);
		Assert.Equal(0.5f, activity.Score);
		// Answering the fourth question makes the activity complete.
		activity.Questions[3].Choices[1].Selected = true;
		Assert.True(activity.Complete);
		activity.Questions = new List<MultipleChoiceQuestion>();
		// With no questions the score is 0 and the activity counts as complete.
		Assert.Equal(0, activity.Score);
		Assert.True(activity.Complete);
	}
}
