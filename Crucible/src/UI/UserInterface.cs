using System.Collections.Generic;
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Crucible.UI
{
    /// <summary>
    /// Hosts one runtime copy of a layout, forwards widget events to methods named
    /// "WidgetName_EventName" on this GameObject, and registers itself in a static list used by the
    /// pointer hit tests.
    /// </summary>
    public class UserInterface : MonoBehaviour
    {

        /// <summary>
        /// One instance per widget event; the delegate bound to Go0 or Go1 is what gets subscribed,
        /// so the receiver name is built at fire time from the widget's current Name.
        /// </summary>
        class WidgetEventBroadcaster
        {
            public HandlerInfo Handler;

            public void Go0()
            {
                string handlerName = Handler.Widget.Name + "_" + Handler.Event.Name;
                Handler.UI.gameObject.SendMessage(handlerName, SendMessageOptions.DontRequireReceiver);
            }

            /// <summary>
            /// Closed over the event's single parameter type by reflection, so the argument reaches
            /// the script handler with its own type.
            /// </summary>
            public void Go1<T>(T arg)
            {
                string handlerName = Handler.Widget.Name + "_" + Handler.Event.Name;
                Handler.UI.gameObject.SendMessage(handlerName, arg, SendMessageOptions.DontRequireReceiver);
            }
        }

        struct HandlerInfo
        {
            public Widget Widget;
            public EventInfo Event;
            public Delegate Handler;
            public UserInterface UI;
        }

        /// <summary>
        /// Shared by every UserInterface so ContainsMouse and ContainsPoint can test all of them at
        /// once.
        /// </summary>
        private static List<UserInterface> interfaces = new List<UserInterface>();

        private Layout layout;
        
        /// <summary>
        /// The layout to display at runtime.  Changes to this layout will not affect the activated layout.
        /// </summary>
        public Layout SourceLayout;
        
        [SerializeField]
        private int layer;

        private Dictionary<Widget, List<HandlerInfo>> handlerMap;

        public IEnumerable<Widget> Widgets
        {
            get { return Layout.Widgets; }
        }

        public IEnumerable<Widget> NamedWidgets
        {
            get { return Widgets.Where(x => !String.IsNullOrEmpty(x.Name)); }
        }

        public IEnumerable<Widget> RootWidgets
        {
            get { return Layout.RootWidgets; }
        }

        /// <summary>
        /// The layout currently shown by the user interface
        /// </summary>
        public Layout Layout
        {
            get { return layout; }
            set { layout = value; }
        }

        /// <summary>
        /// Whether or not this user interface is rendered and updated
        /// </summary>
        public bool Enabled
        {
            get { return this.enabled; }
            set { this.enabled = value; }
        }

        /// <summary>
        /// The render layer of this user interface.  Higher numbers appear on "top" of lower ones
        /// </summary>
        public int Layer
        {
            get { return layer; }
            set { layer = value; }
        }

        /// <summary>
        /// Works on a clone so the source asset is never modified; the widgets are cloned
        /// recursively because instantiating the layout alone would still hold the source's widget
        /// objects.
        /// </summary>
        public void LoadLayout(Layout l)
        {
            // Handlers recorded for an earlier layout are taken off its widgets before the map is
            // recreated.
            if (layout != null && handlerMap != null)
            {
                layout.NamedWidgetAdded -= RegisterNewWidget;
                layout.NamedWidgetRemoved -= UnregisterWidget;
                foreach (var pair in handlerMap)
                    RemoveWidgetEventHandlers(pair.Key, pair.Value);
            }
            layout = UnityEngine.Object.Instantiate(l) as Layout;
            handlerMap = new Dictionary<Widget, List<HandlerInfo>>();

            if (layout != null)
            {
                // Clears what Instantiate copied before adding fresh clones, otherwise each root
                // would appear twice.
                layout.RemoveAllWidgets();

                // Subscribed before the roots are added, so the named widgets they bring are
                // wired too.
                layout.NamedWidgetAdded += RegisterNewWidget;
                layout.NamedWidgetRemoved += UnregisterWidget;

                foreach (var w in l.RootWidgets)
                    layout.AddRootWidget(w.CloneRecursively());

                foreach (var w in layout.RootWidgets)
                    w.ForceRecursiveUpdate();
            }
        }

        private void Awake()
        {
            // Added before loading so a failing load still leaves this instance registered;
            // OnDestroy takes it out again.
            interfaces.Add(this);

            if (SourceLayout != null)
            {
                LoadLayout(SourceLayout);
            }
            else
            {
                // Edge case, someone added this component to an object w/o setting up the source layout
                LoadLayout(ScriptableObject.CreateInstance<Layout>());
            }

            // Hack - the way the layout code works is that the root widget isn't automatically updated.
            if (layout != null)
                layout.Start();
        }

        private void RegisterNewWidget(Widget w)
        {
            // Guards against the same widget being reported twice, which would subscribe its
            // events twice and fire each handler twice.
            if (handlerMap.ContainsKey(w))
                return;

            handlerMap[w] = CreateWidgetEventHandlers(w);
        }

        private void UnregisterWidget(Widget w)
        {
            if (!handlerMap.ContainsKey(w))
                return;

            var inf = handlerMap[w];
            handlerMap.Remove(w);
            RemoveWidgetEventHandlers(w, inf);
        }

        private List<HandlerInfo> CreateWidgetEventHandlers(Widget w)
        {
            var handlerInfo = new List<HandlerInfo>();

            // Only events declared on the widget's own class are wired, not ones inherited from a
            // base class.
            var type = w.GetType();
            
            // Only register events on platforms that actually have events in the mono profile
            if (Application.platform != RuntimePlatform.IPhonePlayer)
            {
                var events = type.GetEvents().Where(e => e.DeclaringType == type);

                foreach (var evt in events)
                {
                    HandlerInfo inf = new HandlerInfo();
                    inf.Widget = w;
                    inf.Event = evt;
                    inf.UI = this;

                    var eventHandlerType = evt.EventHandlerType;
                    MethodInfo eventInvokeMethod = eventHandlerType.GetMethod("Invoke");
                    ParameterInfo[] eventInvokeParams = eventInvokeMethod.GetParameters();

                    // HandlerInfo is a struct, so the broadcaster receives a copy made before
                    // Handler is set.
                    var broadcaster = new WidgetEventBroadcaster() { Handler = inf };

                    // Only events with zero or one parameter can be forwarded, since SendMessage
                    // carries at most one argument; others are skipped.
                    if (eventInvokeParams.Length == 0)
                    {
                        inf.Handler = Delegate.CreateDelegate(eventHandlerType, broadcaster, "Go0");
                    }
                    else if (eventInvokeParams.Length == 1)
                    {
                        var paramType = eventInvokeParams[0].ParameterType;
                        var genericMethod = typeof(WidgetEventBroadcaster).GetMethod("Go1");
                        var specificMethod = genericMethod.MakeGenericMethod(new[] { paramType });
                        inf.Handler = Delegate.CreateDelegate(eventHandlerType, broadcaster, specificMethod);
                    }
                    else
                    {
                        continue;
                    }

                    evt.AddEventHandler(w, inf.Handler);
                    handlerInfo.Add(inf);
                }
            }

            return handlerInfo;
        }

        private static void RemoveWidgetEventHandlers(Widget w, IEnumerable<HandlerInfo> h)
        {
            foreach (var info in h)
            {
                info.Event.RemoveEventHandler(w, info.Handler);
            }
        }

        private void Start()
        {
            // Another hack.
            if (layout != null)
                layout.Start();
        }

        private void Update()
        {
            if(layout != null)
                layout.Update();
        }

        private void OnGUI()
        {
            if (layout != null)
                layout.OnGUI(layer);
        }

        private void OnDestroy()
        {
            if (layout != null)
                layout.OnDestroy();
            interfaces.Remove(this);
        }

        /// <summary>
        /// True if any enabled, active interface reports that the mouse is over a widget that
        /// blocks input.
        /// </summary>
        public static bool ContainsMouse()
        {
            foreach (var ui in interfaces)
            {
                if (ui.enabled && ui.gameObject.active && ui.layout != null && ui.layout.BlocksMouse())
                {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Same test as ContainsMouse for an arbitrary point; the point must use the coordinates
        /// the layout's BlocksPoint expects.
        /// </summary>
        public static bool ContainsPoint(Vector2 point)
        {
            foreach (var ui in interfaces)
            {
                if (ui.enabled && ui.gameObject.active && ui.layout != null && ui.layout.BlocksPoint(point))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Flips Input's bottom-left origin to the top-left origin GUI uses: on a 768 high screen,
        /// mouse y 100 becomes 668.
        /// </summary>
        public static Vector2 GetMousePosition()
        {
            Vector2 pos = Input.mousePosition;

            pos.y = Screen.height - pos.y;

            return pos;
        }

        /// <summary>
        /// Gets a widget with the specified name
        /// </summary>
        public Widget GetWidget(string name)
        {
            return Layout.GetWidget(name);
        }

        /// <summary>
        /// Gets a widget with the given name of the requested type
        /// </summary>
        public T GetWidget<T>(string name) where T : Widget
        {
            return Layout.GetWidget<T>(name);
        }
        
        /// <summary>
        /// Gets a widget with the specified name.  Throws if the widget is not found.
        /// </summary>
        public Widget GetWidget(string name, bool throwNotFound)
        {
            return Layout.GetWidget(name, throwNotFound);
        }

        /// <summary>
        /// Gets a widget with the given name of the requested type.  Throws if the widget is not found.
        /// </summary>
        public T GetWidget<T>(string name, bool throwNotFound) where T : Widget
        {
            return Layout.GetWidget<T>(name, throwNotFound);
        }

        /// <summary>
        /// Gets a sequence of widgets matching the given regex
        /// </summary>
        public IEnumerable<Widget> GetWidgets(string pattern)
        {
            return Layout.GetWidgets(pattern);
        }

        /// <summary>
        /// Returns 2 only at exactly 2048x1536, any other resolution gives 1.
        /// </summary>
        public static int GetUIScale()
        {
            if (Screen.width == 2048 && Screen.height == 1536)
                return 2;
            else
                return 1;
        }
    }
}
