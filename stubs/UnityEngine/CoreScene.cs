// Stand-in for Unity's scene runtime (engine stand-in, not Unity's code): object registry, lifecycle, frame phases,
// destroy, instantiate, coroutines, invokes and message delivery.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Keeps every GameObject in one registry and drives them frame by frame. Frame advances time,
    /// runs pending Starts, repeats FixedUpdate and a physics step while the fixed accumulator
    /// allows, then runs Update, coroutines, invokes, LateUpdate and OnGUI, and ends with queued
    /// destroys and any requested level load. Script methods go through Call, which logs exceptions
    /// and starts a coroutine from any IEnumerator a method returns. Destroy and Instantiate walk
    /// the Transform tree, and Serial fills and deep-copies script fields, remapping source objects
    /// to their clones.
    /// </summary>
    internal static class Scene
    {
        internal static List<GameObject> all = new List<GameObject>();
        internal static int building;
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<InvokeEntry> invokes = new List<InvokeEntry>();
        internal static List<MonoBehaviour> pendingStarts = new List<MonoBehaviour>();
        internal static List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        internal static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string pendingLevel;
        internal static float fixedAccum;
        const float Eps = 1e-4f;

        internal sealed class InvokeEntry
        {
            internal MonoBehaviour owner; internal string name; internal float due, repeat; internal bool cancelled;
        }

        internal static void Register(GameObject go) { all.Add(go); }

        internal static IEnumerable<GameObject> Live()
        {
            var l = new List<GameObject>(all.Count);
            foreach (var go in all) if (!go.destroyed && !go.isPrefab) l.Add(go);
            return l;
        }

        internal static IEnumerable<T> LiveComponents<T>() where T : class
        {
            var l = new List<T>();
            foreach (var go in all)
            {
                if (go.destroyed || go.isPrefab || !go.activeInHierarchy) continue;
                foreach (var c in go.components) { var t = c as T; if (t != null && !c.destroyed) l.Add(t); }
            }
            return l;
        }

        internal static void RefreshTree(GameObject go)
        {
            foreach (var c in go.components.ToArray()) c.Refresh();
            foreach (var ch in go.transform.children.ToArray()) RefreshTree(ch.go);
        }

        internal static void Wipe()
        {
            foreach (var go in all) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
            all.Clear(); coroutines.Clear(); invokes.Clear(); pendingStarts.Clear(); destroyQueue.Clear(); scenes.Clear();
            pendingLevel = null; building = 0; fixedAccum = 0;
        }

        // ---- scene building and loading ----
        internal static void Build(Action build)
        {
            building++;
            try { if (build != null) build(); }
            finally { building--; }
            if (building == 0) foreach (var go in all.ToArray()) if (!go.destroyed && !go.isPrefab) RefreshTree(go);
        }

        internal static void ClearForLoad()
        {
            foreach (var go in all.ToArray())
                if (!go.destroyed && !go.isPrefab && (object)go.transform.parentT == null && !go.dontDestroy) DestroyNow(go);
            all.RemoveAll(g => g.destroyed);
        }

        internal static void LoadNow(string name, Action build)
        {
            ClearForLoad();
            RenderSettings.InternalReset(); // the render settings belong to the scene
            Application.loadedLevelName = name;
            Time.timeSinceLevelLoad = 0f;
            Build(build);
        }

        // ---- calls into scripts ----
        internal static object Call(MonoBehaviour mb, MethodInfo mi, object[] args)
        {
            if (mi == null) return null;
            object r;
            if (args == null)
            {
                var f = Compiled(mi);
                try { r = f(mb); }
                catch (Exception ex) { LogException(ex, mb, mi.Name); return null; }
            }
            else
            {
                try { r = mi.Invoke(mb, args); }
                catch (TargetInvocationException ex) { LogException(ex.InnerException ?? ex, mb, mi.Name); return null; }
            }
            var e = r as IEnumerator;
            if (e != null) StartCoroutine(mb, e);
            return r;
        }

        static readonly Dictionary<MethodInfo, Func<MonoBehaviour, object>> compiled = new Dictionary<MethodInfo, Func<MonoBehaviour, object>>();
        static Func<MonoBehaviour, object> Compiled(MethodInfo mi)
        {
            Func<MonoBehaviour, object> f;
            if (compiled.TryGetValue(mi, out f)) return f;
            var p = System.Linq.Expressions.Expression.Parameter(typeof(MonoBehaviour), "mb");
            System.Linq.Expressions.Expression call = System.Linq.Expressions.Expression.Call(System.Linq.Expressions.Expression.Convert(p, mi.DeclaringType), mi);
            call = mi.ReturnType == typeof(void)
                ? (System.Linq.Expressions.Expression)System.Linq.Expressions.Expression.Block(call, System.Linq.Expressions.Expression.Constant(null))
                : System.Linq.Expressions.Expression.Convert(call, typeof(object));
            f = System.Linq.Expressions.Expression.Lambda<Func<MonoBehaviour, object>>(call, p).Compile();
            compiled[mi] = f;
            return f;
        }

        /// <summary>
        /// Reports only the exception type, its message and the script and method names through
        /// Debug.LogError, with no stack trace; Unity logs an uncaught script exception in full,
        /// stack trace included.
        /// </summary>
        internal static void LogException(Exception ex, Object where, string method)
        {
            Debug.LogError(ex.GetType().Name + ": " + ex.Message + " (in " + (where == null ? "?" : where.GetType().Name) + "." + method + ")");
        }

        internal static void QueueStart(MonoBehaviour mb)
        {
            if (mb.startQueued) return;
            mb.startQueued = true;
            pendingStarts.Add(mb);
        }

        internal static void RunPendingStarts()
        {
            while (pendingStarts.Count > 0)
            {
                var list = pendingStarts.ToArray();
                pendingStarts.Clear();
                foreach (var mb in list)
                {
                    mb.startQueued = false;
                    if (mb.destroyed || mb.started || !mb.activeState) continue;
                    mb.started = true;
                    Call(mb, ScriptInfo.Of(mb.GetType()).Start, null);
                }
            }
        }

        static List<MonoBehaviour> Running()
        {
            var l = new List<MonoBehaviour>();
            foreach (var go in all)
            {
                if (go.destroyed || go.isPrefab) continue;
                foreach (var c in go.components) { var mb = c as MonoBehaviour; if (mb != null && mb.activeState) l.Add(mb); }
            }
            return l;
        }

        internal static void RunPhase(int phase)
        {
            foreach (var mb in Running())
            {
                if (mb.destroyed || !mb.activeState || !mb.started) continue;
                var info = ScriptInfo.Of(mb.GetType());
                var mi = phase == 0 ? info.FixedUpdate : phase == 1 ? info.Update : phase == 2 ? info.LateUpdate : info.OnGUI;
                if (mi != null) Call(mb, mi, null);
            }
        }

        // ---- one frame ----
        internal static void Frame(float step)
        {
            Time.deltaTime = step * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.timeSinceLevelLoad += Time.deltaTime;
            RunPendingStarts();
            float fdt = Time.fixedDeltaTime;
            if (fdt > 0f)
            {
                fixedAccum += Time.deltaTime;
                float frameDt = Time.deltaTime;
                // Nothing caps the number of fixed steps, so one long frame runs them all: a step
                // of 0.5 with fixedDeltaTime 0.02 and timeScale 1 gives about 25 FixedUpdate
                // calls. Unity limits the time one frame can feed to fixed steps through
                // Time.maximumDeltaTime.
                while (fixedAccum >= fdt - Eps * 0.1f)
                {
                    fixedAccum -= fdt;
                    Time.deltaTime = fdt;
                    RunPhase(0);
                    Physics.InternalStep(fdt);
                }
                Time.deltaTime = frameDt;
            }
            RunPendingStarts();
            RunPhase(1);
            RunCoroutines();
            RunInvokes();
            RunPhase(2);
            MediaClock.Advance(Time.deltaTime);
            GUI.InternalBeginFrame();
            RunPhase(3);
            GUI.InternalEndFrame();
            RunDestroys();
            if (pendingLevel != null)
            {
                var name = pendingLevel;
                pendingLevel = null;
                Action b;
                // A level name with no registered builder is dropped with no message, whereas
                // Unity logs an error when asked to load a scene it cannot find.
                if (scenes.TryGetValue(name, out b)) LoadNow(name, b);
            }
            Input.EndFrame();
            Time.frameCount++;
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) return null;
            if (mb.destroyed || (object)mb.go == null || mb.go.destroyed || mb.go.isPrefab || !mb.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = mb, routine = routine };
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            if (co.done) return;
            if (co.owner.destroyed) { co.done = true; return; }
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception ex) { LogException(ex, co.owner, RoutineName(co.routine)); more = false; }
            co.lastFrame = Time.frameCount;
            co.waitUntil = 0f;
            co.waitFor = null;
            if (co.done) return;
            if (!more) { Finish(co); return; }
            var y = co.routine.Current;
            var w = y as WaitForSeconds;
            if (w != null) { co.waitUntil = Time.time + w.seconds; return; }
            var c = y as Coroutine;
            var e = y as IEnumerator;
            if (c == null && e != null) c = StartCoroutine(co.owner, e);
            if (c != null && !c.done) { co.waitFor = c; c.waiters.Add(co); }
        }

        static string RoutineName(IEnumerator e)
        {
            var n = e.GetType().Name;
            int a = n.IndexOf('<'), b = n.IndexOf('>');
            return a >= 0 && b > a ? n.Substring(a + 1, b - a - 1) : n;
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            var ws = co.waiters.ToArray();
            co.waiters.Clear();
            foreach (var w in ws) if (!w.done && w.waitFor == co) { w.waitFor = null; Advance(w); }
        }

        static void RunCoroutines()
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed) { co.done = true; continue; }
                // There is no activity check here, so a coroutine keeps advancing after its
                // GameObject is deactivated; Unity stops a MonoBehaviour's coroutines when its
                // GameObject is deactivated.
                if (co.waitFor != null || co.lastFrame >= Time.frameCount || Time.time + Eps < co.waitUntil) continue;
                Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---- invokes ----
        internal static void AddInvoke(MonoBehaviour mb, string name, float time, float repeat)
        {
            invokes.Add(new InvokeEntry { owner = mb, name = name, due = Time.time + time, repeat = repeat });
        }

        static void RunInvokes()
        {
            foreach (var inv in invokes.ToArray())
            {
                if (inv.cancelled) continue;
                if (inv.owner.destroyed) { inv.cancelled = true; continue; }
                if (Time.time + Eps < inv.due || !inv.owner.go.activeInHierarchy) continue;
                if (inv.repeat > 0f) inv.due += inv.repeat; else inv.cancelled = true;
                var mi = ScriptInfo.Find(inv.owner.GetType(), inv.name);
                if (mi == null) { Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.name + " couldn't be called."); inv.cancelled = true; continue; }
                Call(inv.owner, mi, null);
            }
            invokes.RemoveAll(i => i.cancelled);
        }

        // ---- destroy ----
        internal static void QueueDestroy(Object obj, float t)
        {
            if (Object.IsNull(obj)) return;
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        static void RunDestroys()
        {
            bool any = true;
            while (any)
            {
                any = false;
                var list = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var e in list)
                {
                    if (e.Value <= Time.time + Eps) { DestroyNow(e.Key); any = true; }
                    else destroyQueue.Add(e);
                }
            }
            all.RemoveAll(g => g.destroyed);
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            var go = obj as GameObject;
            if ((object)go != null) { DestroyGameObject(go); return; }
            var c = obj as Component;
            if ((object)c != null)
            {
                if (c is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
                if (c.destroying) return;
                c.destroying = true;
                c.Refresh();
                EndComponent(c);
                if ((object)c.go != null) c.go.components.Remove(c);
                return;
            }
            obj.destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            var tree = new List<GameObject>();
            Collect(go.transform, tree);
            foreach (var g in tree) foreach (var c in g.components) c.destroying = true;
            foreach (var g in tree) foreach (var c in g.components.ToArray()) c.Refresh();
            foreach (var g in tree) foreach (var c in g.components.ToArray()) EndComponent(c);
            var p = go.transform.parentT;
            if ((object)p != null) p.children.Remove(go.transform);
            go.transform.parentT = null;
            foreach (var g in tree) g.destroyed = true;
        }

        static void Collect(Transform t, List<GameObject> into)
        {
            into.Add(t.go);
            foreach (var c in t.children) Collect(c, into);
        }

        static void EndComponent(Component c)
        {
            if (c.destroyed) return;
            var mb = c as MonoBehaviour;
            if (mb != null)
            {
                mb.StopAllCoroutines();
                mb.CancelInvoke();
                if (c.awoken && !c.go.isPrefab) Call(mb, ScriptInfo.Of(mb.GetType()).OnDestroy, null);
            }
            c.OnDetach();
            c.destroyed = true;
        }

        // ---- instantiate ----
        internal static Object Instantiate(Object original, bool place, Vector3 position, Quaternion rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject;
            var srcComp = original as Component;
            if ((object)srcGo == null && (object)srcComp != null) srcGo = srcComp.go;
            if ((object)srcGo == null)
            {
                var copy = original.CloneRaw();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            var root = CopyTree(srcGo.transform, null, map, pairs);
            root.go.name = srcGo.name + "(Clone)";
            Func<Object, Object> remap = o => { Object n; return (object)o != null && map.TryGetValue(o, out n) ? n : o; };
            foreach (var pc in pairs)
            {
                var s = pc.Key; var d = pc.Value;
                var sb = s as Behaviour;
                if (sb != null) ((Behaviour)d).enabledFlag = sb.enabledFlag;
                if (d is MonoBehaviour)
                {
                    Serial.CopyFields(s, d, s.GetType(), typeof(MonoBehaviour), remap, 0);
                    Serial.Fill(d, d.GetType(), typeof(MonoBehaviour), 0);
                }
                else d.CopyFrom(s, remap);
            }
            var st = srcGo.transform;
            root.lp = place ? position : st.position;
            root.lr = place ? rotation : st.rotation;
            root.ls = st.lossyScale;
            if (building == 0) RefreshTree(root.go);
            return (object)srcComp != null ? map[srcComp] : root.go;
        }

        static Transform CopyTree(Transform src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var sg = src.go;
            var g = new GameObject(sg.name);
            g.tag = sg.tag; g.layer = sg.layer; g.activeSelf = sg.activeSelf;
            var t = g.transform;
            t.lp = src.lp; t.lr = src.lr; t.ls = src.ls;
            if ((object)parent != null) { t.parentT = parent; parent.children.Add(t); }
            map[sg] = g; map[src] = t;
            foreach (var c in sg.components)
            {
                if (c is Transform || c.destroyed) continue;
                var d = (Component)Activator.CreateInstance(c.GetType(), true);
                d.go = g;
                g.components.Add(d);
                d.OnAttach();
                map[c] = d;
                pairs.Add(new KeyValuePair<Component, Component>(c, d));
            }
            foreach (var ch in src.children.ToArray()) CopyTree(ch, t, map, pairs);
            return t;
        }

        // ---- lookups ----
        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
        internal static Type FindComponentType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            Type found;
            if (typeCache.TryGetValue(name, out found)) return found;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException ex) { types = ex.Types; }
                foreach (var t in types)
                    if (t != null && t.Name == name && typeof(Component).IsAssignableFrom(t)) { found = t; break; }
                if (found != null) break;
            }
            if (found != null) typeCache[name] = found;
            return found;
        }
    }

    internal static class Messages
    {
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo[]> cache = new Dictionary<KeyValuePair<Type, string>, MethodInfo[]>();

        static MethodInfo[] Candidates(Type t, string method)
        {
            var key = new KeyValuePair<Type, string>(t, method);
            MethodInfo[] ms;
            if (cache.TryGetValue(key, out ms)) return ms;
            var l = new List<MethodInfo>();
            for (var bt = t; bt != null && bt != typeof(MonoBehaviour); bt = bt.BaseType)
                foreach (var mi in bt.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == method && !mi.IsGenericMethodDefinition && mi.GetParameters().Length <= 1) l.Add(mi);
            ms = l.ToArray();
            cache[key] = ms;
            return ms;
        }

        internal static MethodInfo Resolve(Type t, string method, object arg, bool hasArg)
        {
            if (method == null) return null;
            MethodInfo none = null;
            foreach (var mi in Candidates(t, method))
            {
                var ps = mi.GetParameters();
                if (ps.Length == 0) { if (none == null) none = mi; continue; }
                if (!hasArg) continue;
                var pt = ps[0].ParameterType;
                if (arg == null ? !pt.IsValueType : pt.IsInstanceOfType(arg)) return mi;
            }
            return none;
        }

        internal static bool Send(GameObject go, string method, object arg, bool hasArg)
        {
            if (Object.IsNull(go) || go.isPrefab || !go.activeInHierarchy) return false;
            bool any = false;
            foreach (var c in go.components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed) continue;
                var mi = Resolve(mb.GetType(), method, arg, hasArg);
                if (mi == null) continue;
                any = true;
                Scene.Call(mb, mi, mi.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            return any;
        }
    }

    // What the editor serializer would do for script fields: fill (AddComponent) and deep copy (Instantiate).
    internal static class Serial
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        static FieldInfo[] Fields(Type t, Type stop)
        {
            FieldInfo[] fs;
            if (fieldCache.TryGetValue(t, out fs)) return fs;
            var l = new List<FieldInfo>();
            for (var bt = t; bt != null && bt != stop && bt != typeof(object); bt = bt.BaseType)
                foreach (var f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral) continue;
                    bool serialized = f.IsPublic ? !f.IsDefined(typeof(NonSerializedAttribute), false) : HasSerializeField(f);
                    if (serialized) l.Add(f);
                }
            fs = l.ToArray();
            fieldCache[t] = fs;
            return fs;
        }

        static bool HasSerializeField(FieldInfo f)
        {
            foreach (var a in f.GetCustomAttributes(false)) if (a.GetType().Name == "SerializeField") return true;
            return false;
        }

        static bool IsUserSerializable(Type t)
        {
            return !t.IsPrimitive && !t.IsEnum && !t.IsAbstract && !t.IsInterface && !t.IsGenericType && !t.IsArray
                && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t)
                && (t.Namespace == null || (!t.Namespace.StartsWith("System") && !t.Namespace.StartsWith("UnityEngine")));
        }

        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        static bool CanHold(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsUserSerializable(t)
                || (t.IsValueType && t.Namespace == "UnityEngine") || (t.IsClass && t.Namespace == "UnityEngine");
        }

        static object NewInstance(Type t)
        {
            if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
        }

        internal static void Fill(object obj, Type t, Type stop, int depth)
        {
            if (depth > 7) return;
            foreach (var f in Fields(t, stop))
            {
                var ft = f.FieldType;
                var v = f.GetValue(obj);
                if (typeof(Object).IsAssignableFrom(ft)) continue;
                if (ft.IsArray && ft.GetArrayRank() == 1 && CanHold(ft.GetElementType()))
                {
                    var et = ft.GetElementType();
                    if (v == null) { f.SetValue(obj, Array.CreateInstance(et, 0)); continue; }
                    if (IsUserSerializable(et))
                    {
                        var arr = (Array)v;
                        for (int i = 0; i < arr.Length; i++)
                        {
                            var e = arr.GetValue(i);
                            if (e == null) { if (et.IsValueType) continue; e = NewInstance(et); }
                            Fill(e, et, typeof(object), depth + 1);
                            arr.SetValue(e, i);
                        }
                    }
                }
                else if (IsList(ft) && CanHold(ft.GetGenericArguments()[0]))
                {
                    if (v == null) f.SetValue(obj, Activator.CreateInstance(ft));
                }
                else if (IsUserSerializable(ft))
                {
                    if (v == null) v = NewInstance(ft);
                    Fill(v, ft, typeof(object), depth + 1);
                    f.SetValue(obj, v);
                }
            }
        }

        internal static void CopyFields(object src, object dst, Type t, Type stop, Func<Object, Object> remap, int depth)
        {
            foreach (var f in Fields(t, stop))
            {
                object v;
                if (Copy(f.GetValue(src), f.FieldType, remap, depth, out v)) f.SetValue(dst, v);
            }
        }

        static bool Copy(object v, Type ft, Func<Object, Object> remap, int depth, out object result)
        {
            result = null;
            if (typeof(Object).IsAssignableFrom(ft)) { result = remap((Object)v); return true; }
            if (ft.IsPrimitive || ft.IsEnum || ft == typeof(string)) { result = v; return true; }
            if (ft.IsArray)
            {
                var et = ft.GetElementType();
                if (ft.GetArrayRank() != 1 || !CanHold(et)) return false;
                if (v == null) return true;
                var sa = (Array)v;
                var da = Array.CreateInstance(et, sa.Length);
                for (int i = 0; i < sa.Length; i++) { object e; if (Copy(sa.GetValue(i), et, remap, depth, out e)) da.SetValue(e, i); }
                result = da;
                return true;
            }
            if (IsList(ft))
            {
                var et = ft.GetGenericArguments()[0];
                if (!CanHold(et)) return false;
                if (v == null) return true;
                var dl = (IList)Activator.CreateInstance(ft);
                foreach (var e in (IList)v) { object ce; Copy(e, et, remap, depth, out ce); dl.Add(ce); }
                result = dl;
                return true;
            }
            if (IsUserSerializable(ft))
            {
                if (v == null || depth > 7) return true;
                var n = NewInstance(ft);
                CopyFields(v, n, ft, typeof(object), remap, depth + 1);
                result = n;
                return true;
            }
            if (ft.Namespace == "UnityEngine" && (ft.IsValueType || ft.IsClass)) { result = v; return true; }
            return false;
        }
    }
}
