// Plain stand-in for the Unity engine: the frame driver, scenes, lifecycle messages, cloning and destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static string pendingLoad;
        internal static bool inFrame;
        // Bumped whenever objects' activation, hierarchy or components change; cached scene lists compare it.
        internal static int version;
        static List<MonoBehaviour> live;
        static int liveVersion = -1;
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
        static float fixedTime;
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }
        public static List<GameObject> Roots { get { return objects.FindAll(g => g.transform.parent == null && !g.prefab); } }
        public static GameObject Prefab(string name) { var g = new GameObject(name); g.prefab = true; return g; }

        public static void Reset()
        {
            foreach (var g in objects.ToArray()) if (g.transform.parent == null) DestroyNow(g);
            objects.Clear(); pendingDestroy.Clear(); version++; pendingLoad = null; inFrame = false; fixedTime = 0f;
            Time.time = Time.deltaTime = Time.realtimeSinceStartup = 0f; Time.frameCount = 0;
            Time.timeScale = 1f; Time.fixedDeltaTime = 0.02f;
            Input.Reset();
            Application.loadedLevelName = "";
        }

        public static void Step(float dt)
        {
            inFrame = true;
            Time.frameCount++;
            Time.deltaTime = dt * Time.timeScale; Time.time += Time.deltaTime; Time.realtimeSinceStartup += dt;
            foreach (var m in Live()) if (m.onEnabled && !m.started) { m.started = true; Call(m, "Start"); }
            if (Time.timeScale > 0f)
            {
                float frameDelta = Time.deltaTime;
                // Runs every accumulated fixed step with no cap, while Unity limits how much time
                // one frame catches up on through Time.maximumDeltaTime.
                for (fixedTime += frameDelta; fixedTime >= Time.fixedDeltaTime - 1e-5f; fixedTime -= Time.fixedDeltaTime)
                {
                    Time.deltaTime = Time.fixedDeltaTime;
                    Each("FixedUpdate");
                    Physics.Simulate(Time.fixedDeltaTime);
                }
                Time.deltaTime = frameDelta;
            }
            Each("Update");
            foreach (var c in Coroutines()) if (!c.endOfFrame && c.frame < Time.frameCount && (c.waitFor == null || c.waitFor.done) && Time.time >= c.until) Advance(c);
            Each("LateUpdate");
            foreach (var c in Coroutines()) if (c.endOfFrame) { c.endOfFrame = false; Advance(c); }
            var due = pendingDestroy.ToArray();
            pendingDestroy.Clear();
            foreach (var o in due) DestroyNow(o);
            Input.EndFrame();
            inFrame = false;
            if (pendingLoad != null) DoLoad();
        }

        internal static void DoLoad()
        {
            var name = pendingLoad; pendingLoad = null;
            foreach (var r in Roots) DestroyNow(r);
            pendingDestroy.RemoveAll(o => o.destroyed);
            Application.loadedLevelName = name;
            // A name that was never registered throws KeyNotFoundException here, after the old
            // roots are already destroyed, while Unity logs an error and does not load a level
            // missing from the build.
            scenes[name]();
        }

        // Scripts of the scene in creation order; a new list after every change, so callers may iterate while messages change the scene.
        static List<MonoBehaviour> Live()
        {
            if (liveVersion == version) return live;
            var l = new List<MonoBehaviour>();
            foreach (var g in objects) if (g.InScene) foreach (var c in g.components) if (c is MonoBehaviour m) l.Add(m);
            live = l; liveVersion = version;
            return l;
        }
        static void Each(string message)
        {
            foreach (var m in Live()) if (m.onEnabled && m.started && !m.destroyed) Call(m, message);
        }
        static List<Coroutine> Coroutines()
        {
            var l = new List<Coroutine>();
            foreach (var m in Live()) l.AddRange(m.coroutines);
            return l;
        }

        internal static List<GameObject> Subtree(GameObject g)
        {
            var l = new List<GameObject> { g };
            for (int i = 0; i < l.Count; i++) foreach (var t in l[i].transform.children) l.Add(t.gameObject);
            return l;
        }

        // Calls a message method by name (any access level, base classes too); false when the type has none.
        internal static bool Call(Component c, string name, object arg = null)
        {
            var key = (c.GetType(), name, arg != null);
            if (!methods.TryGetValue(key, out var m))
            {
                for (var t = c.GetType(); t != null && m == null; t = t.BaseType)
                    foreach (var x in t.GetMethods(All))
                        if (x.Name == name && x.GetParameters().Length <= 1 && (m == null || x.GetParameters().Length == (arg != null ? 1 : 0))) m = x;
                methods[key] = m;
            }
            if (m == null) return false;
            try
            {
                var r = m.Invoke(c, m.GetParameters().Length == 1 ? new[] { arg } : null);
                if (r is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
            return true;
        }

        // Runs a coroutine up to its next wait.
        internal static void Advance(Coroutine c)
        {
            if (!c.owner.coroutines.Contains(c)) return;
            c.frame = Time.frameCount; c.waitFor = null;
            try
            {
                while (c.stack.Count > 0)
                {
                    var e = c.stack.Peek();
                    if (!e.MoveNext()) { c.stack.Pop(); continue; }
                    var y = e.Current;
                    if (y is IEnumerator n) { c.stack.Push(n); continue; }
                    if (y is WaitForSeconds w) c.until = Time.time + w.seconds;
                    else if (y is WaitForEndOfFrame) c.endOfFrame = true;
                    else if (y is Coroutine o) { c.waitFor = o; o.waiter = c; }
                    return;
                }
            }
            catch (Exception e) { Debug.LogError(e); }
            c.done = true; c.owner.coroutines.Remove(c);
            if (c.waiter != null && c.waiter.waitFor == c) Advance(c.waiter);
        }

        // Brings the subtree's components up to date with activation: Awake once, OnEnable/OnDisable on change.
        // `changed`: false when activation, hierarchy and components stay as they were (scene lists stay valid).
        internal static void Refresh(GameObject go, bool changed = true)
        {
            if (changed) version++;
            foreach (var g in Subtree(go))
                foreach (var c in g.components.ToArray())
                {
                    if (c.destroyed || c.go != g) continue;
                    if (!c.awoken && g.InScene && g.activeInHierarchy) { c.awoken = true; Call(c, "Awake"); }
                    bool on = c.awoken && !c.destroyed && g.InScene && g.activeInHierarchy && c.Enabled;
                    if (on != c.onEnabled) { c.onEnabled = on; Call(c, on ? "OnEnable" : "OnDisable"); }
                    if (c is MonoBehaviour m && !(g.InScene && g.activeInHierarchy)) m.coroutines.Clear();
                }
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                var all = Subtree(g);
                foreach (var x in all) foreach (var c in x.components.ToArray()) if (c.onEnabled) { c.onEnabled = false; Call(c, "OnDisable"); }
                foreach (var x in all) foreach (var c in x.components.ToArray()) if (c.awoken) Call(c, "OnDestroy");
                foreach (var x in all) { x.destroyed = true; objects.Remove(x); foreach (var c in x.components) { c.destroyed = true; (c as MonoBehaviour)?.coroutines.Clear(); } }
                g.transform.parent?.children.Remove(g.transform);
            }
            else if (o is Component c)
            {
                // Destroying a Transform is ignored silently here, while Unity logs an error
                // saying to destroy the game object instead.
                if (c is Transform) return;
                if (c.onEnabled) { c.onEnabled = false; Call(c, "OnDisable"); }
                if (c.awoken) Call(c, "OnDestroy");
                c.destroyed = true; (c as MonoBehaviour)?.coroutines.Clear();
                c.go.components.Remove(c);
            }
            else o.destroyed = true;
            version++;
        }

        // Instantiate: copies the hierarchy field by field, pointing references into it at the copy; the copy is a new scene root.
        internal static Object Clone(Object original, Vector3? position, Quaternion rotation)
        {
            var src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            foreach (var g in Subtree(src))
            {
                var n = new GameObject(g.name) { tag = g.tag, layer = g.layer };
                n.active = g.active;
                map[g] = n; map[g.transform] = n.transform;
                n.transform.localPosition = g.transform.localPosition; n.transform.localRotation = g.transform.localRotation; n.transform.localScale = g.transform.localScale;
                if (g != src) n.transform.Attach((Transform)map[g.transform.parent]);
                foreach (var c in g.components)
                    if (!(c is Transform))
                    {
                        var k = (Component)Activator.CreateInstance(c.GetType(), true);
                        k.go = n; n.components.Add(k); map[c] = k; pairs.Add((c, k));
                    }
            }
            foreach (var (c, k) in pairs) CopyFields(c, k, c.GetType(), typeof(Component), map);
            var root = (GameObject)map[src];
            root.name += "(Clone)";
            root.transform.localPosition = position ?? src.transform.position;
            root.transform.localRotation = position.HasValue ? rotation : src.transform.rotation;
            Refresh(root);
            return (Object)map[original];
        }

        static void CopyFields(object from, object to, Type t, Type stop, Dictionary<object, object> map)
        {
            for (; t != null && t != stop; t = t.BaseType)
                if (t != typeof(MonoBehaviour))
                    foreach (var f in t.GetFields(All))
                    {
                        // Every instance field is copied here, including private ones without
                        // SerializeField, while Unity's Instantiate carries over only serialized
                        // fields, so the rest keep the values the new instance was created with.
                        var v = f.GetValue(from);
                        // System collections other than arrays and lists are not copied: the copy keeps its own.
                        if (v != null && !(v is string || v is Array || v is IList || v is Object || v is ValueType) && IsSystem(v.GetType()) && f.GetValue(to) != null) continue;
                        f.SetValue(to, Copy(v, map));
                    }
        }

        static bool IsSystem(Type t) { return t.Namespace != null && t.Namespace.StartsWith("System"); }

        // Unity objects of the hierarchy map to their copies, others are shared; arrays, lists and [Serializable] classes are copied.
        static object Copy(object v, Dictionary<object, object> map)
        {
            if (v == null || v is ValueType || v is string) return v;
            if (map.TryGetValue(v, out var m)) return m;
            var t = v.GetType();
            if (v is Array a)
            {
                if (t.GetElementType().IsValueType) return a.Clone();
                var b = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = b;
                for (int i = 0; i < a.Length; i++) b.SetValue(Copy(a.GetValue(i), map), i);
                return b;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(t);
                map[v] = l;
                foreach (var x in (IList)v) l.Add(Copy(x, map));
                return l;
            }
            if (v is Object || IsSystem(t) || !t.IsDefined(typeof(SerializableAttribute), false)) return v;
            var o = RuntimeHelpers.GetUninitializedObject(t);
            map[v] = o;
            CopyFields(v, o, t, null, map);
            return o;
        }
    }
}
