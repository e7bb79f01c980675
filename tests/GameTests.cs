/*
 * Exercises the game's scene components: inspection conditions switching objects, renderers,
 * textures and sequences on and off, split conditions and split states, the highlighter's material
 * swaps, incident investigation levels with their energy costs, and the incident marker's menu
 * driven by simulated mouse input. Helpers build each piece (renderers, inactive components,
 * incidents, a game, a whole marker site), and most tests then advance the scene with
 * FrameLoop.RunFrame so component updates run before the assertions. Several tests add components
 * to inactive objects and activate them only once their fields are set. The marker tests call
 * Game.StartTurn before the marker lists any incidents.
 */
using System.Collections.Generic;
using System.Linq;
using Crucible.Localization;
using Crucible.UI;
using Crucible.UI.Widgets;
using Crucible.UnityInput;
using UnityEngine;
using Xunit;

public class GameTests : SceneTest
{
	/// <summary>
	/// Builds a renderer with one material of the named shader, coloured blue and given a 2x2
	/// texture, so later checks can tell whether a swap replaced the material, its colour or its
	/// texture.
	/// </summary>
	static Renderer Model(string name, string shader = "Diffuse")
	{
		var renderer = new GameObject(name).AddComponent<Renderer>();
		var material = new Material(Shader.Find(shader)) { color = Color.blue, mainTexture = new Texture2D(2, 2) };
		renderer.materials = new[] { material };
		return renderer;
	}

	/// <summary>
	/// The object is deactivated before the component is added, so the caller can fill the
	/// component's fields before activating it.
	/// </summary>
	static T Inactive<T>(string name) where T : Component
	{
		var go = new GameObject(name);
		go.SetActive(false);
		return go.AddComponent<T>();
	}

	[Fact]
	public void ConditionActivationReachesStateComponents()
	{
		// One condition object carries every kind of state component, so a single Activate call is
		// checked against all of them at once.
		var condition = new GameObject("Spill").AddComponent<InspectionCondition>();
		var go = condition.gameObject;
		var objectState = go.AddComponent<GameObjectState>();
		objectState.OnGameObject = new GameObject("Puddle");
		objectState.OffGameObject = new GameObject("DryFloor");
		var modelState = go.AddComponent<ModelState>();
		modelState.OnRenderer = Model("Wet");
		// The null entry checks that a null renderer in a list does not stop activation.
		modelState.OnRendererList = new List<Renderer> { Model("Wet2"), null };
		modelState.OffRendererList = new List<Renderer> { Model("Dry") };
		var textureState = go.AddComponent<TextureState>();
		textureState.Renderer = Model("Sign");
		textureState.OnTexture = new Texture2D(1, 1);
		var sequences = new[] { new GameObject("Seq").transform };
		var minigame = new GameObject("Minigame").AddComponent<Minigame>();
		var sequenceState = go.AddComponent<SequenceState>();
		sequenceState.Minigame = minigame;
		sequenceState.OnSequence = sequences[0];
		var hide = go.AddComponent<HideModel>();
		hide.RendererToHide = Model("Cone");

		// The checks below follow both calls; the deactivation further down calls Activate alone.
		condition.Activate(true);
		condition.PostActivate();
		Assert.True(objectState.OnGameObject.activeSelf);
		Assert.False(objectState.OffGameObject.activeSelf);
		Assert.True(modelState.OnRendererList[0].gameObject.activeSelf);
		Assert.False(modelState.OffRendererList[0].gameObject.activeSelf);
		// The renderer's material holds the very texture instance assigned, not a copy.
		Assert.Same(textureState.OnTexture, textureState.Renderer.materials[0].mainTexture);
		Assert.Same(sequences[0], minigame.Sequencer);
		Assert.False(hide.RendererToHide.gameObject.activeSelf);

		// Activate(false) swaps which objects are shown, clears the texture to null rather than
		// restoring the original, and clears the minigame's sequencer.
		condition.Activate(false);
		Assert.False(modelState.OnRenderer.gameObject.activeSelf);
		Assert.True(objectState.OffGameObject.activeSelf);
		Assert.Null(textureState.Renderer.materials[0].mainTexture);
		Assert.Null(minigame.Sequencer);
	}

	[Fact]
	public void SplitStatesFollowTheirDrivingCondition()
	{
		var minigame = new GameObject("Minigame").AddComponent<Minigame>();
		var variants = new List<Transform> { new GameObject("Variant_A").transform };
		var sequenced = Inactive<InspectionCondition>("Sequenced");
		var split = sequenced.gameObject.AddComponent<SequenceStateSplit>();
		split.Minigame = minigame;
		split.OnSequences = variants;
		split.OffSequences = new List<Transform>();
		sequenced.gameObject.SetActive(true);
		sequenced.Activate(true);
		// The condition is renamed after the chosen on-sequence; with one variant, Variant_A is
		// the only choice.
		Assert.Equal("Variant_A", sequenced.name);
		// On activation the variant goes to the minigame's Observation, and after Activate(false)
		// it is in Sequencer instead.
		Assert.Same(variants[0], minigame.Observation);
		sequenced.Activate(false);
		Assert.Same(variants[0], minigame.Sequencer);

		var target = new GameObject("Target").AddComponent<InspectionCondition>();
		var modelSplit = target.gameObject.AddComponent<ModelStateSplit>();
		// All four renderers start shown; the array order ActiveOn, ActiveOff, UnactiveOn,
		// UnactiveOff matches the bool arrays asserted below.
		var lists = new[] { "ActiveOn", "ActiveOff", "UnactiveOn", "UnactiveOff" }.Select(n => Model(n)).ToArray();
		modelSplit.Active = new ModelStateSplit.RendererLists { OnRendererList = new List<Renderer> { lists[0] }, OffRendererList = new List<Renderer> { lists[1] } };
		modelSplit.Unactive = new ModelStateSplit.RendererLists { OnRendererList = new List<Renderer> { lists[2] }, OffRendererList = new List<Renderer> { lists[3] } };
		var driving = new GameObject("Driving").AddComponent<InspectionCondition>();
		// The driver sits on a different condition and points at the target's split, so the
		// driving condition picks which pair of lists is used.
		driving.gameObject.AddComponent<ModelStateSplitDriver>().Drive = modelSplit;

		driving.Activate(true);
		driving.PostActivate();
		// Driving is active and the target was never activated, so the Active pair is used with
		// the target off: ActiveOn hidden, ActiveOff shown, and both Unactive lists hidden.
		Assert.Equal(new[] { false, true, false, false }, lists.Select(r => r.gameObject.activeSelf));

		// An active target runs its own pass.
		target.Activate(true);
		driving.Activate(false);
		driving.PostActivate();
		target.PostActivate();
		// Now driving is inactive and the target active, so the Unactive pair is used with the
		// target on: only UnactiveOn is shown.
		Assert.Equal(new[] { false, false, true, false }, lists.Select(r => r.gameObject.activeSelf));
	}

	[Fact]
	public void SplitConditionChoosesAndForwardsOneChild()
	{
		var hazard = new Texture2D(1, 1);
		// Both children share one hazard image and are Observable, so the split's forwarded values
		// match whichever child is chosen.
		var children = new[] { "Ladder_Damaged", "Ladder_Unsecured" }.Select(n => {
			var c = new GameObject(n).AddComponent<InspectionCondition>();
			c.HazardImage = hazard;
			c.Observable = true;
			var state = c.gameObject.AddComponent<GameObjectState>();
			state.OnGameObject = new GameObject(n + "_Model");
			// The child's model starts hidden so that activating the chosen child visibly shows
			// it.
			state.OnGameObject.SetActive(false);
			return c;
		}).ToList();
		// The children are assigned while the split is inactive; by the time SetActive(true)
		// returns, the split has already taken a chosen child's name.
		var split = Inactive<SplitCondition>("Ladder");
		split.conditions = children.Cast<Condition>().ToList();
		split.renameOnActivate = true;
		split.gameObject.SetActive(true);

		// The test does not fix which child is chosen, so it finds the chosen one by the name the
		// split took.
		var chosen = children.Single(c => c.name == split.name);
		// The split reports the chosen child's HazardImage and Observable before it is activated.
		Assert.Same(hazard, split.HazardImage);
		Assert.True(split.Observable);
		split.Activate(true);
		split.PostActivate();
		Assert.True(split.Active);
		Assert.True(chosen.Active);
		Assert.True(chosen.GetComponent<GameObjectState>().OnGameObject.activeSelf);
		// Only the chosen child is activated; the other stays inactive.
		Assert.False(children.Single(c => c != chosen).Active);

		var empty = Inactive<SplitCondition>("Empty");
		empty.conditions = new List<Condition>();
		empty.gameObject.SetActive(true);
		empty.Activate(true);
		// With no children, activation neither throws nor renames the split.
		Assert.Equal("Empty", empty.name);
	}

	[Fact]
	public void HighlighterSwapsMaterials()
	{
		new GameObject("Camera").AddComponent<Camera>();
		var target = new GameObject("Crate");
		var diffuse = Model("Body");
		diffuse.transform.parent = target.transform;
		var unlit = Model("Label", "Unlit");
		unlit.transform.parent = target.transform;
		var original = diffuse.materials[0];
		var highlighter = target.AddComponent<Highlighter>();
		// With an empty Targets array, the swaps below still reach the renderers parented under
		// the highlighter's object.
		highlighter.Targets = new Transform[0];
		highlighter.HighlightColor = Color.yellow;
		// A first frame runs with the highlight off, so the highlighter starts from the normal
		// materials.
		FrameLoop.RunFrame();

		highlighter.On = true;
		FrameLoop.RunFrame();
		var lit = diffuse.materials[0];
		// Highlighting puts in a new material instance with the highlight colour and no texture,
		// while the original keeps its blue.
		Assert.NotSame(original, lit);
		Assert.Equal(Color.yellow, lit.color);
		Assert.Null(lit.mainTexture);
		Assert.Equal(Color.blue, original.color);
		// The renderer using the Unlit shader keeps its blue material.
		Assert.Equal(Color.blue, unlit.materials[0].color);
		// Colours act as a stack over HighlightColor: pushing green shows green; one pop returns
		// to yellow, and the second pop, with nothing left pushed, still leaves yellow.
		highlighter.PushColor(Color.green);
		FrameLoop.RunFrame();
		Assert.Equal(Color.green, diffuse.materials[0].color);
		highlighter.PopColor();
		highlighter.PopColor();
		FrameLoop.RunFrame();
		Assert.Equal(Color.yellow, diffuse.materials[0].color);

		highlighter.WarningOn = true;
		FrameLoop.RunFrame();
		var warning = diffuse.materials[0];
		// The warning uses its own shader and a fixed reddish colour, keeps the original blue in
		// _OtherColor, and pulses _Level.
		Assert.Equal("GrayscaleLol", warning.shader.name);
		Assert.Equal(new Color(1f, 0.211f, 0.211f), warning.color);
		Assert.Equal(Color.blue, warning.GetColor("_OtherColor"));
		// The level is sin(2πt)/2 + 0.5 with t one frame step before the current time, so it runs
		// from 0 to 1 once per second; at t = 0.25 it is 1.
		Assert.Equal(Mathf.Sin((Time.time - Time.deltaTime) * 3.1415927f * 2f) / 2f + 0.5f, warning.GetFloat("_Level"), 4);
		// With the warning off, the highlight is back.
		highlighter.WarningOn = false;
		FrameLoop.RunFrame();
		// Turning the warning off brings back the same highlight material instance, not a rebuilt
		// one.
		Assert.Same(lit, diffuse.materials[0]);

		// ForceNormal restores the original material at once, without waiting for a frame.
		highlighter.ForceNormal();
		Assert.Same(original, diffuse.materials[0]);
		highlighter.GlowyOn = true;
		FrameLoop.RunFrame();
		Assert.Equal(new Color(0.3f, 1f, 0.4f), diffuse.materials[0].color);
		// ResetState clears the flags set so far, so the next frame shows the original material.
		highlighter.ResetState();
		FrameLoop.RunFrame();
		Assert.Same(original, diffuse.materials[0]);

		// Warning and glowy on together show the warning; with the warning off, glowy shows.
		highlighter.WarningOn = highlighter.GlowyOn = true;
		FrameLoop.RunFrame();
		// The warning material from earlier is reused as the same instance.
		Assert.Same(warning, diffuse.materials[0]);
		highlighter.WarningOn = false;
		FrameLoop.RunFrame();
		Assert.Equal(new Color(0.3f, 1f, 0.4f), diffuse.materials[0].color);
	}

	[Fact]
	public void HighlighterOutlinesAndSwapsEverythingUnderAnArea()
	{
		new GameObject("Camera").AddComponent<Camera>();
		// HighlightShader is static; it is set here so that the outline path has a shader to use.
		Highlighter.HighlightShader = Shader.Find("Outlined");
		var zone = new GameObject("Zone");
		// The zone stays inactive while Area and Highlighter are added, and is activated once the
		// highlighter's fields are set.
		zone.SetActive(false);
		zone.AddComponent<Area>();
		var floor = Model("Floor");
		floor.transform.parent = zone.transform;
		// A transparent-shader renderer sits beside the opaque one to check the other branch.
		var glass = Model("Glass", "Transparent/Diffuse");
		glass.transform.parent = zone.transform;
		var highlighter = zone.AddComponent<Highlighter>();
		highlighter.Targets = new Transform[0];
		highlighter.OutlineOnly = true;
		highlighter.HighlightColor = Color.yellow;
		zone.SetActive(true);
		FrameLoop.RunFrame();

		highlighter.On = true;
		FrameLoop.RunFrame();
		Assert.Equal("Outlined", floor.materials[0].shader.name);
		// The outline keeps the body white and draws the outline in the highlight colour, with a
		// width of 60 / 15000 = 0.004.
		Assert.Equal(Color.white, floor.materials[0].color);
		Assert.Equal(60 / 15000f, floor.materials[0].GetFloat("_Outline"), 6);
		Assert.Equal(Color.yellow, floor.materials[0].GetColor("_OutlineColor"));
		// A transparent material never gets the outline: it is filled flat.
		Assert.Equal("Transparent/Diffuse", glass.materials[0].shader.name);
		Assert.Equal(Color.yellow, glass.materials[0].color);

		highlighter.WarningOn = true;
		FrameLoop.RunFrame();
		// A warning on a transparent material uses the transparent variant shader and plain red,
		// unlike the opaque warning colour (1, 0.211, 0.211).
		Assert.Equal("GrayscaleLolTransparent", glass.materials[0].shader.name);
		Assert.Equal(Color.red, glass.materials[0].color);
	}

	/// <summary>
	/// Each hazard array becomes one investigation level whose Explanation is the type plus the
	/// level index, e.g. "Fall 1" for the second level. The incident starts active with one turn
	/// left, and ResetInvestigationLevel puts it before the first level.
	/// </summary>
	static Incident MakeIncident(string type, Hazard cause, params Hazard[][] levels)
	{
		var incident = new GameObject(type).AddComponent<Incident>();
		incident.Type = type;
		incident.Cause = cause;
		incident.InvestigationResults = levels.Select((h, i) => new Incident.InvestigationResult { Explanation = type + " " + i, RevealedHazards = h }).ToArray();
		incident.Active = true;
		incident.TurnsLeftToInvestigate = 1;
		incident.ResetInvestigationLevel();
		return incident;
	}

	/// <summary>
	/// The costs become the energy price of each investigation step, in order.
	/// </summary>
	static Game MakeGame(int energy, params int[] costs)
	{
		var game = new GameObject("Game").AddComponent<Game>();
		game.Config.IncidentInvestigationCosts = costs;
		game.Energy = energy;
		return game;
	}

	[Fact]
	public void IncidentLevelsHazardsAndCosts()
	{
		var game = MakeGame(10, 1, 2, 3, 4);
		var a = new GameObject("A").AddComponent<Hazard>();
		var b = new GameObject("B").AddComponent<Hazard>();
		// Four levels: {a}, {b}, none, {a, b}.
		var incident = MakeIncident("Fall", a, new[] { a }, new[] { b }, new Hazard[0], new[] { a, b });
		incident.DirectCost = 100;
		incident.IndirectCostPerTurn = 10;
		incident.ActiveDuration = 3;
		FrameLoop.RunFrame();

		// 130 = DirectCost 100 + 10 per turn × 3 turns.
		Assert.Equal(130, incident.TotalCost);
		Assert.Empty(incident.RevealedHazards);
		Assert.Equal("", incident.CurrentExplanation);
		Assert.Equal(0, incident.CurrentEnergyCost);
		// Before any step nothing is revealed, the explanation is empty, the current cost is 0 and
		// the next cost is the first entry, 1.
		Assert.Equal(1, incident.NextEnergyCost);

		Assert.True(game.TryInvestigateIncident(incident));
		Assert.True(game.TryInvestigateIncident(incident));
		// Two steps cost 1 + 2 = 3, taking energy from 10 to 7.
		Assert.Equal(7, game.Energy);
		Assert.Equal("Fall 1", incident.CurrentExplanation);
		// CurrentRevealedHazards holds only this level's hazards, while RevealedHazards gathers
		// every level so far.
		Assert.Equal(new[] { b }, incident.CurrentRevealedHazards);
		Assert.Equal(new[] { a, b }, incident.RevealedHazards);
		Assert.Equal(2, incident.CurrentEnergyCost);
		Assert.Equal(3, incident.NextEnergyCost);

		// Beyond level 2 the next step is free.
		Assert.True(game.TryInvestigateIncident(incident));
		Assert.Equal(0, incident.NextEnergyCost);
		Assert.True(game.TryInvestigateIncident(incident));
		// The third step costs 3 (7 → 4); the fourth is free even though the cost list has a
		// fourth entry of 4.
		Assert.Equal(4, game.Energy);
		// There is no fifth level, so advancing fails, the incident reports exhausted information
		// and no current hazards, and a further investigation is refused.
		Assert.False(incident.AdvanceInvestigationLevel());
		Assert.True(incident.ExhaustedInformation);
		Assert.Empty(incident.CurrentRevealedHazards);
		// The accumulated list keeps duplicates: a and b appear once for each level that revealed
		// them.
		Assert.Equal(new[] { a, b, a, b }, incident.RevealedHazards);
		Assert.False(game.TryInvestigateIncident(incident));
	}

	[Fact]
	public void TryInvestigateIncidentRefuses()
	{
		var game = MakeGame(1, 2, 3);
		var incident = MakeIncident("Cut", null, new Hazard[0], new Hazard[0]);
		// Energy 1 is below the first cost 2, so the step is refused.
		Assert.False(game.TryInvestigateIncident(incident));
		game.Energy = 2;
		incident.Active = false;
		// Even with enough energy, an inactive incident is refused, as is one with no turns left.
		Assert.False(game.TryInvestigateIncident(incident));
		incident.Active = true;
		incident.TurnsLeftToInvestigate = 0;
		Assert.False(game.TryInvestigateIncident(incident));
		// Refusals spend no energy.
		Assert.Equal(2, game.Energy);
	}

	/// <summary>
	/// Gathers what BuildSite creates, so marker tests can reach the game, the marker, its menu,
	/// its model and the main incident.
	/// </summary>
	class Site
	{
		public Game Game;
		public GameObject Marker;
		public UserInterface Menu;
		public Renderer Model;
		public Incident Incident;
		public Hazard Mirror;
	}

	/// <summary>
	/// Sets up a camera that can be dragged, a game with step costs 1, 2, 3, and three incidents
	/// whose causes are named to test prefix matching against the marker name "Fork". The marker is
	/// built inactive with the "IncidentMarker" layout and then activated.
	/// </summary>
	static Site BuildSite(int energy)
	{
		var site = new Site();
		var camera = new GameObject("Camera").AddComponent<Camera>();
		camera.gameObject.AddComponent<DragInput>();
		camera.gameObject.AddComponent<CameraControl>();
		site.Game = MakeGame(energy, 1, 2, 3);
		site.Mirror = new GameObject("Forklift_Mirror").AddComponent<Hazard>();
		site.Incident = MakeIncident("Crushing", site.Mirror, new[] { site.Mirror }, new Hazard[0]);
		site.Game.Incidents.Add(site.Incident);
		site.Game.Incidents.Add(MakeIncident("Slip", new GameObject("Fork").AddComponent<Hazard>(), new Hazard[0]));
		site.Game.Incidents.Add(MakeIncident("Fall", new GameObject("Floor").AddComponent<Hazard>(), new Hazard[0]));
		new GameObject("Popup").AddComponent<GenericPopup>();
		new GameObject("Investigation").AddComponent<IncidentInvestigation>();

		site.Marker = new GameObject("Fork");
		site.Marker.SetActive(false);
		var layout = ScriptableObject.CreateInstance<Layout>();
		layout.LoadLayout("IncidentMarker");
		site.Menu = site.Marker.AddComponent<UserInterface>();
		site.Menu.SourceLayout = layout;
		site.Marker.AddComponent<IncidentMarker>().Camera = camera;
		// The Highlighter is not added here; it is present on the marker once IncidentMarker has
		// been added.
		site.Marker.GetComponent<Highlighter>().Targets = new Transform[0];
		site.Model = Model("MarkerModel");
		site.Model.transform.parent = site.Marker.transform;
		// The marker sits 10 units along z from the camera, which stays at the origin.
		site.Marker.transform.position = new Vector3(0, 0, 10);
		site.Marker.SetActive(true);
		// The menu is disabled after activation, so the site starts with the menu closed.
		site.Menu.enabled = false;
		FrameLoop.RunFrame();
		return site;
	}

	/// <summary>
	/// Returns the translated text of a widget on the first T in the scene, or null while its
	/// UserInterface is disabled, so null means that window is closed.
	/// </summary>
	static string Shown<T>(string label) where T : Component
	{
		var ui = ((T)Object.FindObjectOfType(typeof(T))).GetComponent<UserInterface>();
		return ui.enabled ? Localizer.Translate(ui.GetWidget(label).Text) : null;
	}

	/// <summary>Plays the engine's click on the marker: a frame pressed over it, then the release, whose
	/// frame sends OnMouseUpAsButton before Update.</summary>
	static void PressAndRelease(Site site, params float[] moves)
	{
		var p = site.Marker.GetComponent<IncidentMarker>().Camera.WorldToScreenPoint(site.Marker.transform.position);
		// The screen point's y is flipped against a 768-pixel height to give the top-down
		// coordinates MoveMouse takes.
		MoveMouse(p.x, 768 - p.y);
		Input.SetMouseButton(0, true);
		FrameLoop.RunFrame();
		// Each move is a horizontal offset from the press point, held for one frame.
		foreach (var dx in moves)
		{
			MoveMouse(p.x + dx, 768 - p.y);
			FrameLoop.RunFrame();
		}
		Input.SetMouseButton(0, false);
		// The mouse-up message is sent by hand before the release frame runs, matching the
		// ordering given above.
		site.Marker.SendMessage("OnMouseUpAsButton");
		FrameLoop.RunFrame();
	}

	static void OpenMenuAndPick(Site site, int entry)
	{
		// An extra frame follows the release, as in the test that checks the menu opens, before
		// the entry is clicked.
		PressAndRelease(site);
		FrameLoop.RunFrame();
		Click(site.Menu.GetWidget("IncidentToggle[" + entry + "]"));
	}

	[Fact]
	public void MarkerListsIncidentsAndOpensTheirInvestigation()
	{
		var site = BuildSite(3);
		// The marker's model stays disabled until a turn starts.
		Assert.False(site.Model.enabled);

		site.Game.StartTurn();
		FrameLoop.RunFrame();
		// Matched by name prefix: "Fork" takes the causes "Forklift_Mirror" and "Fork", not "Floor".
		Assert.Equal(new[] { "Crushing (1 hour)", "Slip (1 hour)" },
			site.Menu.GetWidgets("IncidentToggle[*").Select(w => w.Text));
		Assert.True(site.Model.enabled);

		var unlit = site.Model.materials[0];
		// Hovering swaps the model's material, and leaving restores the same original instance.
		site.Marker.SendMessage("OnMouseEnter");
		FrameLoop.RunFrame();
		Assert.NotSame(unlit, site.Model.materials[0]);
		site.Marker.SendMessage("OnMouseExit");
		FrameLoop.RunFrame();
		Assert.Same(unlit, site.Model.materials[0]);

		PressAndRelease(site);
		FrameLoop.RunFrame();
		var menu = site.Menu.GetWidget("InvestigateMenu");
		Assert.True(site.Menu.enabled && menu.Visible);
		// The menu grows to hold its entries, stacked 6 pixels apart.
		Assert.Equal(new Rect(10, 40, 220, 24), site.Menu.GetWidget("IncidentToggle[1]").LocalRect);
		Assert.Equal(112, menu.LocalRect.height);
		// The menu sits over the marker, two units above it.
		var anchor = site.Marker.GetComponent<IncidentMarker>().Camera.WorldToScreenPoint(new Vector3(0, 2, 10));
		Assert.Equal(new Vector2(anchor.x, 768 - anchor.y), new Vector2(menu.ScreenRect.x, menu.ScreenRect.y));

		// Picking an entry closes the menu, spends the first cost (3 → 2) and opens the
		// investigation at level 0, showing the mirror hazard.
		Click(site.Menu.GetWidget("IncidentToggle[0]"));
		Assert.False(site.Menu.enabled);
		Assert.Equal(2, site.Game.Energy);
		Assert.Equal("Crushing", Shown<IncidentInvestigation>("Type"));
		Assert.Equal("Crushing 0", Shown<IncidentInvestigation>("Explanation"));
		Assert.Equal("Forklift_Mirror", Shown<IncidentInvestigation>("Hazards"));
		Assert.Equal("Incident investigation", Shown<IncidentInvestigation>("Heading"));

		var investigation = Object.FindObjectOfType(typeof(IncidentInvestigation)) as IncidentInvestigation;
		Click(investigation.GetComponent<UserInterface>().GetWidget("Close"));
		// Close disables the investigation window, so Shown returns null.
		Assert.Null(Shown<IncidentInvestigation>("Type"));

		// The next level reveals nothing new.
		OpenMenuAndPick(site, 0);
		// The second step still costs 2 (2 → 0), but because it reveals nothing, a popup appears
		// instead of the investigation window.
		Assert.Equal(0, site.Game.Energy);
		Assert.Null(Shown<IncidentInvestigation>("Type"));
		Assert.Equal("No more information", Shown<GenericPopup>("Title"));
		Assert.Equal("The investigation of this incident has revealed all it can.", Shown<GenericPopup>("Text"));
		var popup = Object.FindObjectOfType(typeof(GenericPopup)) as GenericPopup;
		Click(popup.GetComponent<UserInterface>().GetWidget("OK"));
		Assert.Null(Shown<GenericPopup>("Title"));
	}

	[Fact]
	public void MarkerRefusesWithoutEnergyAndIgnoresDragsAndClosesOnBackground()
	{
		var site = BuildSite(0);
		site.Game.StartTurn();
		// With 0 energy and a first cost of 1, picking an entry shows a popup and changes neither
		// the energy nor the entry's text.
		OpenMenuAndPick(site, 0);
		Assert.Equal("Not enough energy", Shown<GenericPopup>("Title"));
		Assert.Null(Shown<IncidentInvestigation>("Type"));
		Assert.Equal(0, site.Game.Energy);
		Assert.Equal("Crushing (1 hour)", site.Menu.GetWidget("IncidentToggle[0]").Text);
		Click(((GenericPopup)Object.FindObjectOfType(typeof(GenericPopup))).GetComponent<UserInterface>().GetWidget("OK"));

		// A click beside the menu closes it.
		PressAndRelease(site);
		Assert.True(site.Menu.enabled);
		// This point is far from the marker's menu.
		Click(1000, 700);
		Assert.False(site.Menu.enabled);

		// A drag that starts and ends on the marker moves the camera and opens nothing.
		PressAndRelease(site, 4);
		Assert.False(site.Menu.enabled);
		// A 4-pixel drag moves the camera 4 units along x, and CameraControl.Active is false again
		// once the button is up.
		Assert.False(CameraControl.Active);
		Assert.Equal(new Vector3(4, 0, 0), ((CameraControl)Object.FindObjectOfType(typeof(CameraControl))).transform.position);
	}
}
