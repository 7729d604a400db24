// Stand-in for the Unity engine's player loop, coroutines, Time and scene management (UnityEngine,
// UnityEngine.SceneManagement): only what the game calls, on simulated time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal sealed class SceneData
    {
        public string name = "";
        public int buildIndex = -1;
        public readonly List<GameObject> roots = new List<GameObject>();
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float waitTime;
        float until = -1;
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (until < 0) until = Time.realtimeSinceStartup + waitTime;
                bool wait = Time.realtimeSinceStartup < until;
                if (!wait) until = -1;
                return wait;
            }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waiting;
        internal float resumeAt;
        internal int steppedFrame = -1;
        internal bool done;
    }

    public static class Time
    {
        internal static bool inFixedStep;
        internal static float frameDelta;
        public static float timeScale { get; set; } = 1;
        public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDelta * timeScale;
        public static float unscaledDeltaTime => frameDelta;
        /// <summary>
        /// A fixed 0.02 that callers cannot change, unlike Unity, where fixedDeltaTime is a public,
        /// settable property.
        /// </summary>
        internal const float fixedDeltaTime = 0.02f;
        /// <summary>
        /// Reads the frame's time even inside the fixed steps, unlike Unity, where Time.time
        /// returns fixedTime when called from FixedUpdate.
        /// </summary>
        public static float time { get; internal set; }
        /// <summary>
        /// Advances by exactly FrameTime each simulated frame, ignoring timeScale, rather than
        /// following the wall clock as in Unity. A WaitForSecondsRealtime(1) therefore lasts about
        /// 60 frames.
        /// </summary>
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            timeScale = 1; time = realtimeSinceStartup = 0;
            frameCount = 0; frameDelta = 0;
        }
    }

    internal static class Engine
    {
        public const float FrameTime = 1f / 60f;
        internal static SceneData ActiveScene = new SceneData();
        internal static readonly SceneData DontDestroyScene = new SceneData { name = "DontDestroyOnLoad" };
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Component> pendingStart = new List<Component>();
        static readonly List<(Object obj, float at)> pendingDestroy = new List<(Object, float)>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly Dictionary<Type, bool> engineUpdaters = new Dictionary<Type, bool>();
        static int? pendingScene;
        static float fixedAccumulator;
        internal static readonly List<string> Errors = new List<string>();

        sealed class InvokeEntry
        {
            public MonoBehaviour target; public string method; public float at; public float repeat;
        }

        // ---- Hierarchy ----

        internal static List<GameObject> LiveObjects()
        {
            var list = new List<GameObject>();
            foreach (var scene in new[] { ActiveScene, DontDestroyScene })
                foreach (var root in scene.roots.ToArray()) Collect(root, list);
            return list;
        }
        static void Collect(GameObject go, List<GameObject> list)
        {
            if (go.destroyed) return;
            list.Add(go);
            foreach (var child in go.tr.children.ToArray()) Collect(child.go, list);
        }
        static List<GameObject> Hierarchy(GameObject go)
        {
            var list = new List<GameObject>();
            Collect(go, list);
            return list;
        }
        internal static IEnumerable<T> LiveComponents<T>() => LiveObjects().SelectMany(g => g.components.ToArray()).Where(c => !c.destroyed).OfType<T>();

        internal static void SetScene(GameObject go, SceneData scene)
        {
            go.sceneData = scene;
            foreach (var child in go.tr.children) SetScene(child.go, scene);
        }
        internal static void AddRoot(GameObject go, SceneData scene)
        {
            if (scene == null) return;
            SetScene(go, scene);
            if (!scene.roots.Contains(go)) scene.roots.Add(go);
        }
        internal static void RemoveRoot(GameObject go) => go.sceneData?.roots.Remove(go);
        internal static void MoveToDontDestroy(GameObject go)
        {
            RemoveRoot(go);
            AddRoot(go, DontDestroyScene);
        }

        /// <summary>Puts a dormant hierarchy into the active scene (or under its live parent) and wakes it.</summary>
        internal static void Adopt(GameObject root)
        {
            if (root.tr.parentTr != null) SetScene(root, root.tr.parentTr.go.sceneData);
            else AddRoot(root, ActiveScene);
            if (root.IsLive && root.activeInHierarchy) Activate(root);
        }

        internal static Object Instantiate(Object original, Transform parent, Vector3? pos, Quaternion? rot)
        {
            // Logs an error and returns null for a missing original, unlike Unity, which throws an
            // ArgumentException with this message.
            if (!original) { Debug.LogError("The Object you want to instantiate is null."); return null; }
            var clone = Serializer.Clone(original);
            var source = original as GameObject ?? (original as Component)?.gameObject;
            var go = clone as GameObject ?? (clone as Component)?.gameObject;
            if (go == null)
            {
                clone.name = original.name + "(Clone)";
                SendMessage(clone, "Awake");
                SendMessage(clone, "OnEnable");
                return clone;
            }
            go.name = source.name + "(Clone)";
            if (parent != null)
            {
                go.tr.parentTr = parent;
                parent.children.Add(go.tr);
            }
            else if (source.tr.parentTr != null)
            {
                go.tr.localPos = source.tr.position;
                go.tr.localRot = source.tr.rotation;
            }
            if (pos.HasValue) { go.tr.position = pos.Value; go.tr.rotation = rot.Value; }
            Adopt(go);
            return clone;
        }

        // ---- Messages ----

        static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (methodCache.TryGetValue(key, out var found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition);
                if (found != null) break;
            }
            return methodCache[key] = found;
        }

        internal static object SendMessage(Object target, string method, params object[] args)
        {
            var m = FindMethod(target.GetType(), method, args.Length);
            if (m == null) return null;
            return Call(() => m.Invoke(target, args));
        }

        /// <summary>Calls a Unity message on every MonoBehaviour of the object, enabled or not, as Unity does for triggers.</summary>
        internal static void SendMessage(GameObject go, string method, object arg)
        {
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
                if (!mb.destroyed && go.IsLive) SendMessage(mb, method, arg);
        }

        internal static object Call(Func<object> action)
        {
            try { return action(); }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Debug.LogException(e);
                return null;
            }
        }

        // ---- Activation ----

        internal static void Activate(GameObject root)
        {
            foreach (var go in Hierarchy(root))
                foreach (var c in go.components.ToArray())
                    if (go.IsLive && go.activeInHierarchy && !c.destroyed) ActivateComponent(c);
        }

        internal static void ActivateComponent(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                Call(() => { c.EngineAwake(); return null; });
                if (c is MonoBehaviour) SendMessage(c, "Awake");
            }
            if (!c.destroyed && c.IsEnabledSelf && !c.enabledState && c.go.IsLive && c.go.activeInHierarchy) EnableComponent(c);
        }

        internal static void EnableComponent(Component c)
        {
            if (!c.awoken) { ActivateComponent(c); return; }
            c.enabledState = true;
            Call(() => { c.EngineOnEnable(); return null; });
            if (c is MonoBehaviour)
            {
                SendMessage(c, "OnEnable");
                if (!c.started && !pendingStart.Contains(c)) pendingStart.Add(c);
            }
        }

        internal static void DisableComponent(Component c)
        {
            if (!c.enabledState) return;
            c.enabledState = false;
            if (c is MonoBehaviour) SendMessage(c, "OnDisable");
            Call(() => { c.EngineOnDisable(); return null; });
        }

        internal static void Deactivate(GameObject root)
        {
            foreach (var go in Hierarchy(root))
                foreach (var c in go.components.ToArray())
                {
                    DisableComponent(c);
                    if (c is MonoBehaviour mb) StopCoroutines(mb);
                }
        }

        // ---- Destruction ----

        internal static void ScheduleDestroy(Object obj, float delay) => pendingDestroy.Add((obj, Time.time + delay));

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                var all = Hierarchy(go);
                if (go.IsLive)
                {
                    foreach (var g in all)
                        foreach (var c in g.components.ToArray()) DisableComponent(c);
                    foreach (var g in all)
                        foreach (var c in g.components.ToArray()) DestroyComponent(c);
                }
                go.tr.parentTr?.children.Remove(go.tr);
                RemoveRoot(go);
                foreach (var g in all)
                {
                    g.destroyed = true;
                    foreach (var c in g.components) c.destroyed = true;
                }
            }
            else if (obj is Transform t) DestroyNow(t.go);
            else if (obj is Component comp)
            {
                if (comp.go.IsLive) { DisableComponent(comp); DestroyComponent(comp); }
                comp.destroyed = true;
                comp.go.components.Remove(comp);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb);
                CancelInvoke(mb);
                if (c.awoken) SendMessage(c, "OnDestroy");
            }
            if (c.awoken) Call(() => { c.EngineOnDestroy(); return null; });
            c.destroyed = true;
        }

        // ---- Coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.go.IsLive || !owner.go.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            co.steppedFrame = Time.frameCount;
            co.waiting = null;
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool moved = false;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(co); return; }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                if (y is Coroutine other && other.done) continue;
                if (y is WaitForSeconds wait) co.resumeAt = Time.time + wait.seconds;
                co.waiting = y;
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
        }

        internal static void StopCoroutine(Coroutine co) { if (co != null) Finish(co); }
        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in coroutines.Where(c => c.owner == owner).ToArray()) Finish(co);
        }

        static void ResumeCoroutines(Func<Coroutine, bool> ready)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (!co.owner || !co.owner.go.activeInHierarchy) { Finish(co); continue; }
                if (ready(co)) Step(co);
            }
        }

        static bool ReadyAfterUpdate(Coroutine co)
        {
            if (co.steppedFrame == Time.frameCount) return false;
            switch (co.waiting)
            {
                case WaitForSeconds _: return Time.time >= co.resumeAt;
                case Coroutine other: return other.done;
                case WaitForEndOfFrame _: return false;
                default: return true;
            }
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat) =>
            invokes.Add(new InvokeEntry { target = target, method = method, at = Time.time + time, repeat = repeat });
        internal static void CancelInvoke(MonoBehaviour target) => invokes.RemoveAll(i => i.target == target);

        static void RunInvokes()
        {
            foreach (var entry in invokes.OrderBy(i => i.at).ToArray())
            {
                if (!invokes.Contains(entry) || entry.at > Time.time) continue;
                if (!entry.target) { invokes.Remove(entry); continue; }
                entry.at += entry.repeat;
                SendMessage(entry.target, entry.method);
            }
        }

        // ---- The frame ----

        static bool HasEngineUpdate(Type t)
        {
            if (!engineUpdaters.TryGetValue(t, out bool has))
                engineUpdaters[t] = has = t.GetMethod("EngineUpdate", BindingFlags.Instance | BindingFlags.NonPublic).DeclaringType != typeof(Component);
            return has;
        }

        static List<Component> Running() => LiveObjects().Where(g => g.activeInHierarchy)
            .SelectMany(g => g.components.ToArray()).Where(c => c.enabledState && !c.destroyed).ToList();

        static void CallOnRunning(string message)
        {
            foreach (var c in Running())
                if (c is MonoBehaviour && c.started && c.enabledState && !c.destroyed && c.go.activeInHierarchy) SendMessage(c, message);
        }

        internal static void Frame()
        {
            Time.frameCount++;
            Time.frameDelta = FrameTime;
            Time.time += FrameTime * Time.timeScale;
            Time.realtimeSinceStartup += FrameTime;

            InputSystem.InputSystem.Update();

            foreach (var c in pendingStart.ToArray())
            {
                pendingStart.Remove(c);
                if (c.started || c.destroyed || !c.enabledState || !c.go.activeInHierarchy) continue;
                c.started = true;
                if (SendMessage(c, "Start") is IEnumerator routine) StartCoroutine((MonoBehaviour)c, routine);
            }

            // Fixed steps follow scaled time as in Unity, but every frame is exactly 1/60 s. The
            // 0.02 s steps therefore fall about five in every six frames, with the first frame
            // after a reset running none, and with timeScale 0 no FixedUpdate runs at all.
            fixedAccumulator += FrameTime * Time.timeScale;
            while (fixedAccumulator >= Time.fixedDeltaTime)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                CallOnRunning("FixedUpdate");
                Physics.Step();
                Time.inFixedStep = false;
            }

            foreach (var c in Running())
                if (HasEngineUpdate(c.GetType()) && c.enabledState && !c.destroyed) Call(() => { c.EngineUpdate(); return null; });
            CallOnRunning("Update");
            ResumeCoroutines(ReadyAfterUpdate);
            RunInvokes();
            CallOnRunning("LateUpdate");
            ResumeCoroutines(co => co.waiting is WaitForEndOfFrame);

            foreach (var entry in pendingDestroy.ToArray())
                if (entry.at <= Time.time) { pendingDestroy.Remove(entry); DestroyNow(entry.obj); }

            if (pendingScene != null)
            {
                var target = pendingScene.Value;
                pendingScene = null;
                LoadSceneNow(target);
            }
        }

        // ---- Scenes ----

        internal static List<(int index, string name, string path)> BuildScenes()
        {
            var dir = Path.Combine(Resources.AssetsRoot, "Scenes");
            if (!Directory.Exists(dir)) return new List<(int, string, string)>();
            // Stands in for Unity's build settings: each JSON file in Scenes named like "2_Level"
            // becomes build index 2 with scene name "Level". A file without that number prefix
            // gets index -1, sorts last and can only be loaded by name.
            return Directory.GetFiles(dir, "*.json")
                .Select(p => (p, m: Regex.Match(Path.GetFileNameWithoutExtension(p), @"^(\d+)_(.+)$")))
                .Select(x => x.m.Success ? (int.Parse(x.m.Groups[1].Value), x.m.Groups[2].Value, x.p) : (-1, Path.GetFileNameWithoutExtension(x.p), x.p))
                .OrderBy(x => x.Item1 < 0 ? int.MaxValue : x.Item1).ToList();
        }

        internal static void RequestScene(int index) => pendingScene = index;

        internal static void LoadSceneNow(object indexOrName)
        {
            var entry = BuildScenes().FirstOrDefault(s => indexOrName is int i ? s.index == i && i >= 0 : s.name == (string)indexOrName);
            if (entry.path == null) { Debug.LogError($"Scene '{indexOrName}' couldn't be loaded because it has not been added to the build settings."); return; }
            var old = ActiveScene;
            foreach (var root in old.roots.ToArray()) DestroyNow(root);
            pendingStart.RemoveAll(c => c.destroyed);
            var scene = new SceneData { name = entry.name, buildIndex = entry.index };
            ActiveScene = scene;
            var roots = Serializer.LoadLayout(entry.path);
            foreach (var root in roots) AddRoot(root, scene);
            foreach (var root in roots) if (root.IsLive && root.activeInHierarchy) Activate(root);
            // Only activeSceneChanged is raised after a load; this stub has no sceneLoaded event,
            // which Unity also raises.
            SceneManager.RaiseLoaded(new Scene(old), new Scene(scene));
        }

        internal static void ResetAll()
        {
            foreach (var scene in new[] { ActiveScene, DontDestroyScene })
                foreach (var root in scene.roots.ToArray()) DestroyNow(root);
            coroutines.Clear(); pendingStart.Clear(); pendingDestroy.Clear(); invokes.Clear(); Errors.Clear();
            pendingScene = null; fixedAccumulator = 0;
            Physics.Reset();
            ActiveScene = new SceneData();
            Time.Reset();
        }
    }

    /// <summary>
    /// Stand-in extra, not Unity API: what the Unity player does for the game (load a scene, run frames
    /// on simulated time), for the host and the tests.
    /// </summary>
    public static class EngineHost
    {
        public static bool QuitRequested { get; internal set; }
        /// <summary>Exceptions and errors the game logged (Unity logs them and goes on).</summary>
        public static IReadOnlyList<string> Errors => Engine.Errors;

        /// <summary>Drops every object, asset and timer and points the data folders at a new place.</summary>
        public static void Reset(string dataFolder)
        {
            Engine.ResetAll();
            Resources.ClearCache();
            Application.SetDataFolder(dataFolder);
            SceneManager.ClearHandlers();
            Localization.Settings.LocalizationSettings.Reset();
            UnityEngine.Screen.Reset();
            QualitySettings.Reset();
            RenderSettings.Reset();
            InputSystem.InputSystem.Reset();
            Random.InitState(12345);
            QuitRequested = false;
        }

        public static void LoadScene(int buildIndex) => Engine.LoadSceneNow(buildIndex);
        public static void LoadScene(string name) => Engine.LoadSceneNow(name);
        public static void Frame() => Engine.Frame();

        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / Engine.FrameTime));
            for (int i = 0; i < frames && !QuitRequested; i++) Engine.Frame();
        }

        public static string Screen() => UI.ScreenView.Render();
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }
        public string name => data?.name;
        public int buildIndex => data?.buildIndex ?? -1;
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, Scene> activeSceneChanged;
        public static Scene GetActiveScene() => new Scene(Engine.ActiveScene);

        /// <summary>As in Unity, the load happens at the end of the frame.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.RequestScene(sceneBuildIndex);

        internal static void ClearHandlers() => activeSceneChanged = null;

        internal static void RaiseLoaded(Scene old, Scene now) => Engine.Call(() => { activeSceneChanged?.Invoke(old, now); return null; });
    }
}
