/*
 * Checks the helper code beneath the game: text conversion of layout values in both converters,
 * including under a culture that writes decimal commas; GUISkin style management and scaling;
 * collection, rect, colour and type extensions; unit conversions; working-directory-relative
 * paths; and the Snapshot component that saves and restores transform poses. Most checks write a
 * value and read it back, so they pin the text format each writer and reader share.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Crucible;
using Crucible.Collections;
using Crucible.Extensions;
using Crucible.Math;
using Crucible.UI;
using UnityEngine;
using Xunit;

public class HelperTests : SceneTest
{
	[Fact]
	public void ValuesRoundTripThroughLayoutText()
	{
		var rect = new Rect(1, 2, 3, 4);
		// Rect, Vector2, RectOffset and Color each survive being written to text and parsed back.
		Assert.Equal(rect, ValueConverter.ToRect(ValueConverter.ToString(rect)));
		Assert.Equal(new Vector2(5, 6), ValueConverter.FromString(ValueConverter.ToString(new Vector2(5, 6)), typeof(Vector2)));
		// A RectOffset is read as four space-separated numbers and written back in the same order.
		var offset = (RectOffset)ValueConverter.FromString("1 2 3 4", typeof(RectOffset));
		Assert.Equal("1 2 3 4", ValueConverter.ToString(offset));
		Assert.Equal(new Color(1, 0, 0, 1), ValueConverter.ToColor(ValueConverter.ToString(Color.red)));
		// Colours parse from a name or from numbers with an optional alpha; an unknown name gives
		// black rather than an error.
		Assert.Equal(Color.cyan, ValueConverter.ToColor("cyan"));
		Assert.Equal(new Color(0, 1, 0, 0.5f), ValueConverter.ToColor("0 1 0 0.5"));
		Assert.Equal(Color.black, ValueConverter.ToColor("nosuchcolour"));
		Assert.Equal(true, ValueConverter.FromString("true", typeof(bool)));
		Assert.Equal(7, ValueConverter.FromString("7", typeof(int)));
		// A non-numeric int gives 0, enum names match regardless of case ("STRETCH"), and an
		// unknown vertical alignment falls back to Top.
		Assert.Equal(0, ValueConverter.ToInt("seven"));
		Assert.Equal(HorizontalAlignment.Stretch, ValueConverter.FromString("STRETCH", typeof(HorizontalAlignment)));
		Assert.Equal(VerticalAlignment.Top, ValueConverter.ToVerticalAlignment("sideways"));
		Assert.Equal(FontStyle.BoldAndItalic, ValueConverter.FromString("BoldAndItalic", typeof(FontStyle)));
		Assert.Equal(TextAnchor.LowerCenter, ValueConverter.FromString("LowerCenter", typeof(TextAnchor)));
		Assert.Equal(ImagePosition.ImageOnly, ValueConverter.FromString("ImageOnly", typeof(ImagePosition)));
		Assert.Equal(TextClipping.Clip, ValueConverter.FromString("Clip", typeof(TextClipping)));
		Assert.Equal(typeof(string), ValueConverter.FromString("System.String", typeof(Type)));
		// A target type the converter does not handle returns null.
		Assert.Null(ValueConverter.FromString("x", typeof(DateTime)));

		Assert.Equal(rect, ValueParser.FromString(ValueParser.ToString(rect), typeof(Rect)));

		// Layout text keeps its decimal point on a device whose culture writes a decimal comma.
		var comma = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.InvariantCulture.Clone();
		comma.NumberFormat.NumberDecimalSeparator = ",";
		comma.NumberFormat.NumberGroupSeparator = ".";
		var culture = System.Globalization.CultureInfo.CurrentCulture;
		// The culture is changed only inside the try and restored in finally, so later tests keep
		// the original culture even if a check fails.
		System.Globalization.CultureInfo.CurrentCulture = comma;
		try
		{
			var fine = new Rect(1.5f, 2, 3, 4.25f);
			Assert.Equal(fine, ValueConverter.ToRect("1.5 2 3 4.25"));
			Assert.Equal(fine, ValueParser.ToRect("1.5 2 3 4.25"));
			Assert.Equal(fine, ValueConverter.ToRect(ValueConverter.ToString(fine)));
			Assert.Equal(new Vector2(0.5f, 2), ValueParser.FromString(ValueParser.ToString(new Vector2(0.5f, 2)), typeof(Vector2)));
		}
		finally
		{
			System.Globalization.CultureInfo.CurrentCulture = culture;
		}
		// A hex colour "#0000ff" parses to opaque blue.
		Assert.Equal(new Color(0, 0, 1, 1), ValueParser.ToColor("#0000ff"));
		Assert.Equal(TextAnchor.MiddleRight, ValueParser.ToTextAnchor("MiddleRight"));
	}

	[Fact]
	public void SkinsListAddCloneSetRemoveAndScaleStyles()
	{
		var skin = ScriptableObject.CreateInstance<GUISkin>();
		// A fresh skin reports 20 styles before any custom ones are added.
		Assert.Equal(20, skin.GetStyles().Count());

		var title = skin.CreateStyle("title");
		Assert.Same(title, skin.FindStyle("title"));
		// CloneStyle copies the style, so changing the clone's font size leaves the button at 0; a
		// missing source name throws.
		var big = skin.CloneStyle("button", "bigButton");
		big.fontSize = 30;
		Assert.Equal(0, skin.button.fontSize);
		Assert.Throws<Exception>(() => skin.CloneStyle("missing", "x"));

		var replacement = new GUIStyle();
		// SetStyle replaces a built-in style by name, replaces an existing custom style in place,
		// and appends a style under a name not yet in the skin.
		skin.SetStyle("button", replacement);
		Assert.Same(replacement, skin.button);
		var newTitle = new GUIStyle();
		skin.SetStyle("title", newTitle);
		Assert.Same(newTitle, skin.customStyles[0]);
		skin.SetStyle("caption", new GUIStyle());
		Assert.Equal("caption", skin.customStyles.Last().name);

		skin.RemoveStyle("bigButton");
		Assert.Null(skin.FindStyle("bigButton"));

		// Clone shares the style instances rather than copying them.
		var clone = skin.Clone();
		Assert.Same(skin.label, clone.label);
		Assert.Same(skin.customStyles.Last(), clone.FindStyle("caption"));
		// Scaling by 2 takes Arial24 from Resources/Fonts for Arial12; with no Arial26, Arial13 stays.
		skin.label.font = new Font { name = "Arial12" };
		skin.box.font = new Font { name = "Arial13" };
		// Scale returns a new skin and leaves the source fonts unchanged; a style whose scaled
		// font is not found stays the same instance.
		var scaled = skin.Scale(2);
		Assert.Equal("Arial24", scaled.label.font.name);
		Assert.Equal("Arial12", skin.label.font.name);
		Assert.Same(skin.box, scaled.box);
	}

	[Fact]
	public void CollectionAndValueHelpers()
	{
		// Zip stops at the shorter input, so three numbers and two letters give two pairs.
		var pairs = IEnumerableExtensions.Zip(new[] { 1, 2, 3 }, new[] { "a", "b" }).ToList();
		Assert.Equal(2, pairs.Count);
		Assert.Equal(2, pairs[1].First);
		Assert.Equal("b", pairs[1].Second);
		var same = new Pair<int>(4, 5);
		Assert.Equal(9, same.First + same.Second);

		// System.Linq has methods of the same names on this framework, so these are called by class.
		Assert.Equal(new[] { "x" }, IEnumerableExtensions.AsEnumerable("x"));
		Assert.Equal(new[] { 1, 2, 3 }, IEnumerableExtensions.Flatten(new[] { new[] { 1 }, new int[0], new[] { 2, 3 } }));
		var items = Enumerable.Range(0, 20).ToList();
		// Shuffle keeps exactly the same elements; only their order may change.
		Assert.Equal(items, IEnumerableExtensions.Shuffle(items).OrderBy(x => x));
		// Either order of two elements comes back.
		var orders = Enumerable.Range(0, 64).Select(_ => string.Concat(IEnumerableExtensions.Shuffle(new[] { 1, 2 }))).Distinct();
		Assert.Equal(new[] { "12", "21" }, orders.OrderBy(o => o));
		Assert.Contains(IEnumerableExtensions.Random(items), items);
		var seen = new List<int>();
		items.Take(3).Each(seen.Add);
		Assert.Equal(new[] { 0, 1, 2 }, seen);
		// DistinctBy keeps the first element for each key, so "avocado" is dropped as the second
		// word starting with 'a'.
		Assert.Equal(new[] { "apple", "banana" }, IEnumerableExtensions.DistinctBy(new[] { "apple", "avocado", "banana" }, s => s[0]));

		var r = new Rect(10, 10, 20, 20);
		// WithOffset(5, -5) moves x by +5 and y by −5 and keeps the size; Scale(2) doubles all
		// four fields, turning (10, 10, 20, 20) into (20, 20, 40, 40).
		Assert.Equal(new Rect(15, 5, 20, 20), r.WithOffset(5, -5));
		Assert.Equal(new Rect(10, 0, 20, 20), r.WithTop(0));
		Assert.Equal(new Rect(10, 10, 20, 50), r.WithHeight(50));
		Assert.Equal(new Rect(20, 20, 40, 40), r.Scale(2));
		Assert.Equal(new Vector2(20, 20), r.GetSize());
		Assert.Equal(new Color(1, 1, 1, 0.5f), Color.white.WithA(0.5f));
		Assert.Equal(new Color(0, 0.5f, 0, 1), Color.black.WithG(0.5f));
		Assert.True(typeof(Crucible.UI.Widgets.Label).IsOrIsSubclassOf(typeof(Widget)));
		// A type counts as itself, but a base type does not count as its subclass.
		Assert.True(typeof(Widget).IsOrIsSubclassOf(typeof(Widget)));
		Assert.False(typeof(Widget).IsOrIsSubclassOf(typeof(Crucible.UI.Widgets.Label)));

		// FindObjectOfType gives null when no such object exists yet.
		Assert.Null(GameObjectExtensions.FindObjectOfType<Camera>());
		var camera = new GameObject("Camera").AddComponent<Camera>();
		Assert.Same(camera, GameObjectExtensions.FindObjectOfType<Camera>());
	}

	[Fact]
	public void UnitsConvert()
	{
		Assert.Equal(0.3048f, Units.Ft(1).M, 3);
		// FtIn gives metres directly: 5.5 ft × 0.3048 = 1.6764.
		Assert.Equal(1.676f, Units.FtIn(5, 6), 3);
		Assert.Equal(150f, Units.M(1.5f).Cm, 3);
		Assert.Equal(2f, Units.Km(2).Km, 3);
		// Multiplying two lengths gives a plain float, 2 × 3 = 6.
		Assert.Equal(6f, Units.M(2) * Units.M(3), 3);
		float ft, ins;
		// 1 m is 39.37 in, which splits into 3 ft and 3.37 in.
		Units.M(1).ToFtIn(out ft, out ins);
		Assert.Equal(3f, ft);
		Assert.Equal(3.37f, ins, 2);
		// Lbs(10) gives kilograms, 4.536, while Kg(10).Lbs goes the other way, giving 22.046.
		Assert.Equal(4.536f, Units.Lbs(10), 3);
		Assert.Equal(22.046f, Units.Kg(10).Lbs, 3);
		// Subtracting masses keeps units: 1 − 0.5 kg = 500 g.
		Assert.Equal(500f, (Units.Kg(1) - Units.Kg(0.5f)).G, 3);
	}

	[Fact]
	public void PathsBecomeRelativeToTheWorkingDirectory()
	{
		var cwd = Directory.GetCurrentDirectory();
		// The result uses forward slashes whatever the platform separator.
		Assert.Equal("a/b.txt", PathHelper.AbsoluteToRelative(Path.Combine(cwd, "a", "b.txt")));
		// A relative input throws, and so does a path above the working directory.
		Assert.Throws<ArgumentException>(() => PathHelper.AbsoluteToRelative("a/b.txt"));
		Assert.Throws<ArgumentException>(() => PathHelper.AbsoluteToRelative(Path.GetDirectoryName(cwd)));
	}

	[Fact]
	public void SnapshotsSaveAndRestorePoses()
	{
		var parent = new GameObject("Parent").transform;
		parent.position = new Vector3(10, 0, 0);
		// The parent is turned 90° about y, so the child's local (0, 0, 1) lands at world (11, 0,
		// 0).
		parent.rotation = Quaternion.Euler(0, 90, 0);
		var child = new GameObject("Child").transform;
		child.parent = parent;
		child.localPosition = new Vector3(0, 0, 1);
		child.localRotation = Quaternion.identity;
		child.localScale = new Vector3(2, 2, 2);
		var snapshot = child.gameObject.AddComponent<Snapshot>();

		// Save records the local pose, and Apply restores both local position and scale.
		snapshot.Save();
		child.localPosition = Vector3.zero;
		child.localScale = Vector3.one;
		snapshot.Apply();
		Assert.Equal(new Vector3(0, 0, 1), child.localPosition);
		Assert.Equal(new Vector3(2, 2, 2), child.localScale);
		Assert.Equal(new Vector3(11, 0, 0), child.position);

		// SaveGlobal stores the world pose in the same LocalPosition and LocalRotation fields.
		snapshot.SaveGlobal();
		Assert.Equal(new Vector3(11, 0, 0), snapshot.LocalPosition);
		Assert.True(Quaternion.Euler(0, 90, 0) == snapshot.LocalRotation);

		// Other is at (12, 0, 0) turned 180 degrees, one unit ahead of the child in its frame.
		var other = new GameObject("Other").transform;
		other.parent = parent;
		other.localPosition = new Vector3(0, 0, 2);
		other.localRotation = Quaternion.Euler(0, 90, 0);
		// SaveRelativeFrom stores the child's pose in other's frame, and ApplyTo writes that saved
		// position into other's local position.
		snapshot.SaveRelativeFrom(other);
		Assert.Equal(new Vector3(0, 0, 1), snapshot.LocalPosition);
		Assert.True(Quaternion.Euler(0, 90, 0) == snapshot.LocalRotation);
		snapshot.ApplyTo(other);
		Assert.Equal(new Vector3(0, 0, 1), other.localPosition);
	}
}
