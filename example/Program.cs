// The start: builds a small inspection scene as a scene file would, plays the engine's part
// (frames, the mouse, the messages it sends to colliders) and prints what a player would see.
using System;
using System.Linq;
using Crucible.Localization;
using Crucible.UI;
using Crucible.UI.Widgets;
using Crucible.UnityInput;
using UnityEngine;

static class Program
{
	static void Main()
	{
		Screen.width = 1024;
		Screen.height = 768;

		var cameraObject = new GameObject("Main Camera");
		var camera = cameraObject.AddComponent<Camera>();
		cameraObject.transform.position = new Vector3(0, 5, -10);
		cameraObject.AddComponent<DragInput>();
		cameraObject.AddComponent<CameraControl>();

		var game = new GameObject("Game").AddComponent<Game>();
		game.Config.IncidentInvestigationCosts = new[] { 1, 2, 3 };
		game.Energy = 3;

		var mirror = new GameObject("Forklift_Mirror").AddComponent<Hazard>();
		var load = new GameObject("Forklift_Load").AddComponent<Hazard>();
		var floor = new GameObject("Floor_Spill").AddComponent<Hazard>();
		game.Incidents.Add(MakeIncident("Crushing", mirror,
			new[] { "A worker was pinned by a reversing forklift.", "The forklift's mirror was broken.", "The load blocked the driver's view." },
			new[] { new[] { mirror }, new[] { load }, new Hazard[0] }));
		game.Incidents.Add(MakeIncident("Slip", floor, new[] { "A worker slipped." }, new[] { new[] { floor } }));

		// The marker over the forklift, hidden until a turn finds incidents it caused.
		var marker = new GameObject("Forklift");
		marker.SetActive(false);
		marker.transform.position = new Vector3(2, 0, 5);
		var menu = ScriptableObject.CreateInstance<Layout>();
		menu.LoadLayout("IncidentMarker");
		var ui = marker.AddComponent<UserInterface>();
		ui.SourceLayout = menu;
		var incidentMarker = marker.AddComponent<IncidentMarker>();
		incidentMarker.Camera = camera;
		marker.GetComponent<Highlighter>().Targets = new Transform[0];
		marker.GetComponent<Highlighter>().HighlightColor = Color.cyan;
		var markerModel = new GameObject("Forklift_Marker_Model");
		markerModel.transform.parent = marker.transform;
		var markerRenderer = markerModel.AddComponent<Renderer>();
		markerRenderer.materials = new[] { new Material(Shader.Find("Diffuse")) { color = Color.yellow } };
		marker.SetActive(true);
		ui.enabled = false;

		new GameObject("Popup").AddComponent<GenericPopup>();
		new GameObject("Investigation").AddComponent<IncidentInvestigation>();

		// A condition with its state components, and a split condition over two variants.
		var minigame = new GameObject("Minigame").AddComponent<Minigame>();
		var guardrail = new GameObject("Guardrail");
		guardrail.SetActive(false);
		var condition = guardrail.AddComponent<InspectionCondition>();
		var broken = MakeModel("Guardrail_Broken");
		var intact = MakeModel("Guardrail_Intact");
		var objectState = guardrail.AddComponent<GameObjectState>();
		objectState.OnGameObject = broken.gameObject;
		objectState.OffGameObject = intact.gameObject;
		var sign = MakeModel("Warning_Sign");
		var textureState = guardrail.AddComponent<TextureState>();
		textureState.Renderer = sign;
		textureState.OnTexture = new Texture2D(4, 4) { name = "Sign_Faded" };
		textureState.OffTexture = new Texture2D(4, 4) { name = "Sign_Clear" };
		var sequenceState = guardrail.AddComponent<SequenceState>();
		sequenceState.Minigame = minigame;
		sequenceState.OnSequence = new GameObject("Sequence_Broken_Rail").transform;
		sequenceState.OffSequence = new GameObject("Sequence_Intact_Rail").transform;
		var scaffold = MakeModel("Scaffold_Model");
		guardrail.AddComponent<HideModel>().RendererToHide = scaffold;
		guardrail.SetActive(true);

		var split = new GameObject("Ladder");
		split.SetActive(false);
		var variants = new[] { "Ladder_Damaged", "Ladder_Unsecured" }.Select(n => {
			var variant = new GameObject(n).AddComponent<InspectionCondition>();
			variant.Inspectable = true;
			var state = variant.gameObject.AddComponent<ModelState>();
			state.OnRenderer = MakeModel(n + "_Model");
			state.OnRendererList = new System.Collections.Generic.List<Renderer>();
			state.OffRendererList = new System.Collections.Generic.List<Renderer>();
			return (Condition)variant;
		}).ToList();
		var splitCondition = split.AddComponent<SplitCondition>();
		splitCondition.conditions = variants;
		split.SetActive(true);

		FrameLoop.RunFrame();

		Console.WriteLine("== A turn starts");
		game.StartTurn();
		FrameLoop.RunFrame();
		foreach (var toggle in ui.GetWidgets("IncidentToggle[*").Cast<Toggle>())
			Console.WriteLine("Menu entry: " + toggle.Text);
		Console.WriteLine("Marker shown: " + markerRenderer.enabled);

		Console.WriteLine("== The player hovers and clicks the marker");
		marker.SendMessage("OnMouseEnter");
		FrameLoop.RunFrame();
		Console.WriteLine("Marker highlighted: " + (markerRenderer.materials[0].color == marker.GetComponent<Highlighter>().HighlightColor));
		ClickMarker(marker, camera);
		FrameLoop.RunFrame();
		Console.WriteLine("Menu open: " + (ui.enabled && ui.GetWidget("InvestigateMenu").Visible));
		Click(ui.GetWidget("BG"));
		Console.WriteLine("A click beside the menu closes it: " + !ui.enabled);

		for (int pick = 1; pick <= 3; pick++)
		{
			Console.WriteLine("== The player opens the menu and picks the forklift's incident (" + pick + ")");
			ClickMarker(marker, camera);
			FrameLoop.RunFrame();
			Click(ui.GetWidget("IncidentToggle[0]"));
			PrintDialogs();
			Console.WriteLine("Energy left: " + game.Energy + " hours");
		}

		Console.WriteLine("== The scenario's conditions are activated");
		condition.Activate(true);
		condition.PostActivate();
		splitCondition.Activate(true);
		splitCondition.PostActivate();
		Console.WriteLine("Broken guardrail shown: " + broken.gameObject.activeSelf + ", intact guardrail shown: " + intact.gameObject.activeSelf);
		Console.WriteLine("Warning sign texture: " + sign.materials[0].mainTexture.name);
		Console.WriteLine("Minigame sequence: " + minigame.Sequencer.name);
		Console.WriteLine("Scaffold shown: " + scaffold.gameObject.activeSelf);
		Console.WriteLine("Split condition chose: " + split.name + ", model shown: " + variants.First(v => v.name == split.name).GetComponent<ModelState>().OnRenderer.gameObject.activeSelf);
	}

	static Incident MakeIncident(string type, Hazard cause, string[] explanations, Hazard[][] hazards)
	{
		var incident = new GameObject(type + " incident").AddComponent<Incident>();
		incident.Type = type;
		incident.Cause = cause;
		incident.InvestigationResults = explanations.Select((e, i) => new Incident.InvestigationResult { Explanation = e, RevealedHazards = hazards[i] }).ToArray();
		// What the game does when the incident happens.
		incident.Active = true;
		incident.TurnsLeftToInvestigate = incident.TurnsToInvestigate;
		incident.ResetInvestigationLevel();
		return incident;
	}

	static Renderer MakeModel(string name)
	{
		var renderer = new GameObject(name).AddComponent<Renderer>();
		renderer.materials = new[] { new Material(Shader.Find("Diffuse")) };
		return renderer;
	}

	/// <summary>Presses and releases the left button over the middle of a widget where the next frame draws it.</summary>
	static void Click(Widget widget)
	{
		FrameLoop.RunFrame();
		var r = widget.ScreenRect;
		Input.mousePosition = new Vector3(r.x + r.width / 2, Screen.height - (r.y + r.height / 2), 0);
		Input.SetMouseButton(0, true);
		FrameLoop.RunFrame();
		Input.SetMouseButton(0, false);
		FrameLoop.RunFrame();
	}

	/// <summary>Clicks the marker as the engine does: a frame pressed over it, then the release, whose
	/// frame sends OnMouseUpAsButton to the collider under the mouse before Update.</summary>
	static void ClickMarker(GameObject marker, Camera camera)
	{
		Input.mousePosition = camera.WorldToScreenPoint(marker.transform.position);
		Input.SetMouseButton(0, true);
		FrameLoop.RunFrame();
		Input.SetMouseButton(0, false);
		marker.SendMessage("OnMouseUpAsButton");
		FrameLoop.RunFrame();
	}

	/// <summary>Prints the open dialogs, then closes them as the player would.</summary>
	static void PrintDialogs()
	{
		var popup = ModalManager.GenericPopup.GetComponent<UserInterface>();
		if (popup.enabled)
		{
			Console.WriteLine("Popup: " + Text(popup, "Title") + " - " + Text(popup, "Text"));
			Click(popup.GetWidget("OK"));
		}
		var investigation = ModalManager.IncidentInvestigation.GetComponent<UserInterface>();
		if (investigation.enabled)
		{
			Console.WriteLine(Text(investigation, "Heading") + ": " + Text(investigation, "Type"));
			Console.WriteLine("  " + Text(investigation, "Explanation"));
			Console.WriteLine("  " + Text(investigation, "HazardsHeading") + " " + Text(investigation, "Hazards"));
			Click(investigation.GetWidget("Close"));
		}
	}

	static string Text(UserInterface ui, string label)
	{
		return Localizer.Translate(ui.GetWidget(label).Text);
	}
}
