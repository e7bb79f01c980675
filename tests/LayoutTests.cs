/*
 * Checks the layout side of the UI library from widget markup: the base class's LoadLayout builds
 * a Layout, Update positions it, and the test then queries it by name, wildcard, point or rect.
 * SceneTest resets the scene for each test, so the screen is 1024x768 and the mouse is released.
 * Each layout test calls Update before reading a ScreenRect. The last test hosts layouts in
 * UserInterface objects and drives them with simulated clicks across frames. It then checks which
 * script receives each widget's message.
 */
using System;
using System.Linq;
using Crucible.UI;
using Crucible.UI.Widgets;
using UnityEngine;
using Xunit;

public class LayoutTests : SceneTest
{
	/// <summary>
	/// Shared tree: a 200x100 window at (10,20) with four children, each getting its rect a
	/// different way: a relative rect, fill alignment, a plain offset rect, and a negative rect
	/// aligned to the right and bottom edges.
	/// </summary>
	const string Panel =
		"<Widget type='Window' name='Panel' rect='10 20 200 100'>" +
		"  <Widget type='Label' name='Title' relRect='0.25 0 0.5 0.2'><Property name='Text' value='Hello'/></Widget>" +
		"  <Widget type='Window' name='Fill' hAlign='fill' vAlign='fill' clickThrough='true'/>" +
		"  <Widget type='Window' name='Row' rect='0 40 20 10' visible='true'/>" +
		"  <Widget type='Button' name='Ok' rect='-60 -30 50 20' hAlign='right' vAlign='bottom' style='box'/>" +
		"</Widget>";

	[Fact]
	public void LoadsWidgetTreeAndLaysItOut()
	{
		var layout = LoadLayout(Panel);
		layout.Update();

		var panel = layout.GetWidget("Panel");
		Assert.Equal(4, panel.Children.Count());
		Assert.Equal("Hello", layout.GetWidget<Label>("Title").Text);
		Assert.Equal("box", layout.GetWidget("Ok").Style);
		Assert.True(layout.GetWidget("Fill").ClickThrough);
		Assert.Equal(new Rect(10, 20, 200, 100), panel.ScreenRect);
		// Title's relRect scales the parent: x = 10 + 0.25 * 200 = 60, y = 20, width 0.5 * 200 =
		// 100, height 0.2 * 100 = 20.
		Assert.Equal(new Rect(60, 20, 100, 20), layout.GetWidget("Title").ScreenRect);
		Assert.Equal(new Rect(10, 20, 200, 100), layout.GetWidget("Fill").ScreenRect);
		// Ok counts back from the panel's right edge 210 and bottom edge 120: 210 - 60 = 150 and
		// 120 - 30 = 90.
		Assert.Equal(new Rect(150, 90, 50, 20), layout.GetWidget("Ok").ScreenRect);

		// Start reaches every depth: it restores a lost parent link three levels down.
		var inner = Widget.Instantiate("Window");
		var innermost = Widget.Instantiate("Window");
		layout.GetWidget("Title").AddChild(inner);
		inner.AddChild(innermost);
		innermost.PseudoParent(null);
		layout.Start();
		Assert.Same(inner, innermost.Parent);
	}

	[Fact]
	public void NamedLookupRulesAndErrors()
	{
		var layout = LoadLayout(Panel);
		// The trailing * matches any ending, so Ro* picks Row and no other name in the tree.
		Assert.Equal(new[] { "Row" }, layout.GetWidgets("Ro*").Select(w => w.Name));
		Assert.Null(layout.GetWidget("Missing", false));
		// Without the false argument a missing name throws; Assert.Throws requires exactly
		// Exception, not a subclass.
		Assert.Throws<Exception>(() => layout.GetWidget("Missing"));
		// ToList enumerates inside the lambda, so a throw raised while enumerating still reaches
		// Assert.Throws.
		Assert.Throws<Exception>(() => layout.GetWidgets("Missing").ToList());
		// The false argument covers only a missing name: finding Title, a Label, when a Button is
		// asked for still throws.
		Assert.Throws<Exception>(() => layout.GetWidget<Button>("Title", false));

		// Name lookup follows a rename: the old name finds nothing and the new one finds the
		// widget.
		layout.GetWidget("Row").Name = "Line";
		Assert.Null(layout.GetWidget("Row", false));
		Assert.NotNull(layout.GetWidget("Line"));
		Assert.Throws<Exception>(() => Widget.Instantiate("NoSuchWidget"));

		// Start does not register the loaded widgets again: a detached widget leaves the layout.
		var added = 0;
		layout.NamedWidgetAdded += w => added++;
		layout.Start();
		Assert.Equal(0, added);
		var panel = layout.DetachRootWidget(layout.GetWidget("Panel"));
		panel.Name = "Gone";
		Assert.Null(layout.GetWidget("Gone", false));
	}

	[Fact]
	public void ExpandsTemplates()
	{
		var layout = LoadLayout(Panel);
		// Three copies plus the template make four Row* matches; the template itself is hidden and
		// a copy such as Row[2] is shown.
		layout.ExpandWidgetTemplate("Row", 3);
		Assert.Equal(4, layout.GetWidgets("Row*").Count());
		Assert.False(layout.GetWidget("Row").Visible);
		Assert.True(layout.GetWidget("Row[2]").Visible);

		// Expanding again replaces the earlier copies.
		layout.GetWidget("Row").ExpandDown(new[] { "a", "b" }, 5, (w, s) => w.Text = s);
		Assert.Null(layout.GetWidget("Row[2]", false));
		// Copies are placed down from the template by its height plus the spacing: Row[1] sits at
		// 40 + 1 * (10 + 5) = 55 and takes the second item, b.
		Assert.Equal("b", layout.GetWidget("Row[1]").Text);
		Assert.Equal(new Rect(0, 55, 20, 10), layout.GetWidget("Row[1]").LocalRect);
	}

	[Fact]
	public void StretchFollowsTheScreenAndDpiScales()
	{
		// Bar is loaded at width 800, which leaves 10 pixels on each side; at 1000 wide, Update
		// keeps both gaps, so the width becomes 1000 - 20 = 980.
		Screen.width = 800;
		var layout = LoadLayout(
			"<Widget type='Window' name='Bar' rect='10 0 780 40' hAlign='stretch'/>" +
			"<Widget type='Window' name='Icon' rect='10 10 50 20'><Property name='ScaleToDPI' value='true'/></Widget>" +
			"<Widget type='Window' name='Box' rect='0 0 100 100'><Property name='Margins' value='5 5 10 10'/></Widget>");
		Screen.width = 1000;
		layout.Update();
		Assert.Equal(new Rect(10, 0, 980, 40), layout.GetWidget("Bar").ScreenRect);
		// At this screen size the DPI-scaled icon keeps its rect unchanged.
		Assert.Equal(new Rect(10, 10, 50, 20), layout.GetWidget("Icon").ScreenRect);
		// The margins shift Box to (5,5) and take 5 + 10 = 15 from each size, so 100 becomes 85.
		Assert.Equal(new Rect(5, 5, 85, 85), layout.GetWidget("Box").ScreenRect);

		Screen.width = 2048;
		Screen.height = 1536;
		// At 2048x1536 the scale is 2, so on the next Update Icon's (10,10,50,20) doubles to
		// (20,20,100,40).
		Assert.Equal(2, UserInterface.GetUIScale());
		layout.Update();
		Assert.Equal(new Rect(20, 20, 100, 40), layout.GetWidget("Icon").ScreenRect);
	}

	[Fact]
	public void HitTests()
	{
		var layout = LoadLayout(Panel);
		layout.Update();
		// The point (160,95) lies in Panel and Fill, which share the panel's rect, and in Ok at
		// 150..200 by 90..110, but not in Title, which ends at y = 40; the single lookup returns
		// Ok.
		Assert.Equal("Ok", layout.GetWidgetUnderPoint(new Vector2(160, 95)).Name);
		// The full list runs from the outer widget to the inner ones.
		Assert.Equal(new[] { "Panel", "Fill", "Ok" }, layout.GetWidgetsUnderPoint(new Vector2(160, 95)).Select(w => w.Name));
		// Only widgets wholly inside the rect count: Title (60..160, 20..40) and Row at screen
		// (10,60,20,10) fit within 165x75, while Panel, Fill and Ok reach past it.
		Assert.Equal(new[] { "Title", "Row" }, layout.GetWidgetsInRect(new Rect(0, 0, 165, 75)).Select(w => w.Name));
		Assert.Null(layout.GetWidgetUnderPoint(new Vector2(500, 500)));
		// BlocksPoint takes a point from the bottom left, as the mouse gives it.
		Assert.True(layout.BlocksPoint(new Vector2(160, 768 - 95)));
		Assert.False(layout.BlocksPoint(new Vector2(160, 95)));
	}

	[Fact]
	public void LoadsFromResourcesAndEmbeddedResources()
	{
		// A Layout can also load by resource name, here one holding a Toggle named IncidentToggle.
		var menu = ScriptableObject.CreateInstance<Layout>();
		menu.LoadLayout("IncidentMarker");
		Assert.NotNull(menu.GetWidget<Toggle>("IncidentToggle"));

		var embedded = Layout.CreateFromEmbeddedResource(typeof(LayoutTests).Assembly, "Tests.Dialog.xml");
		Assert.Equal("Yes", embedded.GetWidget<Button>("Yes").Text);
		// A missing embedded resource name surfaces as ArgumentNullException rather than as an
		// empty layout.
		Assert.Throws<ArgumentNullException>(() => Layout.CreateFromEmbeddedResource(typeof(LayoutTests).Assembly, "Missing.xml"));
	}

	[Fact]
	public void UserInterfaceForwardsWidgetEventsToScripts()
	{
		// The Recorder on the same object receives a message named after the widget and its event,
		// with the toggle's new state as the argument.
		var ui = Host("<Widget type='Button' name='Start' rect='10 10 100 30'/>" +
			"<Widget type='Toggle' name='Sound' rect='10 50 100 30'/>", typeof(Recorder));
		var recorder = ui.GetComponent<Recorder>();

		MoveMouse(50, 25);
		Assert.True(UserInterface.ContainsMouse());
		// GetMousePosition gives back the top-left GUI coordinates MoveMouse was given.
		Assert.Equal(new Vector2(50, 25), UserInterface.GetMousePosition());
		Click(50, 25);
		// (50,60) lies in Sound's rect, 10..110 by 50..80, so the toggle turns on.
		Click(50, 60);
		Assert.Equal(new[] { "Start_Clicked", "Sound_Changed True" }, recorder.Messages);
		Assert.Same(ui.GetWidget("Start"), ui.GetWidget<Button>("Start"));
		Assert.Equal(2, ui.GetWidgets("S*").Count());

		MoveMouse(500, 500);
		Assert.False(UserInterface.ContainsMouse());
		// A disabled interface ignores the mouse: ContainsPoint is false even over Start, and the
		// click adds no message.
		ui.enabled = false;
		Assert.False(UserInterface.ContainsPoint(new Vector2(50, 768 - 25)));
		Click(50, 25);
		Assert.Equal(2, recorder.Messages.Count);

		// Where two interfaces overlap, the higher layer takes the click, though made later.
		ui.enabled = true;
		var top = Host("<Widget type='Button' name='Start' rect='50 20 100 30'/>", typeof(Recorder));
		// One frame runs after the layer change, before the click at (60,25), where both Start
		// buttons overlap.
		top.Layer = 5;
		FrameLoop.RunFrame();
		Click(60, 25);
		Assert.Equal(2, recorder.Messages.Count);
		Assert.Equal(new[] { "Start_Clicked" }, top.GetComponent<Recorder>().Messages);

		// A layout loaded later is wired, and the one it replaces no longer is.
		var old = ui.GetWidget<Button>("Start");
		// LoadLayout on the UserInterface swaps in a new tree; clicking the old Start in code now
		// reaches no script, while the new one at 300..400 by 300..330 does.
		ui.LoadLayout(LoadLayout("<Widget type='Button' name='Start' rect='300 300 100 30'/>"));
		old.Click();
		Assert.Equal(2, recorder.Messages.Count);
		Click(350, 315);
		Assert.Equal("Start_Clicked", recorder.Messages.Last());
		Assert.Equal(3, recorder.Messages.Count);
	}
}
