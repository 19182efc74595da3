// Stand-in for the Unity engine (UnityEngine): Object, GameObject, Component and Behaviour.
// Objects keep Unity's rules: a destroyed object equals null and is false; Destroy waits for the
// end of the frame; components are found by assignable type, null when absent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        /// <summary>A component's name is its GameObject's name.</summary>
        public string name
        {
            get => this is Component c ? c.go.objectName : objectName;
            set { if (this is Component c) c.go.objectName = value; else objectName = value; }
        }

        /// <summary>Deferred to the end of the frame; a GameObject takes its children and components with it.</summary>
        public static void Destroy(Object obj) { if (obj != null) Engine.pendingDestroy.Add(obj); }

        /// <summary>Marks the object; it survives a scene load while it is a root object.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.go;
            if (go != null) go.kept = true;
        }

        /// <summary>Clones a whole GameObject (a component or Transform clones its GameObject and answers its copy).</summary>
        public static Object Instantiate(Object original) => Cloner.Clone(original);

        /// <summary>The first component of that type on an active object, or null.</summary>
        public static Object FindObjectOfType(Type type) =>
            Engine.ActiveObjects().SelectMany(g => g.components).FirstOrDefault(type.IsInstanceOfType);

        internal Object ShallowCopy() => (Object)MemberwiseClone();

        public static bool operator ==(Object x, Object y)
        {
            if (x is null) return y is null || y.destroyed;
            if (y is null) return x.destroyed;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object o) => o is Object other ? this == other : o is null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, kept;
        readonly Transform tr;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null) { }

        /// <summary>A new object under parent, or a root object of the loaded scene.</summary>
        internal GameObject(string name, Transform parent)
        {
            this.name = name;
            tr = new Transform { go = this };
            components.Add(tr);
            tr.up = parent;
            if (parent is null) Engine.roots.Add(this); else parent.children.Add(tr);
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (tr.up is null || tr.up.go.activeInHierarchy);

        /// <summary>Awake (first time) and OnEnable on activation, OnDisable on deactivation, for the whole hierarchy.</summary>
        public void SetActive(bool value)
        {
            if (destroyed || active == value) return;
            active = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Adds the [RequireComponent] types first when missing; Awake/OnEnable run at once on an active object.</summary>
        internal Component AddComponent(Type type)
        {
            if (destroyed || type.IsAbstract || type == typeof(Transform) || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("AddComponent: cannot add " + type + " to " + name);
                return null;
            }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (r.m_Type0 != null && !r.m_Type0.IsAbstract && GetComponent(r.m_Type0) is null) AddComponent(r.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            Engine.Register(c);
            if (c is MonoBehaviour mb) Engine.Sync(mb);
            return c;
        }

        public T GetComponent<T>() { foreach (var c in components) if (c is T t) return t; return default; }
        internal Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        /// <summary>This object first (whatever its state), then its active descendants, depth first.</summary>
        public T GetComponentInChildren<T>()
        {
            var found = new List<T>();
            Collect(this, false, found, true);
            return found.Count > 0 ? found[0] : default;
        }

        /// <summary>This object, then its parents.</summary>
        internal T GetComponentInParent<T>()
        {
            for (var t = tr; t != null; t = t.parent) { var c = t.go.GetComponent<T>(); if (c != null) return c; }
            return default;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found, false);
            return found.ToArray();
        }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            Collect(this, includeInactive, results, false);
        }

        static bool Collect<T>(GameObject g, bool includeInactive, List<T> into, bool first)
        {
            foreach (var c in g.components)
                if (c is T t) { into.Add(t); if (first) return true; }
            foreach (var child in g.tr.children)
                if ((includeInactive || child.go.active) && Collect(child.go, includeInactive, into, first)) return true;
            return false;
        }

        public bool CompareTag(string tag) => this.tag == tag;

        /// <summary>An active object by name, or by a '/' path (a leading '/' starts at a root object).</summary>
        public static GameObject Find(string name)
        {
            var parts = name.Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return null;
            var starts = name.StartsWith("/") ? Engine.roots.Where(r => r.active && !r.destroyed) : Engine.ActiveObjects();
            foreach (var start in starts)
            {
                if (start.name != parts[0]) continue;
                var t = start.tr;
                for (int i = 1; i < parts.Length && t != null; i++)
                    t = t.children.FirstOrDefault(c => c.go.active && c.name == parts[i]);
                if (t != null) return t.go;
            }
            return null;
        }

        public static GameObject FindWithTag(string tag) => Engine.ActiveObjects().FirstOrDefault(g => g.tag == tag);
        public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public T GetComponent<T>() => go.GetComponent<T>();
        internal Component GetComponent(Type type) => go.GetComponent(type);
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        internal T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => go.GetComponentsInChildren(includeInactive, results);
        public bool CompareTag(string tag) => go.tag == tag;
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true;

        /// <summary>Toggling it on an active object sends OnEnable/OnDisable.</summary>
        public bool enabled
        {
            get => enabledField;
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                if (this is MonoBehaviour mb) Engine.Sync(mb);
            }
        }
    }
}
