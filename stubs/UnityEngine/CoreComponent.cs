// Stand-in for Unity's Component, Behaviour and MonoBehaviour (engine stand-in, not Unity's code): lifecycle state, lookups, messages, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, activeState, destroying;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return (object)go == null ? null : go.transform; } }
        public override string name { get { return (object)go == null ? base.name : go.name; } set { if ((object)go != null) go.name = value; else base.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }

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

        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public Component GetComponent(string type) { return go.GetComponent(type); }
        public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
        public T[] GetComponents<T>() where T : Component { return go.GetComponents<T>(); }
        public Component GetComponentInChildren(Type t) { return go.GetComponentInChildren(t); }
        public T GetComponentInChildren<T>() where T : Component { return go.GetComponentInChildren<T>(); }
        public Component[] GetComponentsInChildren(Type t, bool includeInactive) { return go.GetComponentsInChildren(t, includeInactive); }
        public T[] GetComponentsInChildren<T>() where T : Component { return go.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return go.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string methodName) { go.SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
        public void SendMessageUpwards(string methodName) { go.SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessageUpwards(string methodName, object value) { go.SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) { go.SendMessageUpwards(methodName, options); }
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { go.SendMessageUpwards(methodName, value, options); }
        public void BroadcastMessage(string methodName) { go.BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter) { go.BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { go.BroadcastMessage(methodName, options); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { go.BroadcastMessage(methodName, parameter, options); }

        // Hooks for the other parts of the stand-in.
        internal virtual void OnAttach() { }
        internal virtual void OnDetach() { }
        internal virtual void OnActivated(bool on) { }
        internal virtual void CopyFrom(Component src, Func<Object, Object> remap) { }

        // Brings the component's active state in line with its object (Awake, OnEnable/OnDisable, OnActivated).
        internal void Refresh()
        {
            if (destroyed || Scene.building > 0 || (object)go == null) return;
            var mb = this as MonoBehaviour;
            bool goActive = !go.destroyed && !go.isPrefab && !destroying && go.activeInHierarchy;
            if (goActive && !awoken)
            {
                awoken = true;
                if (mb != null)
                {
                    Scene.Call(mb, ScriptInfo.Of(mb.GetType()).Awake, null);
                    if (destroyed) return;
                    goActive = !go.destroyed && !go.isPrefab && !destroying && go.activeInHierarchy;
                }
            }
            if (mb != null && !goActive) mb.StopAllCoroutines();
            var b = this as Behaviour;
            bool want = goActive && (b == null || b.enabledFlag);
            if (want == activeState) return;
            activeState = want;
            OnActivated(want);
            if (mb != null && !go.isPrefab)
            {
                var info = ScriptInfo.Of(mb.GetType());
                Scene.Call(mb, want ? info.OnEnable : info.OnDisable, null);
                if (want && activeState && !mb.started) Scene.QueueStart(mb);
            }
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;
        public bool enabled
        {
            get { return enabledFlag; }
            set { if (enabledFlag == value) return; enabledFlag = value; Refresh(); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started, startQueued;

        public MonoBehaviour() { }

        public Coroutine StartCoroutine(IEnumerator routine) { return Scene.StartCoroutine(this, routine); }
        public Coroutine StartCoroutine_Auto(IEnumerator routine) { return Scene.StartCoroutine(this, routine); }
        public Coroutine StartCoroutine(string methodName) { return StartNamed(methodName, null, false); }
        public Coroutine StartCoroutine(string methodName, object value) { return StartNamed(methodName, value, true); }

        Coroutine StartNamed(string methodName, object value, bool hasArg)
        {
            var mi = Messages.Resolve(GetType(), methodName, value, hasArg);
            if (mi == null || !typeof(IEnumerator).IsAssignableFrom(mi.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            IEnumerator e;
            try { e = (IEnumerator)mi.Invoke(this, mi.GetParameters().Length == 1 ? new[] { value } : null); }
            catch (TargetInvocationException ex) { Scene.LogException(ex.InnerException ?? ex, this, methodName); return null; }
            return Scene.StartCoroutine(this, e);
        }

        public void StopAllCoroutines()
        {
            foreach (var co in Scene.coroutines) if (co.owner == (object)this) co.done = true;
        }

        public void Invoke(string methodName, float time) { Scene.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Scene.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { foreach (var inv in Scene.invokes) if (inv.owner == (object)this) inv.cancelled = true; }
    }

    // Engine callbacks a script type declares (any accessibility, base classes included).
    internal sealed class ScriptInfo
    {
        internal MethodInfo Awake, Start, Update, LateUpdate, FixedUpdate, OnGUI, OnEnable, OnDisable, OnDestroy;
        static readonly Dictionary<Type, ScriptInfo> cache = new Dictionary<Type, ScriptInfo>();

        internal static ScriptInfo Of(Type t)
        {
            ScriptInfo s;
            if (cache.TryGetValue(t, out s)) return s;
            s = new ScriptInfo
            {
                Awake = Find(t, "Awake"), Start = Find(t, "Start"), Update = Find(t, "Update"), LateUpdate = Find(t, "LateUpdate"),
                FixedUpdate = Find(t, "FixedUpdate"), OnGUI = Find(t, "OnGUI"), OnEnable = Find(t, "OnEnable"),
                OnDisable = Find(t, "OnDisable"), OnDestroy = Find(t, "OnDestroy")
            };
            cache[t] = s;
            return s;
        }

        internal static MethodInfo Find(Type t, string name)
        {
            for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var mi = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (mi != null) return mi;
            }
            return null;
        }
    }
}
