// The stand-in's own player loop (Unity's native engine loop has no C# API to stand in for): it runs
// frames (Time, scene loads, async operations, FixedUpdate, input, Start, Update, coroutines and Invoke,
// LateUpdate, end-of-frame coroutines, destruction, posted SynchronizationContext work), drives the
// lifecycle messages by reflection in Unity's order (Awake, OnEnable, Start, Update, LateUpdate, OnGUI,
// OnDisable, OnDestroy), and holds the start's registries of scenes and Addressables assets.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class PlayerLoopRunner
    {
        // ================= registries (filled by the start) =================
        internal static readonly Dictionary<int, (string name, Action<Scene> builder)> s_BuildScenes = new Dictionary<int, (string, Action<Scene>)>();
        internal static readonly Dictionary<string, (string name, Action<Scene> builder)> s_AddressScenes = new Dictionary<string, (string, Action<Scene>)>();
        internal static readonly Dictionary<string, Func<Object>> s_Assets = new Dictionary<string, Func<Object>>();
        static readonly Dictionary<string, Object> s_AssetCache = new Dictionary<string, Object>();

        /// <summary>Registers the scene with this build index; loading it runs the builder, which creates the scene's objects.</summary>
        public static void RegisterScene(int buildIndex, string name, Action<Scene> builder) => s_BuildScenes[buildIndex] = (name, builder);
        /// <summary>Registers a scene loaded by Addressables.LoadSceneAsync(key).</summary>
        public static void RegisterAddressableScene(string key, Action<Scene> builder) =>
            s_AddressScenes[key] = (System.IO.Path.GetFileNameWithoutExtension(key), builder);
        /// <summary>Registers a prefab for Addressables by key; the builder runs once, on first load, with its objects kept outside any scene (inactive to the lifecycle).</summary>
        public static void RegisterPrefab(string key, Func<GameObject> builder) => RegisterAsset(key, () => BuildPrefab(builder));
        /// <summary>Registers an existing object as the prefab template; it is taken out of its scene now.</summary>
        public static void RegisterPrefab(string key, GameObject template) { MakePrefab(template); RegisterAsset(key, () => template); }
        /// <summary>Registers any other asset (Sprite, Texture2D, ScriptableObject...) for Addressables by key; the loader runs once.</summary>
        public static void RegisterAsset(string key, Func<Object> loader) { s_Assets[key] = loader; s_AssetCache.Remove(key); }
        /// <summary>The root objects kept by DontDestroyOnLoad (Unity shows them as a scene of their own).</summary>
        public static GameObject[] DontDestroyOnLoadRoots => SceneData.HasDontDestroyScene ? SceneData.DontDestroyOnLoadScene.roots.ToArray() : new GameObject[0];
        internal static bool IsRegistered(object key) => key is string k && (s_Assets.ContainsKey(k) || s_AddressScenes.ContainsKey(k));

        /// <summary>Runs the builder with new objects created outside any scene, and returns its result as a prefab template.</summary>
        public static GameObject BuildPrefab(Func<GameObject> builder)
        {
            GameObject go;
            using (SceneData.BuildInto(null)) go = builder();
            MakePrefab(go);
            return go;
        }
        static void MakePrefab(GameObject go)
        {
            if (go.transform.parent != null) go.transform.SetParentInternal(null);
            go.m_Scene?.roots.Remove(go);
            go.m_Scene = null;
            Refresh(go);
        }
        internal static Object LoadRegisteredAsset(string key)
        {
            if (s_AssetCache.TryGetValue(key, out var o) && o != null) return o;
            if (!s_Assets.TryGetValue(key, out var loader)) return null;
            return s_AssetCache[key] = loader();
        }

        // ================= boot =================
        /// <summary>Runs the [RuntimeInitializeOnLoadMethod] methods of the given load type found in the assemblies.</summary>
        public static void RunInitializeOnLoadMethods(RuntimeInitializeLoadType loadType, params Assembly[] assemblies)
        {
            foreach (var asm in assemblies)
                foreach (var type in SafeTypes(asm))
                    foreach (var m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() is RuntimeInitializeOnLoadMethodAttribute a && a.loadType == loadType && m.GetParameters().Length == 0)
                            try { m.Invoke(null, null); } catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
        static IEnumerable<Type> SafeTypes(Assembly a) { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } }

        /// <summary>Does the Unity player's start: installs the main-thread context, runs the
        /// [RuntimeInitializeOnLoadMethod] methods in Unity's order around loading scene 0 (if registered).</summary>
        public static void Boot(params Assembly[] assemblies)
        {
            Install();
            foreach (var t in new[] { RuntimeInitializeLoadType.SubsystemRegistration, RuntimeInitializeLoadType.AfterAssembliesLoaded, RuntimeInitializeLoadType.BeforeSplashScreen, RuntimeInitializeLoadType.BeforeSceneLoad })
                RunInitializeOnLoadMethods(t, assemblies);
            if (s_BuildScenes.ContainsKey(0)) LoadSceneNow(0);
            RunInitializeOnLoadMethods(RuntimeInitializeLoadType.AfterSceneLoad, assemblies);
        }

        // ================= scenes =================
        /// <summary>Loads a registered build-index scene now: unloads the others (Single), builds, wakes its objects.</summary>
        public static Scene LoadSceneNow(int buildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var (name, builder) = s_BuildScenes[buildIndex];
            var s = BuildScene(name, buildIndex, builder);
            ActivateScene(s, mode);
            return new Scene(s);
        }
        internal static SceneData BuildScene(string name, int buildIndex, Action<Scene> builder)
        {
            var s = new SceneData { name = name, buildIndex = buildIndex };
            using (SceneData.BuildInto(s)) builder(new Scene(s));
            return s;
        }
        internal static void ActivateScene(SceneData s, LoadSceneMode mode)
        {
            var unload = mode == LoadSceneMode.Single ? SceneData.s_Loaded.ToList() : new List<SceneData>();
            if (mode == LoadSceneMode.Single || SceneData.s_Active == null) SceneData.s_Active = s;
            foreach (var old in unload) UnloadScene(old);
            SceneData.s_Loaded.Add(s);
            s.isLoaded = true;
            foreach (var root in s.roots.ToList()) Refresh(root);
        }
        internal static void UnloadScene(SceneData s)
        {
            if (s == null || !SceneData.s_Loaded.Contains(s)) return;
            foreach (var root in s.roots.ToList()) DestroyNow(root);
            SceneData.s_Loaded.Remove(s);
            s.isLoaded = false;
            if (SceneData.s_Active == s) SceneData.s_Active = SceneData.s_Loaded.FirstOrDefault();
        }

        // ================= lifecycle =================
        static readonly List<Behaviour> s_Behaviours = new List<Behaviour>();
        static readonly List<Behaviour> s_StartQueue = new List<Behaviour>();
        static bool s_AnyDestroyed;

        internal static void Register(Behaviour b) => s_Behaviours.Add(b);

        /// <summary>Brings one behaviour's Awake / OnEnable / OnDisable state in line with its object and enabled flag.</summary>
        internal static void Sync(Behaviour b)
        {
            if (b.m_Destroyed) return;
            bool active = b.gameObject.IsLiveAndActive;
            if (active && !b.m_Awoken)
            {
                b.m_Awoken = true;
                SendMessage(b, "Awake");
                if (b.m_Destroyed) return;
                active = b.gameObject.IsLiveAndActive;
            }
            bool run = active && b.enabled && b.m_Awoken;
            if (run && !b.m_Running)
            {
                b.m_Running = true;
                if (!b.m_Started) s_StartQueue.Add(b);
                SendMessage(b, "OnEnable");
            }
            else if (!run && b.m_Running)
            {
                b.m_Running = false;
                SendMessage(b, "OnDisable");
                if (!b.gameObject.IsLiveAndActive && b is MonoBehaviour mb) StopCoroutines(mb, c => true);
            }
        }

        /// <summary>Syncs every behaviour in the object's hierarchy, parents first.</summary>
        internal static void Refresh(GameObject go)
        {
            foreach (var t in go.transform.SelfAndDescendants().ToList())
                foreach (var c in t.gameObject.m_Components.ToList())
                    if (c is Behaviour b) Sync(b);
        }

        static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name, int argCount = -1)
        {
            if (s_Methods.TryGetValue((type, name, argCount), out var m)) return m;
            for (var t = type; t != null && t != typeof(Object) && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(x => x.Name == name && !x.IsGenericMethodDefinition && (argCount < 0 || x.GetParameters().Length == argCount));
            return s_Methods[(type, name, argCount)] = m;
        }
        /// <summary>Calls the named message method (any visibility) if the object's class has one; exceptions are logged as Unity does.</summary>
        internal static object SendMessage(object target, string name, params object[] args)
        {
            var m = FindMethod(target.GetType(), name, args.Length);
            if (m == null) return null;
            try { return m.Invoke(target, args.Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }
        static void Broadcast(string message, params object[] args)
        {
            foreach (var b in s_Behaviours.ToArray())
                if (!b.m_Destroyed && b.m_Awoken && b.gameObject.IsLiveAndActive) SendMessage(b, message, args);
        }

        // ================= destroy =================
        static readonly List<Object> s_DestroyQueue = new List<Object>();
        static readonly List<(Object obj, float at)> s_DelayedDestroy = new List<(Object, float)>();
        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
            if (t > 0f) s_DelayedDestroy.Add((obj, Time.time + t));
            else if (!s_DestroyQueue.Contains(obj)) s_DestroyQueue.Add(obj);
        }
        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
            s_AnyDestroyed = true;
            switch (obj)
            {
                case GameObject go:
                    if (go.m_Dying) return;
                    go.m_Dying = true;
                    var all = go.transform.SelfAndDescendants().ToList();
                    Refresh(go);
                    foreach (var t in all)
                        foreach (var c in t.gameObject.m_Components.ToList())
                            if (c is Behaviour b && b.m_Awoken && !b.m_Destroyed) SendMessage(b, "OnDestroy");
                    var tr = go.transform;
                    if (tr.m_Parent != null) tr.m_Parent.children.Remove(tr);
                    else go.m_Scene?.roots.Remove(go);
                    foreach (var t in all)
                    {
                        t.gameObject.m_Destroyed = true;
                        foreach (var c in t.gameObject.m_Components) Finish(c);
                    }
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component comp:
                    if (comp is Behaviour bh)
                    {
                        if (bh.m_Running) { bh.m_Running = false; SendMessage(bh, "OnDisable"); }
                        if (bh.m_Awoken) SendMessage(bh, "OnDestroy");
                    }
                    comp.gameObject.m_Components.Remove(comp);
                    Finish(comp);
                    break;
                default:
                    if (obj is ScriptableObject) { SendMessage(obj, "OnDisable"); SendMessage(obj, "OnDestroy"); }
                    obj.m_Destroyed = true;
                    break;
            }
        }
        static void Finish(Component c)
        {
            c.m_Destroyed = true;
            if (c is Behaviour b) b.m_Running = false;
            if (c is MonoBehaviour mb) { StopCoroutines(mb, x => true); CancelInvoke(mb, null); }
        }

        // ================= coroutines and Invoke =================
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { m_Owner = owner, m_Routine = routine };
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }
        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var c in s_Coroutines) if (c.m_Owner == (object)owner && !c.m_Done && match(c)) c.m_Done = true;
        }
        static bool Ready(Coroutine co, bool endOfFrame)
        {
            switch (co.m_Wait)
            {
                case WaitForEndOfFrame _: return endOfFrame;
                case var _ when endOfFrame: return false;
                case WaitForSeconds _: return Time.frameCount > co.m_LastFrame && Time.time >= co.m_ResumeAt;
                case Coroutine c: return c.m_Done;
                case AsyncOperation op: return op.isDone;
                case CustomYieldInstruction cy: return Time.frameCount > co.m_LastFrame && !cy.keepWaiting;
                default: return Time.frameCount > co.m_LastFrame;
            }
        }
        static void Advance(Coroutine co)
        {
            while (!co.m_Done)
            {
                if (co.m_Stack.Count == 0) { co.m_Done = true; return; }
                var top = co.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.m_Done = true; return; }
                if (co.m_Done) return;
                if (!more) { co.m_Stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { co.m_Stack.Push(nested); continue; }
                co.m_Wait = y;
                co.m_LastFrame = Time.frameCount;
                if (y is WaitForSeconds w) co.m_ResumeAt = Time.time + w.m_Seconds;
                return;
            }
        }
        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in s_Coroutines.ToArray())
                if (!co.m_Done && Ready(co, endOfFrame)) Advance(co);
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        sealed class Invocation { public MonoBehaviour owner; public string name; public float at; public int frame; }
        static readonly List<Invocation> s_Invokes = new List<Invocation>();
        internal static void AddInvoke(MonoBehaviour b, string name, float time) =>
            s_Invokes.Add(new Invocation { owner = b, name = name, at = Time.time + time, frame = Time.frameCount });
        internal static void CancelInvoke(MonoBehaviour b, string name) => s_Invokes.RemoveAll(i => i.owner == (object)b && (name == null || i.name == name));
        internal static bool IsInvoking(MonoBehaviour b, string name) => s_Invokes.Any(i => i.owner == (object)b && (name == null || i.name == name));
        static void RunInvokes()
        {
            foreach (var inv in s_Invokes.ToArray())
            {
                if (inv.owner.m_Destroyed) { s_Invokes.Remove(inv); continue; }
                if (inv.frame >= Time.frameCount || Time.time < inv.at || !inv.owner.gameObject.IsLiveAndActive) continue;
                s_Invokes.Remove(inv);
                SendMessage(inv.owner, inv.name);
            }
        }

        // ================= async work, next-frame callbacks, main-thread context =================
        static readonly List<Func<bool>> s_Pollers = new List<Func<bool>>();
        static readonly List<Action> s_NextFrame = new List<Action>();
        /// <summary>Calls poll once per frame, on the main thread, until it returns true (used by async operations).</summary>
        internal static void AddPoller(Func<bool> poll) => s_Pollers.Add(poll);
        /// <summary>Runs the action at the start of the next frame.</summary>
        internal static void NextFrame(Action a) => s_NextFrame.Add(a);

        sealed class MainThreadContext : SynchronizationContext
        {
            readonly ConcurrentQueue<(SendOrPostCallback d, object s)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));
            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread.ManagedThreadId == s_MainThreadId) { d(state); return; }
                using (var done = new ManualResetEventSlim())
                {
                    Post(s => { try { d(s); } finally { done.Set(); } }, state);
                    done.Wait();
                }
            }
            public override SynchronizationContext CreateCopy() => this;
            public void Drain()
            {
                for (int n = queue.Count; n > 0 && queue.TryDequeue(out var w); n--)
                    try { w.d(w.s); } catch (Exception e) { Debug.LogException(e); }
            }
        }
        static readonly MainThreadContext s_Context = new MainThreadContext();
        static int s_MainThreadId = -1;
        /// <summary>Makes the calling thread the main thread: installs the SynchronizationContext whose posted work runs once per frame.</summary>
        public static void Install()
        {
            s_MainThreadId = Thread.CurrentThread.ManagedThreadId;
            if (SynchronizationContext.Current != s_Context) SynchronizationContext.SetSynchronizationContext(s_Context);
        }
        public static bool IsMainThread => Thread.CurrentThread.ManagedThreadId == s_MainThreadId;

        // ================= frames =================
        /// <summary>Frame length used by Step() and the fixed-step helpers.</summary>
        public static float FixedStep { get; set; } = 1f / 60f;
        /// <summary>Milliseconds each fixed-step frame yields to other threads, so I/O progresses while simulated time runs.</summary>
        public static int FixedStepSleepMs { get; set; } = 1;
        /// <summary>Raised after each FixedUpdate, where Unity steps its physics.</summary>
        public static event Action FixedUpdated;
        /// <summary>Raised every frame after FixedUpdate, before Start and Update (for the stand-in input system's update).</summary>
        public static event Action PreUpdating;
        /// <summary>Raised every frame after the behaviours' Update (for stand-in plug-ins such as tweens).</summary>
        public static event Action Updating;
        /// <summary>Raised every frame after the behaviours' LateUpdate.</summary>
        public static event Action LateUpdating;
        public static bool QuitRequested { get; private set; }
        public static int ExitCode { get; private set; }
        static float s_FixedAccumulator;

        public static void Step() => Step(FixedStep);
        /// <summary>Runs one frame of deltaTime seconds (unscaled).</summary>
        public static void Step(float deltaTime)
        {
            Install();
            SceneData.EnsureActive();
            Time.frameCount++;
            Time.unscaledDeltaTime = deltaTime;
            Time.realtimeSinceStartup += deltaTime;
            Time.deltaTime = Mathf.Min(deltaTime, Time.maximumDeltaTime) * Time.timeScale;
            Time.time += Time.deltaTime;

            // deferred scene loads and callbacks, then async operations
            var next = s_NextFrame.ToArray(); s_NextFrame.Clear();
            foreach (var a in next) Guard(a);
            foreach (var p in s_Pollers.ToArray())
            {
                bool done = true;
                try { done = p(); } catch (Exception e) { Debug.LogException(e); }
                if (done) s_Pollers.Remove(p);
            }

            // FixedUpdate, at the fixed rate
            s_FixedAccumulator += Time.deltaTime;
            var frameDelta = Time.deltaTime;
            for (int i = 0; s_FixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f; i++)
            {
                s_FixedAccumulator -= Time.fixedDeltaTime;
                if (i >= 10) continue;
                Time.deltaTime = Time.fixedDeltaTime;
                RunStarts();
                RunMessage("FixedUpdate");
                Guard(FixedUpdated);
            }
            Time.deltaTime = frameDelta;

            Guard(PreUpdating);
            RunStarts();
            RunMessage("Update");
            Guard(Updating);
            RunInvokes();
            RunCoroutines(false);
            RunMessage("LateUpdate");
            Guard(LateUpdating);
            RunMessage("OnGUI");
            RunCoroutines(true);

            // destruction: scheduled with a delay, then this frame's
            foreach (var d in s_DelayedDestroy.ToArray())
                if (Time.time >= d.at) { s_DelayedDestroy.Remove(d); ScheduleDestroy(d.obj, 0f); }
            while (s_DestroyQueue.Count > 0)
            {
                var batch = s_DestroyQueue.ToArray(); s_DestroyQueue.Clear();
                foreach (var o in batch) DestroyNow(o);
            }
            if (s_AnyDestroyed) { s_Behaviours.RemoveAll(b => b.m_Destroyed); s_AnyDestroyed = false; }

            s_Context.Drain();
        }
        static void Guard(Action a) { try { a?.Invoke(); } catch (Exception e) { Debug.LogException(e); } }
        static void RunStarts()
        {
            while (s_StartQueue.Count > 0)
            {
                var batch = s_StartQueue.ToArray(); s_StartQueue.Clear();
                foreach (var b in batch)
                {
                    if (b.m_Started || !b.m_Running || b.m_Destroyed) continue;
                    b.m_Started = true;
                    if (SendMessage(b, "Start") is IEnumerator e && b is MonoBehaviour mb && mb.gameObject.IsLiveAndActive) StartCoroutine(mb, e);
                }
            }
        }
        static void RunMessage(string message)
        {
            foreach (var b in s_Behaviours.ToArray())
                if (b.m_Running && b.m_Started && !b.m_Destroyed) SendMessage(b, message);
        }

        /// <summary>Runs fixed-step frames until the condition holds; false if timeoutSeconds of real time pass first.</summary>
        public static bool RunUntil(Func<bool> condition, float timeoutSeconds = 30f)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds >= timeoutSeconds || QuitRequested) return false;
                Step(FixedStep);
                if (FixedStepSleepMs > 0) Thread.Sleep(FixedStepSleepMs);
            }
            return true;
        }
        /// <summary>Runs fixed-step frames covering the given simulated seconds.</summary>
        public static void RunFor(float seconds)
        {
            for (float t = 0f; t < seconds - 1e-5f && !QuitRequested; t += FixedStep)
            {
                Step(FixedStep);
                if (FixedStepSleepMs > 0) Thread.Sleep(FixedStepSleepMs);
            }
        }
        /// <summary>Runs real-time frames (paced to Application.targetFrameRate, 60 if unset) until the condition holds or the timeout passes.</summary>
        public static bool RunRealtimeUntil(Func<bool> condition, float timeoutSeconds = float.PositiveInfinity)
        {
            var clock = Stopwatch.StartNew();
            double last = 0;
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds >= timeoutSeconds || QuitRequested) return false;
                double frame = 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
                double wait = last + frame - clock.Elapsed.TotalSeconds;
                if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
                double now = clock.Elapsed.TotalSeconds;
                Step((float)(now - last));
                last = now;
            }
            return true;
        }
        /// <summary>Runs real-time frames for the given seconds.</summary>
        public static void RunRealtime(float seconds) { var clock = Stopwatch.StartNew(); RunRealtimeUntil(() => clock.Elapsed.TotalSeconds >= seconds); }

        // ================= application messages =================
        /// <summary>Sends OnApplicationFocus(focus) to the active behaviours, as when the app gains or loses focus.</summary>
        public static void SendApplicationFocus(bool focus) { Broadcast("OnApplicationFocus", focus); }
        /// <summary>Sends OnApplicationPause(pause) to the active behaviours, as when the app goes to or returns from the background.</summary>
        public static void SendApplicationPause(bool pause) => Broadcast("OnApplicationPause", pause);
        internal static void Quit(int exitCode)
        {
            if (QuitRequested) return;
            QuitRequested = true; ExitCode = exitCode;
            Broadcast("OnApplicationQuit");
            Guard(Application.RaiseQuitting);
            foreach (var s in SceneData.Loaded.ToList()) foreach (var root in s.roots.ToList()) DestroyNow(root);
        }

        /// <summary>Destroys every object and clears the loop's state, time and (optionally) the registries, for a fresh start in the same process.</summary>
        public static void Reset(bool clearRegistries = true)
        {
            foreach (var s in SceneData.Loaded.ToList()) foreach (var root in s.roots.ToList()) DestroyNow(root);
            s_Behaviours.Clear(); s_StartQueue.Clear(); s_Coroutines.Clear(); s_Invokes.Clear();
            s_DestroyQueue.Clear(); s_DelayedDestroy.Clear(); s_Pollers.Clear(); s_NextFrame.Clear();
            s_Context.Drain();
            SceneData.ResetAll();
            s_AssetCache.Clear();
            AddressableAssets.Addressables.s_Loaded.Clear();
            if (clearRegistries) { s_BuildScenes.Clear(); s_AddressScenes.Clear(); s_Assets.Clear(); }
            Time.time = Time.realtimeSinceStartup = Time.deltaTime = Time.unscaledDeltaTime = 0f;
            // The frame count goes on, so a press stamped with an earlier run's frame is never "this frame".
            Time.timeScale = 1f; s_FixedAccumulator = 0f;
            QuitRequested = false; ExitCode = 0;
            Application.openedURLs.Clear();
        }
    }
}
