// Stand-in for Unity's GameObject (engine stand-in, not Unity's code): components, activity, lookups and messages.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Holds a name, tag, layer, active flag and a component list whose first entry is the
    /// Transform made in the constructor, and registers each new object with Scene; component
    /// lookups, AddComponent, the three message kinds and the static finders all walk that list or
    /// the Transform tree, skipping destroyed components, and the static finders also skip objects
    /// that are inactive in the hierarchy.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool activeSelf = true, isPrefab, dontDestroy;
        readonly Transform tr;
        string tagName = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            tr = new Transform();
            tr.go = this;
            components.Add(tr);
            Scene.Register(this);
        }

        public Transform transform { get { return tr; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any non-empty string is stored as the tag, and null or empty becomes "Untagged"; Unity
        /// instead throws when the tag is not defined in its tag manager.
        /// </summary>
        public string tag { get { return tagName; } set { tagName = string.IsNullOrEmpty(value) ? "Untagged" : value; } }
        public int layer { get; set; }

        internal bool activeInHierarchy
        {
            get
            {
                for (var t = tr; (object)t != null; t = t.parentT) if (!t.go.activeSelf) return false;
                return true;
            }
        }

        public bool active
        {
            get { return activeSelf; }
            set { if (activeSelf == value) return; activeSelf = value; Scene.RefreshTree(this); }
        }

        public void SetActiveRecursively(bool state)
        {
            SetFlagTree(tr, state);
            Scene.RefreshTree(this);
        }
        static void SetFlagTree(Transform t, bool state)
        {
            t.go.activeSelf = state;
            foreach (var c in t.children.ToArray()) SetFlagTree(c, state);
        }

        public Animation animation { get { return GetComponent<Animation>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Light light { get { return GetComponent<Light>(); } }
        public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
        public GUIText guiText { get { return GetComponent<GUIText>(); } }
        public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(string className)
        {
            var t = Scene.FindComponentType(className);
            if (t == null) { Debug.LogError("AddComponent: class '" + className + "' not found"); return null; }
            return AddComponent(t);
        }
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return tr;
            if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent: '" + componentType.Name + "' is not a component that can be added");
                return null;
            }
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (rt != null && !rt.IsAbstract && GetComponent(rt) == null) AddComponent(rt);
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour) Serial.Fill(c, componentType, typeof(MonoBehaviour), 0);
            c.OnAttach();
            c.Refresh();
            return c;
        }

        public Component GetComponent(Type type)
        {
            if (type == null) return null;
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            if (string.IsNullOrEmpty(type)) return null;
            foreach (var c in components)
            {
                if (c.destroyed) continue;
                for (var t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                    if (t.Name == type) return c;
            }
            return null;
        }
        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
        public T[] GetComponents<T>() where T : Component
        {
            var l = new List<T>();
            foreach (var c in components) if (!c.destroyed && c is T) l.Add((T)c);
            return l.ToArray();
        }
        public Component GetComponentInChildren(Type type) { return FindInChildren(tr, type); }
        static Component FindInChildren(Transform t, Type type)
        {
            if (!t.go.activeInHierarchy) return null;
            var c = t.go.GetComponent(type);
            if (c != null) return c;
            foreach (var ch in t.children)
            {
                c = FindInChildren(ch, type);
                if (c != null) return c;
            }
            return null;
        }
        public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var l = new List<Component>();
            CollectInChildren(tr, type, includeInactive, l);
            var arr = Array.CreateInstance(type, l.Count);
            for (int i = 0; i < l.Count; i++) arr.SetValue(l[i], i);
            return (Component[])arr;
        }
        public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            var l = new List<Component>();
            CollectInChildren(tr, typeof(T), includeInactive, l);
            var arr = new T[l.Count];
            for (int i = 0; i < l.Count; i++) arr[i] = (T)l[i];
            return arr;
        }
        static void CollectInChildren(Transform t, Type type, bool includeInactive, List<Component> into)
        {
            if (!includeInactive && !t.go.activeInHierarchy) return;
            foreach (var c in t.go.components) if (!c.destroyed && type.IsInstanceOfType(c)) into.Add(c);
            foreach (var ch in t.children) CollectInChildren(ch, type, includeInactive, into);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { Deliver(methodName, null, false, options, 0); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { Deliver(methodName, value, true, options, 0); }
        public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) { Deliver(methodName, null, false, options, 1); }
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { Deliver(methodName, value, true, options, 1); }
        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { Deliver(methodName, null, false, options, 2); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { Deliver(methodName, parameter, true, options, 2); }

        // mode 0: this object; 1: this and its ancestors; 2: this and its descendants.
        void Deliver(string method, object arg, bool hasArg, SendMessageOptions options, int mode)
        {
            bool got = false;
            if (mode == 0) got = Messages.Send(this, method, arg, hasArg);
            else if (mode == 1) for (var t = tr; (object)t != null; t = t.parentT) got |= Messages.Send(t.go, method, arg, hasArg);
            else got = SendDown(tr, method, arg, hasArg);
            if (!got && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + method + " has no receiver! (" + name + ")");
        }
        static bool SendDown(Transform t, string method, object arg, bool hasArg)
        {
            bool got = Messages.Send(t.go, method, arg, hasArg);
            foreach (var c in t.children.ToArray()) got |= SendDown(c, method, arg, hasArg);
            return got;
        }

        public static GameObject Find(string name)
        {
            if (name == null) return null;
            int slash = name.IndexOf('/');
            if (slash >= 0)
            {
                var path = name.TrimStart('/');
                slash = path.IndexOf('/');
                var first = slash < 0 ? path : path.Substring(0, slash);
                foreach (var go in Scene.Live())
                {
                    if ((object)go.transform.parentT != null || go.name != first || !go.activeInHierarchy) continue;
                    if (slash < 0) return go;
                    var t = go.transform.Find(path.Substring(slash + 1));
                    if (t != null && t.go.activeInHierarchy) return t.go;
                }
                return null;
            }
            foreach (var go in Scene.Live()) if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }
        public static GameObject FindWithTag(string tag)
        {
            // A tag that is not defined just matches nothing here, so the result is null; Unity
            // throws for an undefined tag.
            foreach (var go in Scene.Live()) if (go.tagName == tag && go.activeInHierarchy) return go;
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var l = new List<GameObject>();
            // As in FindWithTag, an undefined tag gives an empty array here, where Unity throws.
            foreach (var go in Scene.Live()) if (go.tagName == tag && go.activeInHierarchy) l.Add(go);
            return l.ToArray();
        }
    }
}
