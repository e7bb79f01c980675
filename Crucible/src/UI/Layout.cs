using UnityEngine;

using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Collections.Generic;
using System.Linq;
using Crucible.Extensions;

namespace Crucible.UI
{
	/// <summary>
	/// A Layout represents a collection of positioned, styled UI widgets.
	/// </summary>
	[Serializable]
	public class Layout : ScriptableObject
	{
		public delegate void WidgetHandler(Widget w);

		/// <summary>
		/// Occurs when a named widget is added.
		/// </summary>
		public event WidgetHandler NamedWidgetAdded;

		/// <summary>
		/// Occurs when a named widget is removed.
		/// </summary>
		public event WidgetHandler NamedWidgetRemoved;

		/// <summary>
		/// A collection of all of the widgets at the root level of this layout.
		/// </summary>
		[SerializeField]
		private List<Widget> rootWidgets = new List<Widget>();

		/// <summary>
		/// A collection of all of the widgets that have names in this layout.
		/// </summary>
		private Dictionary<string, WeakReference> namedWidgets = new Dictionary<string, WeakReference>();

		/// <summary>
		/// The screen area in which the layout is drawn.
		/// </summary>
		private Rect screenSpace = new Rect(0.0f, 0.0f, Screen.width, Screen.height);

		/// <summary>
		/// Whether the layout has already been started.
		/// </summary>
		private bool started;

		/// <summary>
		/// Gets a list of all of the root widgets.
		/// </summary>
		/// <value>The root widgets.</value>
		public List<Widget> RootWidgets { 
			get { return rootWidgets; }
			private set { rootWidgets = value; }
		}

		/// <summary>
		/// This set is static and shared by every Layout, so a skin that was scaled once is never
		/// scaled again by any layout.
		/// </summary>
		private static HashSet<GUISkin> scaledSkins = new HashSet<GUISkin>();

		/// <summary>
		/// The GUISkin used to draw this UI graph.
		/// </summary>
		[SerializeField]
		private GUISkin skin;

		/// <summary>
		/// Gets or sets the skin.
		/// </summary>
		/// <value>The skin.</value>
		public GUISkin Skin {
			get { return skin; }
			set { skin = value; }
		}

		/// <summary>
		/// How big this widget layout was designed to operate within.
		/// </summary>
		[SerializeField]
		private Vector2 designSize;

		/// <summary>
		/// Gets or sets the design size.
		/// </summary>
		/// <value>The design size.</value>
		public Vector2 DesignSize
		{ get { return designSize; } set { designSize = value; } }

		/// <summary>
		/// Gets an enumerable that represents all widgets in this layout.
		/// </summary>
		/// <value>An enumerable of widgets.</value>
		public IEnumerable<Widget> Widgets {
			// Each root's Hierarchy sequence is concatenated, in root order.
			get { return rootWidgets.Select(x => x.Hierarchy).Flatten(); }
		}

		// Constructs from an XML document
		private void InitFromXml(XmlDocument doc)
		{
			this.LoadLayout(doc);
		}

		// Constructs from a StreamReader
		private void InitFromReader(StreamReader r)
		{
			XmlDocument d = new XmlDocument();
			// Clearing the resolver stops the parser from fetching external DTDs or entities while
			// loading.
			d.XmlResolver = null;
			d.Load(r);
			this.InitFromXml(d);
		}

		/// <summary>
		/// Creates a new layout from an embedded resource.
		/// </summary>
		/// <returns>The new layout.</returns>
		/// <param name="assembly">The assembly to query for the resource.</param>
		/// <param name="name">The resource path.</param>
		public static Layout CreateFromEmbeddedResource(Assembly assembly, string name)
		{
			Layout l = ScriptableObject.CreateInstance<Layout>();
			// This overload does not call Start, unlike the overload that takes only a name. A
			// resource name that is not found gives a null stream, and the StreamReader
			// constructor then throws.
			using (var r = new StreamReader( assembly.GetManifestResourceStream(name) ))
				l.InitFromReader(r);
			return l;
		}

		/// <summary>
		/// Creates a new layout from an embedded resource.
		/// </summary>
		/// <returns>The new layout.</returns>
		/// <param name="name">The resource path.</param>
		public static Layout CreateFromEmbeddedResource(string name)
		{
			Layout l = ScriptableObject.CreateInstance<Layout>();
			using (var r = new StreamReader( Assembly.GetExecutingAssembly().GetManifestResourceStream(name) ))
				l.InitFromReader(r);
			l.Start();
			return l;
		}

		/// <summary>
		/// Raises the start event.
		/// </summary>
		public void Start()
		{
			// Guards against running twice, so widgets are registered and started only once.
			if (started) return;
			started = true;

			foreach (var w in RootWidgets)
			{	
				// Named widgets are registered before start, so they can be looked up while
				// starting.
				this.RegisterWidgets(w);
				w.RecursiveStart();
				w.ForceRecursiveUpdate();					
				// The first layout pass uses the design size. Later calls to Update use the real
				// screen size.
				w.RootUpdate((int)this.DesignSize.x, (int)this.DesignSize.y);
			}
		}

		/// <summary>
		/// Raises the destroy event.
		/// </summary>
		public void OnDestroy()
		{
		}

		/// <summary>
		/// Update this instance.
		/// </summary>
		public void Update()
		{
			// The screen rectangle is refreshed every call, so resolution changes are followed.
			this.screenSpace = new Rect(0.0f, 0.0f, Screen.width, Screen.height);

			foreach (var w in this.RootWidgets)
				w.RootUpdate( Screen.width, Screen.height );

		}

		public void Update(Rect space)
		{
			this.screenSpace = space;

			foreach (var w in this.RootWidgets)
				w.RootUpdate( (int)screenSpace.width, (int)screenSpace.height );
		}

		/// <summary>
		/// Raises the GUI event.
		/// </summary>
		public void OnGUI()
		{
			OnGUI(0);
		}

		/// <summary>
		/// Raises the GUI event.
		/// </summary>
		public void OnGUI(int layer)
		{
			// A higher layer gives a lower depth, which Unity draws on top.
			GUI.depth = -layer;

			if(this.skin != null)
			{
				// Scaling produces a new skin. Recording that new skin stops it from being scaled
				// again on later frames.
				if(UserInterface.GetUIScale() > 1 && !scaledSkins.Contains(skin))
				{
					skin = skin.Scale(UserInterface.GetUIScale());
					scaledSkins.Add(skin);
				}

				GUI.skin = this.skin;
			}

			// Widget coordinates are relative to screenSpace inside this group.
			GUI.BeginGroup(screenSpace);

			// Iterate key based accelerators first
			var widgets = this.RootWidgets.ToList();
			// The "top" pass runs both before and after the normal pass. Copying to a list lets
			// widgets change the roots during drawing.
			foreach (var w in widgets)
				w.OnGUI("top");

			// Iterate all normal widgets in the bottom.
			foreach (var w in widgets)
				w.OnGUI();

			// Iterate front based accelerators last.
			foreach (var w in widgets)
				w.OnGUI("top");

			GUI.EndGroup();
		}
	
		/// <summary>
		/// Loads a layout from the Unity Resource System.
		/// </summary>
		/// <param name="name">The resource name.</param>
		public void LoadLayout(string name)
		{
			// A missing resource makes the cast return null, and reading its text then throws.
			TextAsset a = (TextAsset)(Resources.Load(name,typeof(TextAsset)));
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(a.text);

			this.LoadLayout(doc);
		}
	
		/// <summary>
		/// Loads a layout from an Xml document.
		/// </summary>
		/// <param name="doc">The XML document.</param>
		public void LoadLayout(XmlDocument doc)
		{
			// Old registrations are dropped first, so names from an earlier layout cannot resolve.
			this.RemoveAllWidgets();
			// The root element must be named Layout. Child nodes other than Widget are ignored.
			XmlNode n = doc["Layout"];
			foreach (XmlNode c in n.ChildNodes)
			{
				switch (c.Name)
				{
				case "Widget":
					// A null result is skipped rather than added.
					Widget w = Widget.Instantiate(c);
					if (w != null) this.AddRootWidget(w);
					break;	
				}
			}

			foreach (var w in this.RootWidgets)
			{
				w.ForceRecursiveUpdate();
			}

		}

		/// <summary>
		/// Adds a root widget to the layout.
		/// </summary>
		/// <param name="w">The widget to add.</param>
		public void AddRootWidget(Widget w)
		{
			this.rootWidgets.Add(w);
			this.RegisterWidgets(w);
			w.ForceRecursiveUpdate();
		}

		/// <summary>
		/// Detaches a root widget from the layout.
		/// </summary>
		/// <param name="w">The widget to detach.</param>
		public Widget DetachRootWidget(Widget w)
		{
			// Unregisters before removal, which also unsubscribes the handlers from the widget's
			// subtree.
			this.UnregisterWidgets(w);
			this.rootWidgets.Remove(w);
			return w;
		}

		/// <summary>
		/// Retrieves the widget with a given name.
		/// </summary>
		/// <returns>The widget.</returns>
		/// <param name="name">Name of the widget to retrieve.</param>
		public Widget GetWidget( string name )
		{
			return this.GetWidget(name, true);
		}

		/// <summary>
		/// Retrieves the widget of a given type with a given name.
		/// </summary>
		/// <returns>The widget.</returns>
		/// <param name="name">Name of the widget to retrieve.</param>
		/// <typeparam name="T">The type of the widget.</typeparam>
		public T GetWidget<T>( string name ) where T : Widget
		{
			return this.GetWidget<T>(name, true);
		}
		
		/// <summary>
		/// Retrieves the widget with a given name.
		/// </summary>
		/// <returns>The widget, or null if it was not found and throwNotFound is false.</returns>
		/// <param name="name">Name of the widget to retrieve.</param>
		/// <param name="throwNotFound">If true, throws a System.Exception when not found.</param>
		public Widget GetWidget( string name, bool throwNotFound )
		{
			WeakReference w;
			if (!this.namedWidgets.TryGetValue(name, out w))
			{
				if (throwNotFound)
					throw new System.Exception("GetWidget: Unable to find widget named '"+name+"'.");
				else
					return null;
			}

			// The dictionary holds weak references, so a widget that has been collected returns
			// null here even when throwNotFound is true.
			return (w.Target as Widget);
		}
		
		/// <summary>
		/// Retrieves the widget of a given type with a given name.
		/// </summary>
		/// <returns>The widget.</returns>
		/// <param name="name">Name of the widget to retrieve.</param>
		/// <param name="throwNotFound">If true, throws a System.Exception when not found.</param>
		/// <typeparam name="T">The type of the widget.</typeparam>
		public T GetWidget<T>( string name, bool throwNotFound ) where T : Widget
		{
			WeakReference w;
			if (!this.namedWidgets.TryGetValue(name, out w))
			{
				if (throwNotFound)
					throw new System.Exception("GetWidget: Unable to find widget named '"+name+"'.");
				else
					return null;
			}

			// A name that is present but has the wrong type always throws, whatever throwNotFound
			// says.
			var tw = w.Target as T;
			if (tw == null)
				throw new System.Exception("Requested widget '"+name+"' as type '"+typeof(T).Name+"' but it is of type '"+w.Target.GetType().Name+"'");

			return tw;
		}

		/// <summary>
		/// Removes all widgets from this layout.
		/// </summary>
		public void RemoveAllWidgets()
		{
			// The old widgets are unregistered first, which raises NamedWidgetRemoved for the named
			// ones and takes this layout's handlers off them.
			foreach (var w in this.RootWidgets)
				this.UnregisterWidgets(w);
			this.namedWidgets = new Dictionary<string, WeakReference>();
			this.RootWidgets = new List<Widget>();
		}

		/// <summary>
		/// Injects a new root widget.
		/// </summary>
		/// <param name="newRoot">The new root widget.</param>
		public void InjectNewRootWidget(Widget newRoot)
		{
			// Every old root becomes a child of the new root, which is then the only root. Named
			// registrations are left as they are.
			var oldRoots = this.RootWidgets;
			foreach (var w in oldRoots)
				newRoot.Kidnap(w);

			this.RootWidgets = new List<Widget>() { newRoot };
		}

		/// <summary>
		/// Gets the first widget that overlaps a given coordinate, or null if
		/// none are present. This method only checks top-level widgets, and will
		/// not drill down into subwidgets.
		/// </summary>
		/// <returns>The widget under point.</returns>
		/// <param name="point">Point.</param>
		public Widget GetWidgetUnderPoint(Vector2 point)
		{
			foreach (var w in this.RootWidgets)
			{
				var pw = w.GetWidgetUnderPoint(point);
				if (pw != null)
				{
					return pw;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns a list of all the widgets that overlap a given position, including
		/// a deeper search.
		/// </summary>
		/// <returns>The widgets under point.</returns>
		/// <param name="point">Point.</param>
		public IEnumerable<Widget> GetWidgetsUnderPoint(Vector2 point)
		{
			foreach (var w in RootWidgets)
				foreach (var x in w.GetWidgetsUnderPoint(point))
					yield return x;
		}

		/// <summary>
		/// Returns a list of widgets that are in a given rectangular area.
		/// </summary>
		/// <returns>The list of widgets that overlap the rectangle area.</returns>
		/// <param name="r">The spatial query rectangle.</param>
		public List<Widget> GetWidgetsInRect(Rect r)
		{
			var result = new List<Widget>();
			foreach (var w in RootWidgets)
				result.AddRange(w.GetWidgetsInRect(r));

			return result;
		}

		/// <summary>
		/// Expands a widget with a given count of new children. This method
		/// grabs the child with the name of the expanded widget and makes N
		/// safe copies of it, all with unique names based on the original.
		/// </summary>
		/// <param name="name">The name of the widget to expand.</param>
		/// <param name="n">The number of widgets to expand to.</param>
		public void ExpandWidgetTemplate(string name, int n)
		{
			var w = this.GetWidget(name);
			w.Expand(n);
		}

		/// <summary>
		/// A helper to link in the root widget, all children widgets,
		/// and any new widgets generated thereafter.
		/// </summary>
		/// <param name="root">Root.</param>
		private void RegisterWidgets(Widget root)
		{
			// Widgets with an empty name are not registered, but their children still are. A
			// second widget with the same name replaces the earlier entry.
			// A widget that is already registered, as the roots are when Start follows LoadLayout,
			// is not reported again.
			WeakReference known;
			if (root.Name.Length > 0 && !(this.namedWidgets.TryGetValue(root.Name, out known) && known.Target == root))
			{
				this.namedWidgets[root.Name] = new WeakReference(root);
				var a = NamedWidgetAdded;
				if (a != null) a(root);
			}

			// Subscribing lets renames and subtree changes keep the name table current; the
			// handlers are taken off first, so they are never subscribed twice.
			root.NameChanged -= this.WidgetNameChangeHandler;
			root.HierarchyChanged -= this.WidgetHierarchyChangeHandler;
			root.NameChanged += this.WidgetNameChangeHandler;
			root.HierarchyChanged += this.WidgetHierarchyChangeHandler;
			foreach (var w in root.Children)
				this.RegisterWidgets(w);
		}

		/// <summary>
		/// Handles a widget's name change.
		/// </summary>
		/// <param name="w">The widget whose name changed.</param>
		/// <param name="oldName">The old name.</param>
		private void WidgetNameChangeHandler(Widget w, string oldName)
		{
			// Name changes do not raise NamedWidgetAdded or NamedWidgetRemoved.
			if (this.namedWidgets.ContainsKey(oldName))
				this.namedWidgets.Remove(oldName);

			if (w.Name.Length > 0)
				this.namedWidgets[w.Name] = new WeakReference(w);
		}

		/// <summary>
		/// Handles a widget entering or exiting the hierarchy.
		/// </summary>
		/// <param name="w">The widget.</param>
		/// <param name="present">True if the widget entered, false if it's leaving.</param>
		private void WidgetHierarchyChangeHandler(Widget w, bool present)
		{
			if (present)
				this.RegisterWidgets(w);
			else
				this.UnregisterWidgets(w);
		}

		/// <summary>
		/// Un-registers the root widget and all children from
		/// the named widget set.
		/// </summary>
		/// <param name="root">Root.</param>
		private void UnregisterWidgets(Widget root)
		{
			if (root.Name.Length > 0)
			{
				// NamedWidgetRemoved is raised only if the name was actually registered.
				if (this.namedWidgets.ContainsKey(root.Name))
				{
					this.namedWidgets.Remove(root.Name);
					var a = NamedWidgetRemoved;
					if (a != null) a(root);
				}
			}

			root.NameChanged -= this.WidgetNameChangeHandler;
			root.HierarchyChanged -= this.WidgetHierarchyChangeHandler;
			foreach (var w in root.Children)
				this.UnregisterWidgets(w);
		}

		/// <summary>
		/// Determines whether the mouse is contained within this layout.
		/// </summary>
		/// <returns><c>true</c> if this instance blocks mouse otherwise, <c>false</c>.</returns>
		public bool BlocksMouse()
		{
			var m = Input.mousePosition;
			// Input.mousePosition has its origin at the bottom left. GUI space has its origin at
			// the top left, so y is flipped.
			m.y = Screen.height - m.y;
			foreach (var w in this.RootWidgets)
			{
				if(w.BlocksScreenPosition(m))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Determines whether a given pointer position is within this layout.
		/// </summary>
		/// <returns><c>true</c> if this instance blocks point the specified point; otherwise, <c>false</c>.</returns>
		/// <param name="point">Point.</param>
		public bool BlocksPoint(Vector2 point)
		{
			var m = point;
			// The caller's point is taken as bottom-left based, like the mouse position, and is
			// flipped the same way.
			m.y = Screen.height - point.y;
			foreach (var w in this.RootWidgets)
			{
				if(w.BlocksScreenPosition(m))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Gets a collection of widgets whose names start with the pattern.
		/// An asterisk '*' indicates that any characters may follow the
		/// pattern's final character.
		/// </summary>
		/// <returns>An enumerator of the widgets.</returns>
		/// <param name="pattern">Pattern.</param>
		public IEnumerable<Widget> GetWidgets(string pattern)
		{
			// Only a trailing asterisk acts as a wildcard, matching by prefix with StartsWith. Any
			// other pattern is an exact lookup that throws when the name is not found.
			if (pattern.EndsWith("*"))
			{
				pattern = pattern.Substring(0, pattern.Length - 1);
				foreach (var w in this.Widgets)
					if (w.Name.StartsWith(pattern))
						yield return w;
			}
			else
				yield return this.GetWidget(pattern);

			yield break;
		}


	}
}
