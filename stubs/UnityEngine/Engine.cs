// Engine stand-in (plain, not Unity): the player loop that the Host drives — scenes, prefabs,
// lifecycle messages, frames, coroutines and InvokeRepeating timers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 0.02f;
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<Timer> s_Timers = new List<Timer>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        static bool s_Building, s_PrefabMode;
        static string s_PendingScene;

        public static int FrameCount { get; private set; }
        public static string ActiveScene { get; private set; }
        /// <summary>Scene objects, parents before children, in the order they were made.</summary>
        public static IReadOnlyList<GameObject> Objects { get { return s_Objects.ToList(); } }

        class Timer { public MonoBehaviour Owner; public string Method; public int Due, Every; }

        /// <summary>Destroys every object, scene and prefab, and starts the clock again.</summary>
        public static void Reset()
        {
            foreach (var go in s_Objects.ToList()) if (go.transform.parent == null) Destroy(go);
            s_Objects.Clear(); s_Scenes.Clear(); s_Prefabs.Clear(); s_Coroutines.Clear(); s_Timers.Clear();
            s_PendingScene = null; ActiveScene = null; FrameCount = 0;
            SceneManager.ClearListeners();
        }

        public static void RegisterScene(string name, Action build) { s_Scenes[name] = build; }

        /// <summary>Builds a prefab: its objects stay out of the scene and wake only in their copies.</summary>
        public static GameObject RegisterPrefab(string name, Func<GameObject> build)
        {
            s_PrefabMode = s_Building = true;
            try { return s_Prefabs[name] = build(); }
            finally { s_PrefabMode = s_Building = false; }
        }

        internal static GameObject Prefab(string name) { GameObject p; return s_Prefabs.TryGetValue(name, out p) ? p : null; }

        internal static void Register(GameObject go)
        {
            if (s_PrefabMode) go.m_Prefab = true;
            else s_Objects.Add(go);
        }

        internal static GameObject Root(Object o)
        {
            var t = o is GameObject g ? g.transform : ((Component)o).transform;
            while (t.parent != null) t = t.parent;
            return t.gameObject;
        }

        internal static void RequestScene(string name) { s_PendingScene = name; }

        /// <summary>Loads the scene that LoadScene asked for, if any.</summary>
        public static void LoadPendingScene()
        {
            var name = s_PendingScene;
            if (name == null) return;
            s_PendingScene = null;
            // An unregistered name throws here, at the end of the frame, whereas Unity logs an
            // error for a scene that is not in the build and carries on.
            if (!s_Scenes.ContainsKey(name)) throw new ArgumentException("Scene '" + name + "' is not registered");
            foreach (var go in s_Objects.ToList())
                if (go.transform.parent == null && !go.m_DontDestroy) Destroy(go);
            ActiveScene = name;
            var before = new HashSet<GameObject>(s_Objects);
            s_Building = true;
            try { s_Scenes[name](); }
            finally { s_Building = false; }
            foreach (var go in s_Objects.Where(g => !before.Contains(g) && g.transform.parent == null).ToList()) Wake(go);
            SceneManager.RaiseLoaded(new Scene(name));
        }

        // Lifecycle

        internal static void Added(Component c)
        {
            if (!s_Building && !c.gameObject.m_Prefab && c.gameObject.activeInHierarchy) WakeComponent(c);
        }

        static void Wake(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var c in go.m_Components.ToList()) WakeComponent(c);
            foreach (Transform child in go.transform) Wake(child.gameObject);
        }

        static void WakeComponent(Component c)
        {
            if (c.m_Destroyed || !c.gameObject.activeInHierarchy) return;
            if (!c.m_Awoken) { c.m_Awoken = true; Call(c, "Awake"); }
            if (c is Behaviour b && b.enabled && !c.m_EnabledCalled && !c.m_Destroyed) { c.m_EnabledCalled = true; Call(c, "OnEnable"); }
        }

        static void Sleep(GameObject go)
        {
            foreach (var c in go.m_Components.ToList()) SleepComponent(c);
            foreach (Transform child in go.transform) Sleep(child.gameObject);
        }

        static void SleepComponent(Component c)
        {
            if (c.m_EnabledCalled) { c.m_EnabledCalled = false; Call(c, "OnDisable"); }
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (s_Building || go.m_Prefab || wasActive == go.activeInHierarchy) return;
            if (go.activeInHierarchy) Wake(go); else Sleep(go);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (s_Building || b.gameObject.m_Prefab || !b.gameObject.activeInHierarchy) return;
            if (b.enabled) WakeComponent(b); else SleepComponent(b);
        }

        /// <summary>
        /// Destruction happens at once: children first, then each component's OnDisable and
        /// OnDestroy, then removal from the scene list. Unity's Object.Destroy waits until after
        /// the current Update loop.
        /// </summary>
        internal static void Destroy(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform) Destroy(child.gameObject);
                foreach (var c in go.m_Components.ToList()) DestroyComponent(c);
                go.m_Destroyed = true;
                go.transform.SetParent(null);
                s_Objects.Remove(go);
            }
            else if (obj is Transform t) Destroy(t.gameObject);
            else if (obj is Component c) { DestroyComponent(c); c.gameObject.m_Components.Remove(c); }
            else obj.m_Destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            SleepComponent(c);
            if (c.m_Awoken) Call(c, "OnDestroy");
            c.m_Destroyed = true;
        }

        // Instantiate: a copy of the hierarchy whose references inside it point into the copy.

        internal static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component, Component)>();
            bool building = s_Building;
            s_Building = true;
            GameObject copy;
            try
            {
                // The copy starts from the root, so the whole hierarchy is cloned even when the
                // original is a child or a child's component. Unity's Instantiate clones only the
                // original's object and its children.
                copy = Clone(Root(original), map, pairs);
                foreach (var (from, to) in pairs) CopyFields(from, to, map);
            }
            finally { s_Building = building; }
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            if (!building) Wake(copy);
            return (T)map[original];
        }

        static GameObject Clone(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer, m_Active = src.m_Active };
            go.transform.position = src.transform.position;
            go.transform.rotation = src.transform.rotation;
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.m_Components.Where(c => !(c is Transform)))
            {
                var n = go.AddComponent(c.GetType());
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (Transform child in src.transform) Clone(child.gameObject, map, pairs).transform.SetParent(go.transform);
            return go;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
            // Every instance field that is neither readonly nor NonSerialized is copied, private
            // ones included, with or without SerializeField. Unity copies only public and
            // SerializeField fields.
            for (var t = from.GetType(); t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && Copyable(f.FieldType)) f.SetValue(to, Remap(f.GetValue(from), map));
        }

        static bool Copyable(Type t)
        {
            if (t.IsArray) return Copyable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Copyable(t.GetGenericArguments()[0]);
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly == typeof(Engine).Assembly);
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) { Object m; return map.TryGetValue(o, out m) ? m : o; }
            if (value is Array a)
            {
                var copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
                return copy;
            }
            if (value is IList l && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in l) copy.Add(Remap(item, map));
                return copy;
            }
            // A Serializable class instance comes back as the same reference, so the original and
            // the copy share it, whereas Unity gives the copy its own instance.
            return value;
        }

        // Messages by name, any access level, as the engine sends them.

        static MethodInfo Method(Type type, string name)
        {
            MethodInfo m;
            if (s_Methods.TryGetValue((type, name), out m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name);
            return s_Methods[(type, name)] = m;
        }

        /// <summary>Calls the named method if the component has one; an exception is logged, as the engine does.</summary>
        public static bool Call(Component c, string name, params object[] args)
        {
            var m = Method(c.GetType(), name);
            if (m == null) return false;
            try { m.Invoke(c, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { LogException(e.InnerException); }
            return true;
        }

        public static void LogException(Exception e)
        {
            var at = (e.StackTrace ?? "").Split('\n').FirstOrDefault()?.Trim();
            Debug.LogError(e.GetType().Name + ": " + e.Message + " " + at);
        }

        // Frames

        /// <summary>Runs one frame of 0.02 s: Start, FixedUpdate (with collisions), Update, timers, coroutines, LateUpdate.</summary>
        public static void Frame()
        {
            FrameCount++;
            List<MonoBehaviour> starting;
            while ((starting = Behaviours().Where(b => !b.m_Started).ToList()).Count > 0)
                foreach (var b in starting) if (b.isActiveAndEnabled && !b.m_Started) { b.m_Started = true; Call(b, "Start"); }
            // FixedUpdate and the physics step run exactly once per frame, whereas Unity runs them
            // as many times as its fixed timestep needs, which can be zero.
            Each("FixedUpdate");
            Physics.Step();
            Each("Update");
            foreach (var t in s_Timers.ToList())
            {
                if (t.Owner == null) { s_Timers.Remove(t); continue; }
                if (t.Due > FrameCount) continue;
                t.Due += t.Every;
                Call(t.Owner, t.Method);
            }
            foreach (var co in s_Coroutines.ToList())
            {
                if (co.Owner == null || !co.Owner.gameObject.activeInHierarchy) co.Done = true;
                else if (co.Ready()) Step(co);
                if (co.Done) s_Coroutines.Remove(co);
            }
            Each("LateUpdate");
            LoadPendingScene();
        }

        /// <summary>The active behaviours, lazily: callers take a list before calling any of them.</summary>
        static IEnumerable<MonoBehaviour> Behaviours()
        {
            return s_Objects.SelectMany(g => g.m_Components.OfType<MonoBehaviour>()).Where(b => b.isActiveAndEnabled);
        }

        static void Each(string message)
        {
            foreach (var b in Behaviours().ToList()) if (b.m_Started && b.isActiveAndEnabled) Call(b, message);
        }

        /// <summary>
        /// Seconds become whole frames of 0.02 s, rounded up, so 1.5 s gives 75 frames and 0.03 s
        /// gives 2. The tiny epsilon stops a float error just above a whole number from adding a
        /// frame.
        /// </summary>
        public static int Frames(float seconds) { return Math.Max(0, (int)Math.Ceiling(seconds / FrameTime - 1e-4)); }

        internal static void InvokeRepeating(MonoBehaviour owner, string method, float time, float rate)
        {
            s_Timers.Add(new Timer { Owner = owner, Method = method, Due = FrameCount + Frames(time), Every = Math.Max(1, Frames(rate)) });
        }

        // Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { Owner = owner };
            co.Stack.Push(routine);
            Step(co);
            if (!co.Done) s_Coroutines.Add(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, string name)
        {
            // Any coroutine of this owner stops if that method's iterator is anywhere on its
            // stack, nested ones included, whereas Unity's string overload stops only coroutines
            // started by name.
            foreach (var co in s_Coroutines.Where(c => c.Owner == owner && c.Stack.Any(e => e.GetType().Name.Contains("<" + name + ">"))))
                co.Done = true;
        }

        static void Step(Coroutine co)
        {
            co.Wait = null;
            co.Due = FrameCount + 1;
            while (!co.Done)
            {
                bool moved;
                try { moved = co.Stack.Peek().MoveNext(); }
                catch (Exception e) { LogException(e); co.Done = true; return; }
                if (!moved)
                {
                    co.Stack.Pop();
                    co.Done = co.Stack.Count == 0;
                    continue;
                }
                var current = co.Stack.Peek().Current;
                if (current is IEnumerator nested) { co.Stack.Push(nested); continue; }
                if (current is WaitForSeconds w) co.Due = FrameCount + Math.Max(1, Frames(w.Seconds));
                else if (current is Coroutine || current is CustomYieldInstruction) co.Wait = current;
                return;
            }
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour Owner;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal object Wait;
        internal int Due;
        internal bool Done;

        internal bool Ready()
        {
            if (Engine.FrameCount < Due) return false;
            if (Wait is Coroutine c) return c.Done;
            return !(Wait is CustomYieldInstruction y) || !y.keepWaiting;
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public static class Time
    {
        /// <summary>
        /// deltaTime is fixed at 0.02 and time is the frame count times 0.02, whereas in Unity both
        /// follow elapsed time.
        /// </summary>
        public static float deltaTime { get { return Engine.FrameTime; } }
        public static float time { get { return Engine.FrameCount * Engine.FrameTime; } }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        public Scene(string name) { this.name = name; }
        public string name { get; }
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        /// <summary>Loads the scene at the end of this frame, as the engine does.</summary>
        public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName); }
        internal static void RaiseLoaded(Scene scene) { sceneLoaded?.Invoke(scene, LoadSceneMode.Single); }
        internal static void ClearListeners() { sceneLoaded = null; }
    }
}
