// Stand-in for the engine's player loop (UnityEngine): scenes, frames, life cycle, coroutines,
// timers, deferred destruction and copying of objects. Engine is the face the host drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static bool building;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(float at, Object owner, Action act)> timers = new List<(float, Object, Action)>();
        static readonly HashSet<Object> destroyQueue = new HashSet<Object>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static SceneManagement.AsyncOperation loading;
        internal static string activeScene = string.Empty;
        internal static float time;
        static float fixedTime;
        static int frame;

        public const float FixedStep = 0.02f;

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        public static IEnumerable<GameObject> Roots => roots.ToList();

        // Clears every object, script and pending call, for a fresh start.
        public static void Reset()
        {
            foreach (GameObject o in roots.ToList()) Kill(o);
            roots.Clear(); behaviours.Clear(); coroutines.Clear(); timers.Clear(); destroyQueue.Clear();
            loading = null; activeScene = string.Empty; time = 0; fixedTime = 0;
            Input.touches = new Touch[0];
        }

        public static void LoadScene(string name)
        {
            foreach (GameObject o in roots.ToList()) Kill(o);
            behaviours.RemoveAll(b => b.destroyed || !b.transform.root.gameObject.inScene);
            Debug.Log("[scene] " + name);
            building = true;
            try { scenes[name](); } finally { building = false; }
            activeScene = name;
            foreach (GameObject o in roots.ToList()) Refresh(o);
        }

        // Marks an object built by the host as a prefab: kept out of the scene, only copied.
        public static GameObject Prefab(GameObject o)
        {
            Detach(o.transform);
            o.isPrefab = true;
            return o;
        }

        // Runs an action a tenth of a second later, as a service's answer.
        public static void Post(Action action) => Schedule(0.1f, new Object(), action);

        public static void Frame(float dt = FixedStep)
        {
            frame++;
            time += dt;
            Time.deltaTime = dt;
            if (loading != null && loading.progress >= 0.9f && loading.allowSceneActivation)
            {
                SceneManagement.AsyncOperation op = loading;
                loading = null;
                LoadScene(op.sceneName);
                op.progress = 1f;
                op.isDone = true;
            }

            foreach (MonoBehaviour b in Live().Where(b => !b.started).ToList())
            {
                if (b.destroyed || !Runs(b)) continue;
                b.started = true;
                b.Call("Start");
            }
            for (fixedTime += dt; fixedTime >= FixedStep - 1e-6f; fixedTime -= FixedStep)
            {
                Time.deltaTime = FixedStep;
                foreach (MonoBehaviour b in Live().ToList()) if (Runs(b)) b.Call("FixedUpdate");
                Physics.Step(FixedStep);
                Time.deltaTime = dt;
            }
            foreach (MonoBehaviour b in Live().ToList()) if (Runs(b) && b.started) b.Call("Update");

            foreach (var t in timers.Where(t => t.at <= time + 1e-5f).ToList())
            {
                timers.Remove(t);
                if (!t.owner.destroyed) Guard(t.act);
            }
            foreach (Coroutine c in coroutines.ToList())
            {
                // Coroutines stop only when their owner is destroyed; in Unity they also stop when
                // the object is deactivated.
                if (c.owner.destroyed || c.done) { coroutines.Remove(c); continue; }
                if (c.lastFrame == frame || c.resumeAt > time + 1e-5f) continue;
                if (c.waiting is Coroutine w && !w.done) continue;
                // A web request finishes the first frame it is awaited and its coroutine resumes
                // the next one, whatever the address; in Unity it waits for the download.
                if (c.waiting is WWW www && !www.isDone) { www.isDone = true; continue; }
                Step(c);
            }
            foreach (Animator a in AllObjects().Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<Animator>().ToList())
                if (a.enabled && !a.destroyed) a.Advance(dt);
            // A load reaches 0.9 after two frames whatever the scene, then waits for
            // allowSceneActivation, as Unity's does at 0.9.
            if (loading != null) loading.progress = Math.Min(0.9f, loading.progress + 0.45f);

            foreach (Object o in destroyQueue.ToList()) Kill(o);
            destroyQueue.Clear();
            behaviours.RemoveAll(b => b.destroyed);
            Input.touches = new Touch[0];
        }

        static IEnumerable<MonoBehaviour> Live() => behaviours.Where(b => !b.destroyed);
        static bool Runs(MonoBehaviour b) => b.enabled && b.awoken && b.gameObject.activeInHierarchy;

        public static IEnumerable<GameObject> AllObjects() => roots.ToList().SelectMany(r => r.transform.Walk()).Select(t => t.gameObject);

        internal static void AddRoot(GameObject o)
        {
            if (o.isPrefab) return;
            o.inScene = true;
            if (!roots.Contains(o)) roots.Add(o);
        }

        internal static void Detach(Transform t)
        {
            if (t.parent is null) { roots.Remove(t.gameObject); t.gameObject.inScene = false; }
            else t.Unlink();
        }

        // Wakes the scripts of objects that are now active, and restarts their animators.
        internal static void Refresh(GameObject o)
        {
            if (building) return;
            foreach (Transform t in o.transform.Walk())
            {
                GameObject g = t.gameObject;
                bool on = g.activeInHierarchy;
                foreach (Component c in g.components.ToList())
                {
                    if (c is Animator a) { if (on && !a.wasActive) a.PlayDefault(); a.wasActive = on; }
                    // Only Awake is sent here; OnEnable, which Unity sends after Awake and on each
                    // activation, is never called.
                    if (on && c is MonoBehaviour b && !b.awoken && !b.destroyed) { b.awoken = true; b.Call("Awake"); }
                }
            }
        }

        internal static void Schedule(float delay, Object owner, Action act) => timers.Add((time + delay, owner, act));

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (t <= 0f) destroyQueue.Add(obj);
            else Schedule(t, new Object(), () => { if (!obj.destroyed) destroyQueue.Add(obj); });
        }

        /// <summary>
        /// Marks objects destroyed without sending OnDisable or OnDestroy, which Unity sends to the
        /// scripts being destroyed.
        /// </summary>
        static void Kill(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject g)
            {
                Detach(g.transform);
                foreach (Transform t in g.transform.Walk().ToList())
                {
                    t.gameObject.destroyed = true;
                    foreach (Component c in t.gameObject.components) c.destroyed = true;
                }
            }
            else if (obj is Transform t) Kill(t.gameObject);
            else if (obj is Component c) { c.destroyed = true; c.gameObject.components.Remove(c); }
            else obj.destroyed = true;
        }

        // Logs an exception that a script throws and goes on, as the engine does.
        internal static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Debug.Log("Exception: " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
            }
        }

        internal static void Call(MonoBehaviour b, string method)
        {
            if (!b.Call(method)) Debug.LogWarning("Trying to Invoke method: " + b.GetType().Name + "." + method + " couldn't be called.");
        }

        internal static void Step(Coroutine c)
        {
            c.lastFrame = frame;
            c.waiting = null;
            while (c.stack.Count > 0)
            {
                IEnumerator top = c.stack.Peek();
                bool more = false;
                Guard(() => more = top.MoveNext());
                if (!more) { c.stack.Pop(); continue; }
                switch (top.Current)
                {
                    case IEnumerator nested: c.stack.Push(nested); continue;
                    case WaitForSeconds w: c.resumeAt = time + w.seconds; return;
                    default: c.waiting = top.Current; return;
                }
            }
            c.done = true;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; } = Engine.FixedStep;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    // Copies a hierarchy as Instantiate does: each component's serialized fields, with references
    // inside the copied hierarchy pointed at the copies.
    static class Cloner
    {
        public static GameObject Clone(GameObject source, Transform parent)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = Copy(source, parent, map);
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            return copy;
        }

        static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            Transform st = source.transform;
            Transform t = st is RectTransform r ? new RectTransform { sizeDelta = r.sizeDelta } : new Transform();
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            GameObject copy = new GameObject(source.name + (map.Count == 0 ? "(Clone)" : string.Empty), t) { tag = source.tag, layer = source.layer };
            copy.SetActiveSilently(source.activeSelf);
            if (parent is null) Engine.AddRoot(copy); else t.AttachTo(parent);
            map[source] = copy;
            map[st] = t;
            foreach (Component c in source.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject = copy;
                copy.components.Add(n);
                if (n is MonoBehaviour mb) Engine.behaviours.Add(mb);
                map[c] = n;
            }
            foreach (Transform child in st.children.ToList()) Copy(child.gameObject, t, map);
            return copy;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type type = from.GetType(); type != typeof(Component); type = type.BaseType)
            {
                bool engineType = type.Assembly == typeof(Engine).Assembly;
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Private fields of game scripts are skipped even when marked SerializeField,
                    // whereas Unity copies those.
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || f.Name.Contains("k__BackingField") || !(f.IsPublic || engineType)) continue;
                    if (type == typeof(MonoBehaviour)) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o when map.TryGetValue(o, out Object copy): return copy;
                case Events.UnityEvent e: return e.Copy();
                case Events.UnityEvent<float> e: return e.Copy();
                case Array a:
                    Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(Remap(a.GetValue(i), map), i);
                    return na;
                case IList l when value.GetType().IsGenericType:
                    IList nl = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object e in l) nl.Add(Remap(e, map));
                    return nl;
                // Other values, including instances of serializable classes, are shared by
                // reference, whereas Unity gives the copy its own deep copy of them.
                default: return value;
            }
        }
    }
}
