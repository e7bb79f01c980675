/*
 * Checks single widgets through hosted UserInterfaces and simulated input: buttons and hover
 * events, formatted labels with links, the markup Parser, text, slider and grid input, the
 * dropdown list, and toggles. It also covers images, viewports, editor-only fields and the
 * Localizer. Most tests set state, run frames with FrameLoop and then read the events the widget
 * raised into a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Crucible.Localization;
using Crucible.UI;
using Crucible.UI.EML;
using Crucible.UI.Widgets;
using UnityEngine;
using Xunit;

public class WidgetTests : SceneTest
{
	[Fact]
	public void ButtonsRaiseClickedUnlessDisabled()
	{
		var ui = Host("<Widget type='Button' name='B' rect='0 0 100 30'/>" +
			"<Widget type='HoverButton' name='H' rect='0 100 100 30'/>");
		var button = ui.GetWidget<Button>("B");
		var hover = ui.GetWidget<HoverButton>("H");
		var events = new List<string>();
		button.Clicked += () => events.Add("clicked");
		hover.Clicked += () => events.Add("hover clicked");
		hover.MouseEntered += () => events.Add("entered");
		hover.MouseOver += () => events.Add("over");
		hover.MouseExited += () => events.Add("exited");

		Click(button);
		button.Enabled = false;
		Click(button);
		button.Click();
		Assert.Equal(new[] { "clicked", "clicked" }, events);

		events.Clear();
		Click(hover);
		MoveMouse(500, 500);
		FrameLoop.RunFrame();
		FrameLoop.RunFrame();
		// Across the press and release frames over H, entered comes once, over once per frame and
		// clicked after the press; exited follows once the mouse has moved away.
		Assert.Equal(new[] { "entered", "over", "hover clicked", "over", "exited" }, events);
	}

	[Fact]
	public void FormattedLabelWrapsMarkupAndOpensLinks()
	{
		var ui = Host("<Widget type='Label' name='L' rect='0 0 300 100'><Property name='Formatted' value='true'/></Widget>");
		var label = ui.GetWidget<Label>("L");
		label.Text = "Hello <b>bold</b> <font color='ff0000' size='20' style='italic' justification='centered'>big</font><br/><a href=\"http://example.org/it's\">link</a>";
		FrameLoop.RunFrame();
		Assert.Equal(3, label.LineCount);

		// The link is the first word of the second line, below the 20 pixel high "big".
		Click(5, 26);
		// Outside the web player the link opens by URL.
		Assert.Equal(new[] { "http://example.org/it's" }, Application.OpenedURLs);
		Application.isWebPlayer = true;
		Click(5, 26);
		// In the web player the link becomes a window.open script with the apostrophe escaped.
		Assert.Equal("window.open('http://example.org/it\\'s')", Application.EvaluatedScripts.Last());

		label.Text = "aaa bbb ccc";
		Assert.Equal(0, label.ComputeHeight(1000));
		// Three words at width 30 give 24, the same height the Localizer test expects for three
		// translated words; empty text gives 0.
		Assert.Equal(24, label.ComputeHeight(30));
		label.Text = "";
		Assert.Equal(0, label.ComputeHeight(30));
	}

	[Fact]
	public void MarkupParserRules()
	{
		// The space between words makes no node of its own; the self-closing br is one Tag with no
		// attributes, and the closing font tag is a TagCloser carrying the name font.
		var nodes = new Parser("a<br/>b <font color=\"00ff00\" size='3'>c</font>").ToList();
		Assert.Equal(new[] { NodeType.Word, NodeType.Tag, NodeType.Word, NodeType.Tag, NodeType.Word, NodeType.TagCloser }, nodes.Select(n => n.Type));
		Assert.Equal("br", nodes[1].Tag.Name);
		Assert.Empty(nodes[1].Tag.Attributes);
		Assert.Equal("00ff00", nodes[3].Tag.Attributes["color"]);
		Assert.Equal("3", nodes[3].Tag.Attributes["size"]);
		Assert.Equal("font", nodes[5].Tag.Name);

		// Each bad string breaks one rule: an unclosed tag, an empty tag, an unquoted value, an
		// unclosed quote, or a closing tag with an attribute. ToList makes the parse run inside
		// the lambda.
		foreach (var bad in new[] { "<b", "<>", "<font color=red>", "<font color='red>", "</b x='1'>" })
			Assert.Throws<ParseErrorException>(() => new Parser(bad).ToList());
	}

	[Fact]
	public void InputWidgetsTakeTypingDragsAndChoices()
	{
		var ui = Host(
			"<Widget type='TextField' name='Name' rect='0 0 200 20'><Property name='MaxLength' value='5'/></Widget>" +
			"<Widget type='TextArea' name='Notes' rect='0 30 200 60'/>" +
			"<Widget type='HorizontalSlider' name='Volume' rect='0 100 100 20'><Property name='MaxValue' value='10'/></Widget>" +
			"<Widget type='SelectionGrid' name='Size' rect='0 130 200 20'><Property name='ColumnsPerRow' value='2'/></Widget>");
		var field = ui.GetWidget<TextField>("Name");
		var changes = new List<string>();
		field.Changed += t => changes.Add(t);

		// Clicking the field gives it focus, so the next frame's inputString goes into it.
		Click(field);
		Input.inputString = "Ada Lovelace";
		FrameLoop.RunFrame();
		// MaxLength 5 keeps only the first five characters of the typed text.
		Assert.Equal("Ada L", field.Text);
		// A backspace character removes the last character; Changed reports each new text.
		Input.inputString = "\b";
		FrameLoop.RunFrame();
		Assert.Equal(new[] { "Ada L", "Ada " }, changes);

		// Focus moves with the click: the field no longer takes the typing.
		var notes = ui.GetWidget<TextArea>("Notes");
		Click(notes);
		Input.inputString = "one\ntwo";
		FrameLoop.RunFrame();
		Assert.Equal("one\ntwo", notes.Text);
		Assert.Equal("Ada ", field.Text);

		var slider = ui.GetWidget<HorizontalSlider>("Volume");
		// (25,110) is a quarter of the way across the 100-wide slider at y 100..120, so with
		// MaxValue 10 the value becomes 25 / 100 * 10 = 2.5.
		MoveMouse(25, 110);
		Input.SetMouseButton(0, true);
		FrameLoop.RunFrame();
		Input.SetMouseButton(0, false);
		FrameLoop.RunFrame();
		Assert.Equal(2.5f, slider.Value);

		var grid = ui.GetWidget<SelectionGrid>("Size");
		grid.Options = new Dictionary<string, string> { { "s", "Small" }, { "l", "Large" } };
		// Two columns split the 200-wide grid into 100-wide cells, so x = 150 lands on the second
		// option, key l.
		Click(150, 140);
		Assert.Equal("l", grid.Value);
	}

	[Fact]
	public void DropdownPicksFromItsList()
	{
		var ui = Host("<Widget type='Dropdown' name='Fruit' rect='100 100 200 24'/>");
		var dropdown = ui.GetWidget<Dropdown>("Fruit");
		dropdown.Options = "abcdefghijkl".ToDictionary(c => c.ToString(), c => "Option " + c);
		string picked = null;
		dropdown.Changed += v => picked = v;

		// The click opens a ScrollView child with one entry per option, twelve here.
		Click(150, 112);
		var list = dropdown.Children.OfType<ScrollView>().Single();
		Assert.Equal(12, list.Children.Count());

		// The list shows 200 of its 288 pixels; the wheel scrolls it at most to its end, bringing
		// the last option under the mouse.
		MoveMouse(150, 288);
		Input.mouseScrollDelta = new Vector2(0, -10);
		FrameLoop.RunFrame();
		Click(150, 288);
		Assert.Equal("l", picked);
		Assert.Equal("l", dropdown.Value);
		// Picking closes the list, which leaves the dropdown with no children.
		Assert.Empty(dropdown.Children);

		// A list that drops up ends where it starts from, though its height is capped.
		dropdown.DropUp = true;
		Click(150, 112);
		FrameLoop.RunFrame();
		list = dropdown.Children.OfType<ScrollView>().Single();
		// The list, capped at 200, ends at the dropdown's bottom edge 124, so it starts at 124 -
		// 200 = -76.
		Assert.Equal(new Rect(100, -76, 200, 200), list.ScreenRect);
	}

	[Fact]
	public void ToggleRaisesChangedOnClickAndCode()
	{
		var ui = Host("<Widget type='Toggle' name='T' rect='0 0 100 20'/>");
		var toggle = ui.GetWidget<Toggle>("T");
		var states = new List<bool>();
		toggle.Changed += s => states.Add(s);
		Click(toggle);
		toggle.State = true;
		toggle.State = false;
		// The final false can only come from the State = false assignment, so assigning State in
		// code raises Changed.
		Assert.Equal(new[] { true, false }, states);
	}

	[Fact]
	public void PicturesKeepTheirAspectAndViewportsRender()
	{
		var image = ScriptableObject.CreateInstance<Image>();
		image.Texture = new Texture2D(300, 150);
		// Preferred height keeps the 300x150 aspect: 240 * 150 / 300 = 120.
		Assert.Equal(120, image.GetPreferredHeight(240));
		// The right half is 150x150; the top half at 240 wide is 60 high.
		image.TextureCoords = new Rect(0.5f, 0, 0.5f, 1);
		Assert.Equal(new Vector2(150, 150), image.TextureSize);
		image.TextureCoords = new Rect(0, 0, 1, 0.5f);
		Assert.Equal(60, image.GetPreferredHeight(240));

		var ui = Host("<Widget type='Window' name='W' rect='0 0 400 300'>" +
			"<Widget type='Viewport' name='V' rect='10 10 200 100'/>" +
			"<Widget type='BorderBox' name='Frame' rect='0 0 400 300'/>" +
			"<Widget type='Image' name='Photo' rect='0 200 100 50'/></Widget>");
		ui.GetWidget<BorderBox>("Frame").Borders = new RectOffset(4, 4, 4, 4);
		ui.GetWidget<BorderBox>("Frame").Texture = new Texture2D(16, 16);
		ui.GetWidget<Image>("Photo").Texture = new Texture2D(8, 8);
		var viewport = ui.GetWidget<Viewport>("V");
		var sizes = new List<Vector2>();
		viewport.Render += s => sizes.Add(s);
		// The viewport's own camera renders into its texture, which takes the 200x100 rect's
		// width.
		viewport.UseOwnCamera();
		FrameLoop.RunFrames(2);
		// Two frames bring a single Render, carrying the viewport's size.
		Assert.Equal(new[] { new Vector2(200, 100) }, sizes);
		Assert.Equal(200, viewport.Texture.width);
		Assert.Same(viewport.Texture, viewport.Camera.targetTexture);

		// Repaint asks for one more render, which is raised on the next frame.
		viewport.Repaint();
		FrameLoop.RunFrame();
		Assert.Equal(2, sizes.Count);

		// A viewport with no area keeps the one texture it made.
		viewport.LocalRect = new Rect(10, 10, 0, 0);
		FrameLoop.RunFrame();
		var texture = viewport.Texture;
		FrameLoop.RunFrame();
		Assert.Same(texture, viewport.Texture);
	}

	[Fact]
	public void EditorFieldsPickInTheEditorOnly()
	{
		Application.isEditor = true;
		var ui = Host("<Widget type='ColorField' name='C' rect='0 0 100 20'/><Widget type='ObjectField' name='O' rect='0 30 100 20'/>");
		var colors = new List<Color>();
		var objects = new List<UnityEngine.Object>();
		ui.GetWidget<ColorField>("C").Changed += c => colors.Add(c);
		ui.GetWidget<ObjectField>("O").Changed += o => objects.Add(o);
		var texture = new Texture2D(1, 1);
		// The picker values are set before the frames run; two frames pass each value to its
		// field's Changed exactly once.
		UnityEditor.EditorGUI.PickedColor = Color.red;
		UnityEditor.EditorGUI.PickedObject = texture;
		UnityEditor.EditorGUI.ObjectPicked = true;
		FrameLoop.RunFrames(2);
		Assert.Equal(new[] { Color.red }, colors);
		Assert.Equal(new UnityEngine.Object[] { texture }, objects);

		Application.isEditor = false;
		// Outside the editor, drawing either field throws.
		Assert.Throws<Exception>(() => ui.GetWidget("C").DrawGUI());
		Assert.Throws<Exception>(() => ui.GetWidget("O").DrawGUI());
	}

	[Fact]
	public void LocalizerReplacesKeysFromTheStringTable()
	{
		// A ${...} key is replaced by its string table text and the text around it is kept; an
		// unknown key stays as written.
		Assert.Equal("Not enough energy!", Localizer.Translate("${Not_Enough_Energy/Popup_Title}!"));
		Assert.Equal("${No/Such_Key} stays", Localizer.Translate("${No/Such_Key} stays"));
		Assert.Equal("plain", Localizer.Translate("plain"));

		// A label lays out the translated words: three of them wrap onto three lines.
		var label = ScriptableObject.CreateInstance<Label>();
		label.Text = "${Not_Enough_Energy/Popup_Title}";
		Assert.Equal(24, label.ComputeHeight(30));
	}
}
