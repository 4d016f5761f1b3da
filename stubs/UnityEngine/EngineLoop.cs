// Stand-in for the game engine's player loop: scenes, messages, coroutines, deferred destroys and
// the frame order that the host drives. See README.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Holds every scene object in static lists and drives them. Step runs one frame in this order:
    /// Start, Update, timed destroys, coroutines, animator and rigidbody ticks, LateUpdate, OnGUI,
    /// queued destroys, then any requested scene load. Message methods are found by reflection from
    /// their name and argument count, and the lookup is cached. Exceptions from messages and
    /// coroutines are recorded and logged, not thrown. Waking is held back while a builder runs,
    /// and afterwards Activate walks the new root objects. Each coroutine keeps a stack of nested
    /// enumerators and resumes after a frame, after scaled time, or when another coroutine
    /// finishes; the oldest wait goes first.
    /// </summary>
    public static class EngineLoop
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> pendingDestroys = new List<Object>();
        static readonly List<KeyValuePair<Object, float>> timedDestroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
        static int suspendWake;
        static long waitsBegun;
        static bool buildingAsset;
        static string pendingScene;

        /// <summary>Every log line goes here; the host prints it.</summary>
        public static Action<string> LogHandler = Console.WriteLine;
        /// <summary>Exceptions thrown by game code during messages and coroutines; the engine logs and goes on.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        public static string ActiveSceneName { get; private set; } = string.Empty;

        internal static void Register(GameObject go)
        {
            go.isAsset = buildingAsset;
            go.sceneName = ActiveSceneName;
            if (!buildingAsset) objects.Add(go);
        }

        internal static IEnumerable<GameObject> AllObjects() { return objects.Where(o => !o.destroyed).ToList(); }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (var go in AllObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.components.ToList())
                    if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // ---------------------------------------------------------------- host API

        public static void RegisterScene(string name, Action build) { sceneBuilders[name] = build; }

        /// <summary>Builds a prefab: objects made inside are assets, outside every scene, until instantiated.</summary>
        public static GameObject BuildAsset(Func<GameObject> build)
        {
            buildingAsset = true;
            try { return build(); }
            finally { buildingAsset = false; }
        }

        internal static void RequestScene(string name)
        {
            if (!sceneBuilders.ContainsKey(name)) throw new ArgumentException("Scene '" + name + "' is not registered.");
            pendingScene = name;
        }

        /// <summary>Destroys what is not kept across loads, builds the scene and wakes its objects.</summary>
        public static void LoadSceneNow(string name)
        {
            RequestScene(name);
            pendingScene = null;
            foreach (var go in AllObjects().Where(o => o.transform.parent == null && !o.persistent)) pendingDestroys.Add(go);
            ProcessDestroys();
            ActiveSceneName = name;
            Build(sceneBuilders[name]);
        }

        /// <summary>Runs a builder with waking held back, then wakes every new object, as a scene load does.</summary>
        public static void Build(Action build)
        {
            var before = new HashSet<GameObject>(objects);
            suspendWake++;
            try { build(); }
            finally { suspendWake--; }
            foreach (var go in AllObjects().Where(o => !before.Contains(o) && o.transform.parent == null)) Activate(go);
        }

        /// <summary>Runs a builder with waking held back; the caller wakes what it made.</summary>
        internal static void Suspended(Action build)
        {
            suspendWake++;
            try { build(); }
            finally { suspendWake--; }
        }

        /// <summary>Runs one frame of the player loop with the given real time step.</summary>
        public static void Step(float dt)
        {
            Time.BeginFrame(dt);
            Input.BeginFrame();
            GUILayout.BeginFrame();
            var behaviours = ActiveBehaviours();
            foreach (var b in behaviours)
            {
                if (b.started || !b.isActiveAndEnabled || b.destroyed) continue;
                b.started = true;
                var result = Call(b, "Start");
                if (result is IEnumerator routine) b.StartCoroutine(routine);
            }
            foreach (var b in behaviours) if (b.started && b.isActiveAndEnabled && !b.destroyed) Call(b, "Update");
            foreach (var pair in timedDestroys.Where(p => p.Value <= Time.time).ToList())
            {
                timedDestroys.Remove(pair);
                Destroy(pair.Key, 0);
            }
            StepCoroutines();
            foreach (var a in FindObjects(typeof(Animator)).Cast<Animator>().ToList()) if (a.enabled) a.Tick(Time.deltaTime);
            // No FixedUpdate is sent, and each rigidbody advances once per frame by the frame
            // step, after Update and coroutines. In Unity, FixedUpdate and physics run in fixed
            // steps before Update.
            foreach (var r in FindObjects(typeof(Rigidbody)).Cast<Rigidbody>().ToList()) r.Tick(Time.deltaTime);
            foreach (var b in behaviours) if (b.started && b.isActiveAndEnabled && !b.destroyed) Call(b, "LateUpdate");
            // OnGUI is called once per frame here, unlike Unity, which calls it at least for the
            // layout and repaint events and again for each input event.
            foreach (var b in ActiveBehaviours()) if (b.started && b.isActiveAndEnabled) Call(b, "OnGUI");
            ProcessDestroys();
            if (pendingScene != null) LoadSceneNow(pendingScene);
        }

        /// <summary>Sends a message to every active behaviour, as the engine does for OnApplicationPause.</summary>
        public static void Broadcast(string message, params object[] args)
        {
            foreach (var b in ActiveBehaviours()) if (b.isActiveAndEnabled) Call(b, message, args);
        }

        static List<MonoBehaviour> ActiveBehaviours()
        {
            return AllObjects().Where(go => go.activeInHierarchy)
                .SelectMany(go => go.components.OfType<MonoBehaviour>()).Where(b => !b.destroyed).ToList();
        }

        // ---------------------------------------------------------------- messages

        static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            string key = type.AssemblyQualifiedName + "." + name + "/" + argCount;
            if (methodCache.TryGetValue(key, out var cached)) return cached;
            MethodInfo found = null;
            for (var t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
            methodCache[key] = found;
            return found;
        }

        /// <summary>Calls a message method by name, at any visibility; an exception is logged, as the engine does.</summary>
        public static object Call(object target, string name, params object[] args)
        {
            var method = FindMethod(target.GetType(), name, args.Length);
            if (method == null) return null;
            try { return method.Invoke(target, args); }
            catch (TargetInvocationException e) { Report(e.InnerException); return null; }
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            LogHandler("Exception: " + e);
        }

        // ---------------------------------------------------------------- activation

        internal static void Wake(Component c)
        {
            if (suspendWake > 0 || !(c is Behaviour b) || !c.gameObject.activeInHierarchy) return;
            if (!b.awoken)
            {
                b.awoken = true;
                if (b is MonoBehaviour) Call(b, "Awake");
            }
            if (b.enabled && !b.enableCalled && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                b.enableCalled = true;
                if (b is MonoBehaviour) Call(b, "OnEnable");
            }
        }

        internal static void Disable(Behaviour b)
        {
            if (!b.enableCalled) return;
            b.enableCalled = false;
            if (b is MonoBehaviour) Call(b, "OnDisable");
            if (b is Animator a) a.Reset();
        }

        internal static void Activate(GameObject go)
        {
            if (suspendWake > 0 || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToList()) Wake(c);
            foreach (Transform child in go.transform) Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.OfType<Behaviour>().ToList()) Disable(c);
            foreach (var r in coroutines.Where(r => r.owner.gameObject == go)) r.done = true;
            foreach (Transform child in go.transform) if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        // ---------------------------------------------------------------- destroy

        internal static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            if (t > 0) timedDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
            else if (!pendingDestroys.Contains(obj)) pendingDestroys.Add(obj);
        }

        static void ProcessDestroys()
        {
            while (pendingDestroys.Count > 0)
            {
                var obj = pendingDestroys[0];
                pendingDestroys.RemoveAt(0);
                if (obj.destroyed) continue;
                if (obj is GameObject go) DestroyGameObject(go);
                else if (obj is Component c) DestroyComponent(c);
                else obj.destroyed = true;
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.activeInHierarchy) Deactivate(go);
            foreach (var each in go.SelfAndDescendants(true).ToList())
            {
                foreach (var c in each.components.ToList()) DestroyComponent(c);
                each.destroyed = true;
                objects.Remove(each);
            }
            if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is Behaviour b)
            {
                Disable(b);
                if (b.awoken && b is MonoBehaviour) Call(b, "OnDestroy");
                StopCoroutines(b as MonoBehaviour);
            }
            c.destroyed = true;
            if (!(c is Transform)) c.gameObject.components.Remove(c);
        }

        // ---------------------------------------------------------------- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var r in coroutines.Where(r => r.owner == owner)) r.done = true;
        }

        static void StepCoroutines()
        {
            foreach (var co in coroutines.OrderBy(c => c.waitBegun).ToList())
            {
                if (co.done || co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                if (IsWaiting(co)) continue;
                Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        static bool IsWaiting(Coroutine co)
        {
            switch (co.waitingFor)
            {
                case null: return co.yieldFrame >= Time.frameCount;
                case WaitForSeconds _: return Time.time < co.resumeAt;
                case Coroutine other: return !other.done;
                default: return co.yieldFrame >= Time.frameCount;
            }
        }

        static void Advance(Coroutine co)
        {
            while (!co.done && co.stack.Count > 0)
            {
                bool moved;
                try { moved = co.stack.Peek().MoveNext(); }
                catch (Exception e) { Report(e); co.done = true; return; }
                if (!moved) { co.stack.Pop(); continue; }
                var current = co.stack.Peek().Current;
                if (current is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waitingFor = current;
                co.yieldFrame = Time.frameCount;
                co.waitBegun = ++waitsBegun;
                if (current is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
                return;
            }
            co.done = true;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingFor;
        internal int yieldFrame;
        internal float resumeAt;
        internal long waitBegun;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>Takes effect at the end of the frame, as in the engine.</summary>
        public static void LoadScene(string sceneName) { EngineLoop.RequestScene(sceneName); }
        public static Scene GetActiveScene() { return new Scene { name = EngineLoop.ActiveSceneName }; }
    }
}
