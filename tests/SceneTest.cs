using System;
using System.Collections.Generic;
using System.Xml;
using Crucible.UI;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world, as the engine is: the tests take turns in it.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts each test on an empty scene with the mouse released, a 1024x768 screen and no page.
/// </summary>
public abstract class SceneTest
{
	protected SceneTest()
	{
		FrameLoop.ClearScene();
		Screen.width = 1024;
		Screen.height = 768;
		Input.SetMouseButton(0, false);
		Input.touches = new Touch[0];
		FrameLoop.RunFrame();
		Application.isWebPlayer = false;
		Application.isEditor = false;
		Application.EvaluatedScripts.Clear();
		Application.OpenedURLs.Clear();
		CameraControl.Active = false;
	}

	protected static Layout LoadLayout(string widgets)
	{
		var doc = new XmlDocument();
		doc.LoadXml("<Layout>" + widgets + "</Layout>");
		var layout = ScriptableObject.CreateInstance<Layout>();
		layout.LoadLayout(doc);
		return layout;
	}

	/// <summary>A UserInterface showing the widgets, on an object with the given scripts, started.</summary>
	protected static UserInterface Host(string widgets, params Type[] scripts)
	{
		var go = new GameObject("UI");
		go.SetActive(false);
		var ui = go.AddComponent<UserInterface>();
		ui.SourceLayout = LoadLayout(widgets);
		foreach (var s in scripts)
			go.AddComponent(s);
		go.SetActive(true);
		FrameLoop.RunFrame();
		return ui;
	}

	/// <summary>Moves the mouse to a point in GUI coordinates (from the top left).</summary>
	protected static void MoveMouse(float x, float y)
	{
		Input.mousePosition = new Vector3(x, Screen.height - y, 0);
	}

	/// <summary>Presses and releases the left button at a point in GUI coordinates.</summary>
	protected static void Click(float x, float y)
	{
		MoveMouse(x, y);
		Input.SetMouseButton(0, true);
		FrameLoop.RunFrame();
		Input.SetMouseButton(0, false);
		FrameLoop.RunFrame();
	}

	/// <summary>Clicks the middle of a widget where the next frame draws it.</summary>
	protected static void Click(Widget w)
	{
		FrameLoop.RunFrame();
		Click(w.ScreenRect.x + w.ScreenRect.width / 2, w.ScreenRect.y + w.ScreenRect.height / 2);
	}
}

/// <summary>A script that records the messages it receives.</summary>
public class Recorder : MonoBehaviour
{
	public readonly List<string> Messages = new List<string>();

	void Start_Clicked() { Messages.Add("Start_Clicked"); }
	void Sound_Changed(bool state) { Messages.Add("Sound_Changed " + state); }
	void Ping() { Messages.Add("Ping"); }
	void OnDragStart(Vector2 p) { Messages.Add("OnDragStart " + p); }
	void OnDragDelta(Vector2 d) { Messages.Add("OnDragDelta " + d); }
	void OnDragPosition(Vector2 p) { Messages.Add("OnDragPosition " + p); }
	void OnDragStop(Vector2 p) { Messages.Add("OnDragStop " + p); }
}
