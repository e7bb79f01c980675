// Stand-in for Unity's engine (UnityEngine): objects, game objects, components and the
// messages the engine sends them. Only what the project's code, tests and example call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2 }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type RequiredType;
        public RequireComponent(Type requiredComponent) { RequiredType = requiredComponent; }
    }

    /// <summary>
    /// No equality operator is defined, so a destroyed object stays non-null here, while Unity's
    /// Object compares equal to null once destroyed.
    /// </summary>
    public class Object
    {
        private string objectName = "";

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value ?? ""; }
        }

        public HideFlags hideFlags { get; set; }

        /// <summary>
        /// Copies the serialized fields (public, or marked SerializeField) into a new object of the
        /// same type; the other fields keep their initial values.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            // For a GameObject this runs its public constructor, giving only a fresh Transform and
            // no copied components or children; for a component no game object is made. Unity
            // clones the whole game object in both cases.
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            for (var t = original.GetType(); t != typeof(Object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsPublic && f.GetCustomAttributes(typeof(SerializeField), true).Length == 0) continue;
                    if (f.FieldType.IsSubclassOf(typeof(Delegate))) continue;
                    var value = f.GetValue(original);
                    var list = value as IList;
                    // Arrays and list items are shared with the original, whereas Unity's
                    // serialized copy gives the clone its own.
                    if (list != null && !(value is Array))
                    {
                        var newList = (IList)Activator.CreateInstance(value.GetType());
                        foreach (var item in list) newList.Add(item);
                        value = newList;
                    }
                    f.SetValue(copy, value);
                }
            }
            copy.objectName = original.objectName + "(Clone)";
            // Unity also calls Awake on the copy; this stub sends only OnEnable.
            Messages.Invoke(copy, "OnEnable");
            return copy;
        }

        /// <summary>Finds a live component or game object of the type.</summary>
        public static Object FindObjectOfType(Type type)
        {
            foreach (var go in GameObject.All.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) return go;
                foreach (var c in go.components)
                    if (type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        /// <summary>The engine waits for the frame's end; here it happens at once.</summary>
        public static void Destroy(Object obj) { DestroyImmediate(obj); }

        public static void DestroyImmediate(Object obj)
        {
            var go = obj as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform.Cast<Transform>().ToArray())
                    DestroyImmediate(child.gameObject);
                go.transform.parent = null;
                foreach (var component in go.components.Skip(1).ToArray()) DestroyImmediate(component);
                go.activeSelfFlag = false;
                GameObject.All.Remove(go);
            }
            // A Transform is removed like any other component here, which Unity refuses to do; the
            // game object's transform property then casts whichever component comes first.
            var c = obj as Component;
            // Unity sends OnDisable before OnDestroy to an enabled behaviour; this stub sends only
            // OnDestroy.
            if (c != null && c.gameObject.components.Remove(c) && c is MonoBehaviour && c.Awoken)
                Messages.Invoke(c, "OnDestroy");
        }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            var o = (ScriptableObject)Activator.CreateInstance(type, true);
            // Unity calls Awake before OnEnable on a new instance; this stub skips Awake.
            Messages.Invoke(o, "OnEnable");
            return o;
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }
    }

    /// <summary>Finds and calls the methods the engine calls by name (Awake, Start, OnEnable...).</summary>
    internal static class Messages
    {
        public static MethodInfo Find(Type type, string name, object arg, bool withArg)
        {
            for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 0) return m;
                    if (withArg && ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg)))
                        return m;
                }
            }
            return null;
        }

        public static bool Invoke(object target, string name, object arg = null, bool withArg = false)
        {
            var m = Find(target.GetType(), name, arg, withArg);
            if (m == null) return false;
            try
            {
                m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                // The exception goes on to the caller, so one throwing Update ends the frame;
                // Unity logs exceptions from its message calls and carries on.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            return true;
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> All = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            All.Add(this);
            AddComponent<Transform>();
        }

        public Transform transform { get { return (Transform)components[0]; } }

        public bool activeSelf { get { return activeSelfFlag; } }

        public bool activeInHierarchy
        {
            get { return activeSelfFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public bool active
        {
            get { return activeSelfFlag; }
            set { SetActive(value); }
        }

        public void SetActive(bool value)
        {
            activeSelfFlag = value;
            // Only pending Awake calls run; Unity also sends OnEnable on activation and OnDisable
            // on deactivation.
            if (activeInHierarchy) AwakePending();
        }

        public void SetActiveRecursively(bool state)
        {
            activeSelfFlag = state;
            foreach (Transform child in transform) child.gameObject.SetActiveRecursively(state);
            if (activeInHierarchy) AwakePending();
        }

        private void AwakePending()
        {
            foreach (var c in components.ToArray())
                c.AwakeOnce();
            foreach (Transform child in transform)
                if (child.gameObject.activeInHierarchy) child.gameObject.AwakePending();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.RequiredType) == null) AddComponent(r.RequiredType);
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            // Unity follows Awake with OnEnable for an enabled behaviour; this stub calls only
            // Awake.
            if (activeInHierarchy) c.AwakeOnce();
            return c;
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(type.IsInstanceOfType);
        }

        public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }

        public T[] GetComponentsInChildren<T>() where T : class
        {
            var found = new List<T>();
            if (!activeInHierarchy) return found.ToArray();
            found.AddRange(components.OfType<T>());
            foreach (Transform child in transform)
                found.AddRange(child.gameObject.GetComponentsInChildren<T>());
            return found.ToArray();
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver, false); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options, false); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver, true); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { SendMessage(methodName, value, options, true); }

        private void SendMessage(string methodName, object value, SendMessageOptions options, bool withArg)
        {
            if (!activeInHierarchy) return;
            bool received = false;
            foreach (var c in components.OfType<MonoBehaviour>().ToArray())
                received |= Messages.Invoke(c, methodName, value, withArg);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.Log("SendMessage " + methodName + " has no receiver!");
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        private bool awoken;

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        internal void AwakeOnce()
        {
            if (awoken) return;
            awoken = true;
            Messages.Invoke(this, "Awake");
        }

        internal bool Awoken { get { return awoken; } }

        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>() where T : class { return gameObject.GetComponentsInChildren<T>(); }
        public void SendMessage(string methodName, SendMessageOptions options) { gameObject.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObject.SendMessage(methodName, value, options); }
    }

    public class Behaviour : Component
    {
        private bool enabledFlag = true;
        /// <summary>
        /// A plain flag: Unity sends OnEnable or OnDisable when it changes, and this stub sends
        /// neither.
        /// </summary>
        public bool enabled { get { return enabledFlag; } set { enabledFlag = value; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal int guiDepth;
    }

    public class Transform : Component, IEnumerable
    {
        private Transform parentTransform;
        private readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        /// <summary>Re-parenting keeps the world position and rotation, as in the engine.</summary>
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                var p = position;
                var r = rotation;
                if (parentTransform != null) parentTransform.children.Remove(this);
                parentTransform = value;
                if (value != null) value.children.Add(this);
                position = p;
                rotation = r;
            }
        }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        private Vector3 LossyScale()
        {
            var s = parentTransform == null ? Vector3.one : parentTransform.LossyScale();
            return Vector3.Scale(s, localScale);
        }

        public Vector3 position
        {
            get
            {
                if (parentTransform == null) return localPosition;
                return parentTransform.position + parentTransform.rotation * Vector3.Scale(parentTransform.LossyScale(), localPosition);
            }
            set
            {
                if (parentTransform == null) { localPosition = value; return; }
                var s = parentTransform.LossyScale();
                var v = Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
                localPosition = new Vector3(v.x / s.x, v.y / s.y, v.z / s.z);
            }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }
    }
}
