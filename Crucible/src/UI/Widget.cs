/*
 * Defines a UI node, a Unity ScriptableObject, that sits in a parent/child tree, lays itself out
 * and draws through Unity's immediate-mode GUI. A root receives the screen size through
 * RootUpdate. That call walks the tree and recomputes a widget's ScreenRect only while its dirty
 * flag is set, then calls the Update hook. Parents are visited before children, so each child is
 * laid out against its parent's fresh DrawRect. OnGUI then draws backgrounds, contents and
 * children in tree order, filtered by layer name. Widgets can also be built from XML by type name,
 * cloned by copying public writable properties, and replicated by Expand into numbered siblings of
 * a hidden template.
 */
using Crucible.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using UnityEngine;

namespace Crucible.UI {
	public class Widget : ScriptableObject {
		public delegate void NameChangeEventHandler(Widget sender, string oldName);
		/// <summary>
		/// HierarchyChanged is raised on the parent's handlers with the child as sender: present is
		/// true when the child is added and false when it is removed.
		/// </summary>
		public delegate void HierarchyChangeEventHandler(Widget sender, bool present);

		public event NameChangeEventHandler NameChanged;
		public event HierarchyChangeEventHandler HierarchyChanged;
		/// <summary>
		/// Actions queued by OnNextDraw; the next visible OnGUI call runs them instead of its
		/// normal drawing and clears the queue.
		/// </summary>
		private event Action nextDraw;

		public string Name {
			get { return name; }
			// The event fires on every assignment, even with an unchanged value, after the new
			// name is stored, and receives the previous name.
			set { string oldName = name; name = value; if (NameChanged != null) NameChanged(this, oldName); }
		}
		public string Style {
			get { return style; }
			set { style = value; }
		}
		public string Layer {
			get { return layer; }
			set { layer = value; }
		}

		public IEnumerable<Widget> Children { get { return children; } }
		public IEnumerable<Widget> Descendents {
			get {
				// Gives all direct children first, then each child's own Descendents in child
				// order, re-evaluated on each enumeration.
				return Children.Concat(Children.Select(w => w.Descendents).Flatten());
			}
		}
		public IEnumerable<Widget> Ancestors {
			get {
				Widget w = Parent;
				while(w != null) {
					yield return w;
					w = w.Parent;
				}
			}
		}
		public IEnumerable<Widget> Hierarchy { get { return this.AsEnumerable().Concat(Descendents); } }

		public IEnumerable<PropertyInfo> Properties {
			get {
				// Keeps only properties with a public setter whose declaring type is Widget or one
				// of its subclasses, so inherited ScriptableObject properties are excluded.
				return from x in GetType().GetProperties()
					   where x.CanWrite && x.GetSetMethod(false) != null && x.DeclaringType.IsOrIsSubclassOf(typeof (Widget))
					   select x;
			}
		}

		public Widget Parent {
			get { return parent; }
			// Reparenting marks the layout dirty, so the next update recomputes this widget
			// against the new parent's rect.
			private set { parent = value; isScreenRectDirty = true; }
		}
		public Rect LocalRect {
			get { return localRect; }
			// Setting LocalRect raises both flags; isLocalRectDirty makes ComputeScreenRect
			// recapture the stretch margins from the new rect.
			set { localRect = value; isScreenRectDirty = true; isLocalRectDirty = true; }
		}
		public bool IsRelative {
			get { return isRelative; }
			set {
				// Conversion to relative divides by the parent's current DrawRect size. A zero
				// dimension gives a factor of 0 instead of infinity. Example: an 800-wide parent
				// gives a width factor of 0.00125. The width factor goes in the first and third
				// Scale arguments and the height factor in the second and fourth.
				if(!isRelative && value == true) {
					Rect parentRect = ParentRect;
					Func<float, float> zeroSafeInverse = x => (x == 0) ? 0 : 1 / x;
					LocalRect = LocalRect.Scale(
						zeroSafeInverse(parentRect.width), zeroSafeInverse(parentRect.height),
						zeroSafeInverse(parentRect.width), zeroSafeInverse(parentRect.height)
					);
				} else if(isRelative && !value) {
					Rect parentRect = ParentRect;
					LocalRect = LocalRect.Scale(parentRect.width, parentRect.height, parentRect.width, parentRect.height);
				}
				// The flag is stored only after LocalRect has been converted; assigning the
				// current value converts nothing but still dirties the layout.
				isRelative = value;
				isScreenRectDirty = true;
			}
		}
		public Rect ParentRect {
			get {
				if(Parent != null) {
					return Parent.DrawRect;
				} else {
					// For a root this is the last size given by RootUpdate or
					// ForceRecursiveUpdate, and (0,0,0,0) before either has run.
					return new Rect(0, 0, lastKnownScreenSize.x, lastKnownScreenSize.y);
				}
			}
		}
		public HorizontalAlignment HAlign {
			get { return hAlign; }
			set { hAlign = value; isScreenRectDirty = true; }
		}
		public VerticalAlignment VAlign {
			get { return vAlign; }
			set { vAlign = value; isScreenRectDirty = true; }
		}
		public Rect ScreenRect { get; private set; }
		public Vector2 ChildOffset {
			get { return childOffset; }
			set { childOffset = value; }
		}
		/// <summary>
		/// Shifts the laid-out rect by the parent's ChildOffset. Example: ScreenRect x 10, y 20
		/// with a parent offset of (0,-50) draws at (10,-30). A root draws at its ScreenRect
		/// unchanged.
		/// </summary>
		public Rect DrawRect {
			get {
				if(Parent != null) {
					return new Rect(
						ScreenRect.x + Parent.ChildOffset.x,
						ScreenRect.y + Parent.ChildOffset.y,
						ScreenRect.width,
						ScreenRect.height
					);
				} else {
					return ScreenRect;
				}
			}
		}
		public Color FGColor {
			get { return fgColor; }
			set { fgColor = value; }
		}
		public Color BGColor {
			get { return bgColor; }
			set { bgColor = value; }
		}
		public bool Visible {
			get { return visible; }
			set { visible = value; }
		}
		public bool ClickThrough {
			get { return clickThrough; }
			set { clickThrough = value; }
		}
		public string Text {
			get { return text; }
			// Null is stored as an empty string, so Text is never null after assignment through
			// this property.
			set { text = value ?? ""; }
		}
		public bool ScaleToDPI {
			get { return scaleToDPI; }
			set { scaleToDPI = value; isScreenRectDirty = true; }
		}
		public bool RelativePosition {
			get { return relativePosition; }
			set { relativePosition = value; }
		}
		public Rect Margins {
			get { return margins; }
			set { margins = value; }
		}
		public bool AnchorAtCenter {
			get { return anchorAtCenter; }
			set { anchorAtCenter = value; }
		}

		// Primary values
		[SerializeField] private string style = "";
		[SerializeField] private string layer = string.Empty;
		private Vector2 childOffset = Vector2.zero;
		[SerializeField] private Color fgColor = Color.white;
		[SerializeField] private Color bgColor = new Color(0f, 0f, 0f, 0f);
		[SerializeField] private bool visible = true;
		[SerializeField] private string text = "";

		[SerializeField] private List<Widget> children = new List<Widget>();
		[SerializeField] private Widget parent;
		[SerializeField] private Rect localRect = new Rect(0f, 0f, 0f, 0f);
		[SerializeField] private bool isRelative;
		[SerializeField] private HorizontalAlignment hAlign;
		[SerializeField] private VerticalAlignment vAlign;
		[SerializeField] private bool scaleToDPI;
		[SerializeField] private bool relativePosition;
		[SerializeField] private bool clickThrough;

		/// <summary>
		/// Pixel insets from the parent edges, recaptured whenever LocalRect changes; Stretch
		/// alignment uses them to keep its distances from the edges as the parent resizes.
		/// </summary>
		[SerializeField] private RectOffset margin = new RectOffset(0, 0, 0, 0);
		/// <summary>
		/// Extra insets applied last in ComputeScreenRect and multiplied by the UI scale: x and y
		/// inset the left and top, width and height inset the right and bottom.
		/// </summary>
		[SerializeField] private Rect margins = new Rect(0f, 0f, 0f, 0f);
		[SerializeField] private bool anchorAtCenter;

		// Status values
		private bool isScreenRectDirty = true;
		private bool isLocalRectDirty = true;
		/// <summary>
		/// Used only as the parent rect of a widget without a Parent.
		/// </summary>
		public Vector2 lastKnownScreenSize = Vector2.zero;

		private Dictionary<string, object> properties = new Dictionary<string, object>();
		/// <summary>
		/// One 1x1 white texture shared by all widgets; OnGUI tints it through GUI.color to paint
		/// each background.
		/// </summary>
		private static Texture backgroundTexture;
		/// <summary>
		/// Lets the first margin capture of a root measure against the screen size without the zero
		/// clamp used afterwards.
		/// </summary>
		private bool stretchReady;
		private bool initialized;

		/// <summary>
		/// Clones made by the last Expand call, tracked so Unexpand can remove them from the
		/// parent.
		/// </summary>
		private List<Widget> expansions;

		/// <summary>
		/// Fallback returned by GetStyle when the current skin has no style of the requested name.
		/// </summary>
		private GUIStyle defaultStyle = new GUIStyle();

		// Root initialization
		public Widget() {
			// Replaces the field initializer's transparent black with a transparent white
			// background and a white foreground.
			BGColor = new Color(1f, 1f, 1f, 0f);
			FGColor = new Color(1f, 1f, 1f);
			Text = "";
		}

		// Late initialization
		private void OnEnable() {
			// The texture is built once and reused for as long as the static field stays non-null.
			if(backgroundTexture == null) {
				Texture2D tex = new Texture2D(1, 1);
				tex.SetPixel(0, 0, Color.white);
				tex.filterMode = FilterMode.Point;
				tex.Apply();
				backgroundTexture = tex;
			}
		}
		// Stateful initialization
		private void Initialize() {
		}

		// Hierarchy management
		public void AddChild(Widget w) {
			// An already-parented widget must be moved with Kidnap instead.
			if(w.Parent != null)
				throw new Exception("Attempting to parent an already-parented widget.");

			w.Parent = this;
			children.Add(w);

			if(HierarchyChanged != null) HierarchyChanged(w, true);
		}
		// Transfer another widget to be a child of this widget
		public void Kidnap(Widget child) {
			// The old parent drops the child and raises its own HierarchyChanged with false before
			// this widget adopts it. A child whose Parent is set but which is no longer listed
			// there, as after RemoveChild, still triggers that event.
			if(child.Parent != null) {
				child.Parent.children.Remove(child);

				if(child.Parent.HierarchyChanged != null) child.Parent.HierarchyChanged(child, false);
			}

			child.Parent = this;
			children.Add(child);

			if(HierarchyChanged != null) HierarchyChanged(child, true);
		}
		// Safely unparent a widget
		public void Orphan() {
			Widget parent = Parent;
			// Contains is checked because RemoveChild can leave Parent set while the child is no
			// longer listed; Parent is cleared in every case.
			if(parent != null && parent.Children.Contains(this)) {
				parent.DetachChild(this);
			}
			Parent = null;
		}
		// Detach a child and clear its parent
		public Widget DetachChild(Widget child) {
			// A widget that is not a child is returned unchanged and raises no event.
			if(children.Contains(child)) {
				children.Remove(child);
				child.Parent = null;

				if(HierarchyChanged != null) HierarchyChanged(child, false);
			}
			return child;
		}
		// Detach a child, leaving its parent set
		public void RemoveChild(Widget child) {
			if(children.Contains(child)) {
				// The event fires before removal, so handlers still see the child in Children.
				if(HierarchyChanged != null) HierarchyChanged(child, false);
				children.Remove(child);
			}
		}
		// Detach all children, leaving their parents set
		public void RemoveAllChildren() {
			// Every child is announced as removed before the list is cleared, and each keeps its
			// Parent reference.
			foreach(Widget child in children) {
				if(HierarchyChanged != null) HierarchyChanged(child, false);
			}
			children.Clear();
		}

		// Recursive Start
		public void RecursiveStart() {
			Start();
			foreach(Widget child in Children) {
				// Each child starts its own subtree, so every descendant is started.
				child.RecursiveStart();
			}
		}
		// Prepare screen rect and the like
		public virtual void Start() {
			// Self-assignment only raises both dirty flags. The loop then restores Parent for
			// listed children that have none.
			LocalRect = LocalRect;
			foreach(Widget child in Children) {
				if(child.Parent == null)
					child.Parent = this;
			}
		}
		// Used internally on clones
		public void PseudoParent(Widget w) {
			// Sets Parent without adding this widget to w's children, so it lays out against w but
			// is neither updated nor drawn by w.
			Parent = w;
		}

		/// <summary>
		/// Turns LocalRect into a screen-space rect in five steps: resolve the size against the
		/// parent, capture stretch margins, apply alignment, apply the center anchor, then apply
		/// the scaled insets. It finishes by flagging every child for recomputation.
		/// </summary>
		private void ComputeScreenRect() {
			Rect parentRect;
			if(Parent == null) {
				parentRect = new Rect(0, 0, lastKnownScreenSize.x, lastKnownScreenSize.y);
			} else {
				parentRect = Parent.DrawRect;
			}

			Rect rect = new Rect(0, 0, 0, 0);
			if(isRelative) {
				// Relative rects are fractions of the parent size. Example: local (0.25, 0, 0.5,
				// 1) in an 800x600 parent gives (200, 0, 400, 600).
				rect = new Rect(
					localRect.x * parentRect.width,
					localRect.y * parentRect.height,
					localRect.width * parentRect.width,
					localRect.height * parentRect.height
				);
			} else {
				rect = localRect;
				int uiScale = UserInterface.GetUIScale();
				// The integer UI scale always multiplies the size. The position is multiplied only
				// under an edge or Stretch alignment and without relativePosition. Example: scale
				// 2 and local (10, 5, 100, 20) aligned Left/Top give (20, 10, 200, 40).
				if(scaleToDPI) {
					if(hAlign == HorizontalAlignment.Left || hAlign == HorizontalAlignment.Right || hAlign == HorizontalAlignment.Stretch) {
						if(!isRelative && !relativePosition) rect.x *= uiScale;
					}
					if(vAlign == VerticalAlignment.Top || vAlign == VerticalAlignment.Bottom || vAlign == VerticalAlignment.Stretch) {
						if(!isRelative && !relativePosition) rect.y *= uiScale;
					}
					rect.width *= uiScale;
					rect.height *= uiScale;
				}
			}
			// x and y become fractions of the parent size even for an absolute rect. Example: 0.5
			// in an 800-wide parent places x at 400.
			if(relativePosition) {
				rect.x = localRect.x * parentRect.width;
				rect.y = localRect.y * parentRect.height;
			}
			// Margins are recaptured only after LocalRect changes. Example: in an 800-wide parent,
			// x 100 and width 500 give left 100 and right 200. The int casts drop fractions.
			if(isLocalRectDirty) {
				if(!stretchReady && Parent == null) {
					margin = new RectOffset(
						(int)rect.x,
						(int)(lastKnownScreenSize.x - rect.xMax),
						(int)rect.y,
						(int)(lastKnownScreenSize.y - rect.yMax)
					);
					stretchReady = true;
				} else {
					margin = new RectOffset(
						(int)rect.x,
						(int)Mathf.Max(0, parentRect.width - rect.xMax),
						(int)rect.y,
						(int)Mathf.Max(0, parentRect.height - rect.yMax)
					);
				}
				isLocalRectDirty = false;
			}

			Rect aligned = new Rect(0, 0, 0, 0);
			switch (hAlign) {
				case HorizontalAlignment.Left:
					aligned.x = parentRect.x + rect.x;
					aligned.width = rect.width;
					break;
				case HorizontalAlignment.Right:
					// Right and Bottom treat the offset as relative to the parent's far edge.
					// Example: parent x 0, width 800 and rect.x -150 give x 650.
					aligned.x = parentRect.x + parentRect.width + rect.x;
					aligned.width = rect.width;
					break;
				case HorizontalAlignment.Center:
					aligned.x = parentRect.x + (parentRect.width - rect.width) / 2;
					aligned.width = rect.width;
					break;
				case HorizontalAlignment.Stretch:
					// Stretch keeps the captured margins whatever the parent's size. Example: left
					// 100 and right 200 in a parent widened to 1000 give x 100 and width 700. It
					// writes the result back into the localRect field directly, so no dirty flag
					// is raised.
					aligned.x = parentRect.x + margin.left;
					aligned.width = parentRect.width - margin.horizontal;
					localRect.x = margin.left;
					localRect.width = parentRect.width - margin.horizontal;
					break;
				// Fill ignores the local rect and covers the parent on this axis.
				case HorizontalAlignment.Fill:
					aligned.x = parentRect.x;
					aligned.width = parentRect.width;
					break;
			}
			switch (vAlign) {
				case VerticalAlignment.Top:
					aligned.y = parentRect.y + rect.y;
					aligned.height = rect.height;
					break;
				case VerticalAlignment.Bottom:
					aligned.y = parentRect.y + parentRect.height + rect.y;
					aligned.height = rect.height;
					break;
				case VerticalAlignment.Center:
					aligned.y = parentRect.y + (parentRect.height - rect.height) / 2;
					aligned.height = rect.height;
					break;
				case VerticalAlignment.Stretch:
					aligned.y = parentRect.y + margin.top;
					aligned.height = parentRect.height - margin.vertical;
					localRect.y = margin.top;
					localRect.height = parentRect.height - margin.vertical;
					break;
				case VerticalAlignment.Fill:
					aligned.y = parentRect.y;
					aligned.height = parentRect.height;
					break;
			}

			// The computed position then marks the widget's center. Center, Stretch and Fill are
			// left unshifted.
			if(anchorAtCenter) {
				if(hAlign == HorizontalAlignment.Left || hAlign == HorizontalAlignment.Right) {
					aligned.x -= aligned.width / 2;
				}
				if(vAlign == VerticalAlignment.Top || vAlign == VerticalAlignment.Bottom) {
					aligned.y -= aligned.height / 2;
				}
			}

			// Setting xMin keeps xMax, so the left inset shrinks the width before the right inset
			// is taken off. Example: (0,0,100,50) with margins (5,5,10,10) at scale 1 becomes
			// (5,5,85,35).
			int uiscale = UserInterface.GetUIScale();
			aligned.xMin	+= margins.xMin * uiscale;
			aligned.width	-= margins.width * uiscale;
			aligned.yMin	+= margins.yMin * uiscale;
			aligned.yMax	-= margins.height * uiscale;

			ScreenRect = aligned;

			isScreenRectDirty = false;

			// Because RecursiveUpdate visits a parent before its children, the flagged children
			// are recomputed in the same pass.
			foreach(Widget child in children) {
				child.isScreenRectDirty = true;
			}
		}
		public void ForceUpdate() {
			// Recomputes this widget regardless of its dirty flag, without calling OnResize.
			ComputeScreenRect();
		}

		public void ForceRecursiveUpdate() {
			// Each widget in the subtree stores the current screen size and is recomputed, resized
			// and updated unconditionally, parent before children.
			lastKnownScreenSize = new Vector2(Screen.width, Screen.height);
			ComputeScreenRect();
			OnResize();
			Update();
			foreach(Widget child in children) {
				child.ForceRecursiveUpdate();
			}
		}

		public void RootUpdate(int w, int h) {
			// Only a change in size dirties the root; descendants are re-laid out through the
			// flags ComputeScreenRect sets on children.
			if(lastKnownScreenSize.x != w || lastKnownScreenSize.y != h) {
				lastKnownScreenSize.x = w;
				lastKnownScreenSize.y = h;
				isScreenRectDirty = true;
			}
			RecursiveUpdate();
		}

		private void RecursiveUpdate() {
			// OnResize runs only after a recompute, while Update runs on every pass.
			if(isScreenRectDirty) {
				ComputeScreenRect();
				OnResize();
			}
			Update();
			foreach(Widget child in children) {
				child.RecursiveUpdate();
			}
		}

		public void OnGUI() {
			OnGUI(string.Empty);
		}
		// Do not override. Override the contextual equivalents.
		public void OnGUI(string currentLayer) {
			// A Fill-aligned widget with zero area, such as one not yet laid out, forces a full
			// layout of its subtree before drawing.
			if(ScreenRect.width * ScreenRect.height == 0) {
				if(hAlign == HorizontalAlignment.Fill || vAlign == VerticalAlignment.Fill) {
					ForceRecursiveUpdate();
				}
			}

			// Initialize runs once, on the first OnGUI call, even while the widget is hidden.
			if(!initialized) {
				initialized = true;
				Initialize();
			}
			// If the widget's not visible, don't draw it.
			if(!Visible) {
				return;
			}

			// The queue is cleared before it is invoked, so actions added during the call wait for
			// the following draw.
			if(nextDraw != null){
				Action nextDraw = this.nextDraw;
				this.nextDraw = null;
				nextDraw();
				return;
			}

			// Drawing works on a snapshot, so handlers that add or remove children during drawing
			// do not disturb the loop.
			Widget[] children = this.children.ToArray();

			// Only widgets on the current layer paint themselves. Others still call BeginGUI and
			// EndGUI and forward the call, so descendants on that layer are drawn. The default
			// empty layer matches the parameterless OnGUI overload.
			if(currentLayer == Layer) {
				// Draw the background at the parent's draw rect
				Color oldColor = GUI.color;
				GUI.color = BGColor;
				GUI.DrawTexture(DrawRect, backgroundTexture);

				GUI.color = FGColor;

				// Draw contents, children on top
				BeginGUI();
				DrawGUI();
				foreach(var child in children) {
					child.OnGUI(currentLayer);
				}
				EndGUI();

				PostGUI();

				// Restores the caller's tint so siblings drawn afterwards are unaffected.
				GUI.color = oldColor;

			} else {
				BeginGUI();
				foreach(var child in children) {
					child.OnGUI(currentLayer);
				}
				EndGUI();
			}
		}
		// Called when the screen rects are changed (i.e. ComputeScreenRect)
		public virtual void OnResize() {
		}
		// Called on every update, before the children are updated.
		public virtual void Update() {
		}
		// Called before drawing any children.
		public virtual void BeginGUI() {
		}
		// Called after starting to draw. Intended for custom drawing in contextual widgets.
		public virtual void DrawGUI() {
		}
		// Called after drawing all children.
		public virtual void EndGUI() {
		}

		/// <summary>
		/// Called after EndGUI, only when the widget is on the layer being drawn.
		/// </summary>
		public virtual void PostGUI() {
		}

		// Call GUI.UseEvent if clicked
		public bool BlocksScreenPosition(Vector2 position) {
			// A hidden widget blocks nothing, including its children. A click-through widget can
			// still be blocked by a child. The hit test uses ScreenRect, not DrawRect.
			if(Visible) {
				if(ScreenRect.Contains(position) && !ClickThrough) {
					return true;
				}
				foreach(Widget child in children) {
					if(child.BlocksScreenPosition(position))
						return true;
				}
			}
			return false;
		}
		// Gets the widget directly under a point.
		public Widget GetWidgetUnderPoint(Vector2 point) {
			// The last matching child wins and descendants win over their ancestors; Visible and
			// ClickThrough are not consulted.
			Widget under = null;
			foreach(Widget child in children) {
				Widget candidate = child.GetWidgetUnderPoint(point);
				if(candidate != null)	under = candidate;
			}
			if(under == null) {
				if(ScreenRect.Contains(point))
					return this;
			}
			return under;
		}
		public IEnumerable<Widget> GetWidgetsUnderPoint(Vector2 point) {
			// Yields outermost first, in pre-order; children are searched even when this widget
			// does not contain the point.
			if(ScreenRect.Contains(point))
				yield return this;
			foreach(Widget child in children) {
				foreach(Widget w in child.GetWidgetsUnderPoint(point)) {
					yield return w;
				}
			}
		}
		public List<Widget> GetWidgetsInRect(Rect r) {
			List<Widget> widgets = new List<Widget>();
			// Both corners must lie in r, and Rect.Contains excludes the far edges, so a widget
			// ending exactly on r's right or bottom edge is left out.
			if(r.Contains(new Vector2(ScreenRect.xMin, ScreenRect.yMin)) && r.Contains(new Vector2(ScreenRect.xMax, ScreenRect.yMax)))
				widgets.Add(this);
			foreach(Widget child in children) {
				widgets.AddRange(child.GetWidgetsInRect(r));
			}
			return widgets;
		}

		public Widget Clone() {
			// Copies public properties with public setters: a shallow copy, so reference-typed
			// values are shared and children are not copied.
			Widget w = CreateInstance(GetType()) as Widget;

			PropertyInfo[] properties = GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
			// IsRelative is copied first, so the loop's own IsRelative assignment matches the
			// current value and leaves the copied LocalRect unconverted.
			w.IsRelative = IsRelative;

			foreach(PropertyInfo p in from x in properties where x.CanWrite && x.GetSetMethod(false) != null select x) {
				p.SetValue(w, p.GetValue(this, null), null);
			}
			// ScreenRect has a private setter, so the loop skips it and it is copied here.
			w.ScreenRect = ScreenRect;
			return w;
		}
		public Widget CloneRecursively() {
			return CloneRecursively("");
		}
		public Widget CloneRecursively(string suffix) {
			Dictionary<string, Widget> descendants = new Dictionary<string, Widget>();
			return CloneRecursively(suffix, descendants);
		}
		/// <summary>
		/// Clone names get the suffix. The map is keyed by the original name, so a later duplicate
		/// name replaces the earlier entry, and unnamed widgets are not mapped.
		/// </summary>
		public Widget CloneRecursively(string suffix, Dictionary<string, Widget> descendants) {
			Widget w = Clone();
			if(Name.Length > 0) {
				w.Name = Name + suffix;
				descendants[Name] = w;
			}
			foreach(Widget child in children) {
				Widget clonedChild = child.CloneRecursively(suffix, descendants);
				w.AddChild(clonedChild);
			}
			return w;
		}

		protected GUIStyle GetStyle(string name) {
			// Falls back to the plain default style when the current skin has no style of that
			// name.
			GUIStyle style = GUI.skin.FindStyle(name);
			if(style == null) {
				return defaultStyle;
			}
			return style;
		}

		#region Static Instantiation
		public static Widget Instantiate(string type) {
			// The type name is resolved only under the Crucible.UI.Widgets namespace.
			Type t = Type.GetType("Crucible.UI.Widgets." + type);
			if(t == null)
				throw new Exception("Unknown Crucible.UI Widget type: " + type);

			Widget w = CreateInstance(t) as Widget;
			if(w == null)
				throw new Exception("Cannot instantiate non-Widget type: Crucible.UI.Widgets." + type);

			return w;
		}
		/// <summary>
		/// Attributes are applied first. Child elements then run in document order: Widget elements
		/// become children recursively, Property elements set properties, and other elements are
		/// ignored.
		/// </summary>
		public static Widget Instantiate(XmlNode node) {
			XmlAttribute typeAttribute = node.Attributes["type"];
			if(typeAttribute == null)
				throw new Exception("Cannot instantiate a Widget from an XmlNode with no 'type' attribute.");

			Widget widget = Widget.Instantiate(typeAttribute.Value);

			widget.InitializeFromXmlAttributes(node.Attributes);
			foreach(XmlNode child in node.ChildNodes) {
				switch(child.Name) {
					case "Widget":
						widget.AddChild(Widget.Instantiate(child));
						break;
					case "Property":
						widget.SetPropertyFromXmlNode(child);
						break;
				}
			}
			return widget;
		}

		private void InitializeFromXmlAttributes(XmlAttributeCollection attrs) {
			if(attrs["name"] != null) {
				Name = attrs["name"].Value;
			}
			if(attrs["rect"] != null) {
				// IsRelative is set before LocalRect, so the conversion applies to the old rect
				// and the parsed value then replaces it; rect takes precedence over relRect.
				IsRelative = false;
				LocalRect = ValueConverter.ToRect(attrs["rect"].Value);
			} else if(attrs["relRect"] != null) {
				IsRelative = true;
				LocalRect = ValueConverter.ToRect(attrs["relRect"].Value);
			}
			if(attrs["hAlign"] != null) {
				HAlign = ValueConverter.ToHorizontalAlignment(attrs["hAlign"].Value);
			}
			if(attrs["vAlign"] != null) {
				VAlign = ValueConverter.ToVerticalAlignment(attrs["vAlign"].Value);
			}
			if(attrs["style"] != null) {
				Style = attrs["style"].Value;
			}
			if(attrs["layer"] != null) {
				Layer = attrs["layer"].Value;
			}
			if(attrs["visible"] != null) {
				Visible = ValueConverter.ToBoolean(attrs["visible"].Value);
			}
			if(attrs["clickThrough"] != null) {
				ClickThrough = ValueConverter.ToBoolean(attrs["clickThrough"].Value);
			}
		}
		private void SetPropertyFromXmlNode(XmlNode node) {
			// A nameless node or a property without a public setter is skipped silently.
			if(node.Attributes["name"] == null)
				return;

			string propertyName = node.Attributes["name"].Value;
			Type thisType = GetType();
			PropertyInfo prop = thisType.GetProperty(propertyName);

			if(prop == null || !prop.CanWrite || prop.GetSetMethod(false) == null)
				return;

			if(node.Attributes["value"] != null) {
				string value = node.Attributes["value"].Value;
				prop.SetValue(this, ValueConverter.FromString(value, prop.PropertyType), null);
			} else {
				// Item children map each item's value attribute to its name attribute. Repeated
				// values make Dictionary.Add throw. The dictionary is assigned only to a property
				// typed exactly Dictionary<string, string>.
				Dictionary<string, string> dict = new Dictionary<string, string>();
				foreach(XmlNode item in node.ChildNodes) {
					if(item.Name == "Item") {
						dict.Add(item.Attributes["value"].Value, item.Attributes["name"].Value);
					}
				}
				if(prop.PropertyType == typeof(Dictionary<string, string>)) {
					prop.SetValue(this, dict, null);
				}
			}
		}
		#endregion

		public void SetLayerRecursive(string layer) {
			this.Layer = layer;
			foreach(Widget child in this.Children) {
				child.SetLayerRecursive(layer);
			}
		}

		/// <summary>
		/// The widget serves as a template: earlier clones are removed, n clones suffixed
		/// [0]..[n-1] are added to its parent, and the template is hidden. With n = 0 it is only
		/// hidden. Without a parent, the clones are tracked but not attached.
		/// </summary>
		public void Expand(int n) {
			Unexpand();
			expansions = new List<Widget>();

			for(int i = 0; i < n; i++) {
				Widget child = CloneRecursively("[" + i + "]");
				// Clones must be shown explicitly because the template is hidden after its first
				// expansion and Clone copies Visible.
				child.Visible = true;
				expansions.Add(child);
				if(parent != null) {
					parent.AddChild(child);
				}
			}

			Visible = false;
		}
		public void Expand<T>(IEnumerable<T> e) { Expand(e, (w, o) => { }); }
		public void Expand<T>(IEnumerable<T> e, Action<Widget, T> f) { Expand(e, (w, o, m) => f(w, o)); }
		public void Expand<T>(IEnumerable<T> e, Action<Widget, T, IDictionary<string, Widget>> f) { Expand(e, (w, o, m, i) => f(w, o, m)); }
		// w:widget, c:collection element, m:dictionary map id->widget, i:index
		public void Expand<T>(IEnumerable<T> e, Action<Widget, T, IDictionary<string, Widget>, int> f) {
			Unexpand();
			expansions = new List<Widget>();

			int i = 0;
			var map = new Dictionary<string, Widget>();
			foreach(T child in e) {
				// One map serves all items, so entries for the current item's clones overwrite
				// those of earlier items with the same names. The callback runs before the clone
				// is shown and attached.
				Widget w = CloneRecursively("[" + i + "]", map);
				f(w, child, map, i);
				w.Visible = true;
				expansions.Add(w);
				if(parent != null) {
					parent.AddChild(w);
				}
				++i;
			}

			Visible = false;
		}
		/// <summary>
		/// Removed clones keep their Parent reference, and the template stays hidden.
		/// </summary>
		public void Unexpand() {
			if(expansions != null) {
				foreach(Widget child in expansions) {
					if(parent != null)
						parent.RemoveChild(child);
				}
				expansions.Clear();
			}
		}

		/// <summary>
		/// The items are the indices 0 to n-1.
		/// </summary>
		public void ExpandDown(int n) { ExpandDown(Enumerable.Range(0, n)); }
		public void ExpandDown<T>(IEnumerable<T> e) { ExpandDown(e, 0); }
		public void ExpandDown<T>(IEnumerable<T> e, float margin) { ExpandDown(e, margin, (w, o) => { }); }
		public void ExpandDown<T>(IEnumerable<T> e, float margin, Action<Widget, T> f) { ExpandDown(e, margin, (w, o, m) => { f(w, o); }); }
		public void ExpandDown<T>(IEnumerable<T> e, float margin, Action<Widget, T, IDictionary<string, Widget>> f) { ExpandDown(e, margin, (w, o, m, i) => { f(w, o, m); }); }
		public void ExpandDown<T>(IEnumerable<T> e, float margin, Action<Widget, T, IDictionary<string, Widget>, int> f) {
			Expand<T>(e, (w, o, m, i) => {
				Rect r = w.LocalRect;
				// Each clone moves down by its index times its height plus the margin. Example:
				// height 30 and margin 5 give offsets 0, 35 and 70, in LocalRect units.
				w.LocalRect = r.WithOffset(0f, i * (r.height + margin));
				f(w, o, m, i);
			});
		}

		public void OnNextDraw(Action f) {
			// Actions accumulate until the next visible draw, where all run in place of normal
			// drawing.
			nextDraw += f;
		}
	}
}
