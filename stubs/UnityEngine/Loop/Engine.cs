// Stand-in for Unity's player loop (engine internals): UnityEngine.Engine is the frame loop that a host (player/) or a test drives.
//
// How a host uses it:
//   Engine.SetPaths(root)                      -> Application.dataPath/persistentDataPath/streamingAssetsPath/temporaryCachePath
//                                                 become real folders under root (created); Resources.Load reads root/Resources.
//   Engine.RegisterScene("Main", scene => ...)  -> what a scene holds: the callback builds its GameObjects (SceneManager.LoadScene runs it);
//                                                 as when Unity loads a scene, Awake/OnEnable run after the callback, once all objects exist.
//   Engine.Boot(assemblies, "Main")            -> runs [RuntimeInitializeOnLoadMethod] methods in their load order around loading the first scene.
//   Engine.Tick() / Engine.Tick(dt)            -> one frame: Start, FixedUpdate, Update, Invoke, coroutines, main-thread posts, LateUpdate,
//                                                 end-of-frame coroutines, deferred Destroy.
//   Engine.RunUntilQuit()                      -> ticks at Application.targetFrameRate (60 if unset) until Application.Quit(code); returns the code.
//   Engine.Reset()                             -> destroys every object and clears time, scenes and queues (between tests).
//   Engine.SimulatedRealtime = true            -> realtimeSinceStartup follows the Tick(dt) clock (deterministic tests).
//   Engine.SetFocus(bool) / SetPause(bool)     -> OnApplicationFocus / OnApplicationPause to every script.
//   Input.Simulate*/SetAxis, Screen.width/...  -> device state the host or a test sets; read by scripts in the next frame.
// To give a component its inspector fields before Awake, build its GameObject inactive, add components, set fields, then SetActive(true).
// Engine.CreatePrefab(name) makes a template GameObject outside every scene (no life cycle) for Instantiate;
// Resources.Register(path, obj) makes it loadable by Resources.Load; LayerMask.SetLayerName names the project's layers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        static UnitySynchronizationContext s_Context;
        static readonly List<Object> s_DestroyQueue = new List<Object>();
        static readonly List<(double due, Action action)> s_Scheduled = new List<(double, Action)>();
        static int s_LoopDepth;
        static DateTime s_LastTick;
        static bool s_QuitRequested;
        static int s_ExitCode;

        /// <summary>Engine-side passes that run each frame after Update and coroutines, before LateUpdate (video clocks and the like).</summary>
        internal static event Action BeforeLateUpdate;

        /// <summary>True while a frame is being run (Destroy is then deferred to the end of the frame, as in Unity).</summary>
        public static bool IsInsideLoop => s_LoopDepth > 0;

        public static bool QuitRequested => s_QuitRequested;

        /// <summary>When true, Time.realtimeSinceStartup advances only with the unscaled frame times given to Tick (deterministic tests);
        /// when false (default) it is the real clock, as in Unity.</summary>
        public static bool SimulatedRealtime { get; set; }

        public static int ExitCode => s_ExitCode;

        /// <summary>True (default): the engine plays a batch-mode player without a graphics device, as on a server. False: a
        /// windowed player with a graphics device (Application.isBatchMode false, SystemInfo.graphicsDeviceType not Null),
        /// though nothing is drawn. Reset sets it back to true.</summary>
        public static bool Headless { get; set; } = true;

        /// <summary>The main-thread SynchronizationContext (installed on the thread that first calls Boot/Tick/EnsureMainThread).</summary>
        public static SynchronizationContext MainThreadContext => EnsureMainThread();

        internal static bool IsMainThreadOrUnset => s_Context == null || s_Context.MainThreadId == -1 || Thread.CurrentThread.ManagedThreadId == s_Context.MainThreadId;

        public static bool IsMainThread => s_Context != null && Thread.CurrentThread.ManagedThreadId == s_Context.MainThreadId;

        /// <summary>The main-thread context once the engine has one (null before any Boot/Tick/EnsureMainThread).</summary>
        internal static SynchronizationContext ContextIfStarted => s_Context;

        public static SynchronizationContext EnsureMainThread()
        {
            if (s_Context == null)
                s_Context = new UnitySynchronizationContext(Thread.CurrentThread.ManagedThreadId);
            else if (s_Context.MainThreadId == -1)
                s_Context.MainThreadId = Thread.CurrentThread.ManagedThreadId;
            if (Thread.CurrentThread.ManagedThreadId == s_Context.MainThreadId && SynchronizationContext.Current != s_Context)
                SynchronizationContext.SetSynchronizationContext(s_Context);
            return s_Context;
        }

        /// <summary>Unbinds the main thread (after Reset, when the thread that drove the loop is done): the next Boot/Tick/EnsureMainThread
        /// makes the calling thread the main thread, as a fresh player would.</summary>
        public static void ReleaseMainThread()
        {
            if (s_Context != null && SynchronizationContext.Current == s_Context) SynchronizationContext.SetSynchronizationContext(null);
            if (s_Context != null) s_Context.MainThreadId = -1;
        }

        /// <summary>Runs every action posted to the main-thread context so far.</summary>
        public static void RunPostedWork() => s_Context?.Exec();

        // ---- host setup ----

        public static void SetPaths(string root)
        {
            root = Path.GetFullPath(root);
            Application.SetPaths(
                Path.Combine(root, "Data"),
                Path.Combine(root, "Persistent"),
                Path.Combine(root, "Data", "StreamingAssets"),
                Path.Combine(root, "Cache"));
            Resources.RootFolder = Path.Combine(root, "Data", "Resources");
            Directory.CreateDirectory(Resources.RootFolder);
        }

        public static void SetPaths(string dataPath, string persistentDataPath, string streamingAssetsPath, string temporaryCachePath)
            => Application.SetPaths(dataPath, persistentDataPath, streamingAssetsPath, temporaryCachePath);

        public static void RegisterScene(string name, Action<Scene> populate) => SceneManager.Register(name, populate);

        /// <summary>Makes a GameObject that lives outside every scene (a prefab asset): no Awake/Start, not found by Find, cloned by Instantiate.</summary>
        public static GameObject CreatePrefab(string name)
        {
            var go = new GameObject(name);
            go.m_IsAsset = true;
            go.m_Scene.RemoveRoot(go);
            go.m_Scene = default;
            return go;
        }

        /// <summary>Makes a ScriptableObject as an asset loads: its serialized fields are set first, then Awake/OnEnable run.</summary>
        public static T CreateAsset<T>(string name, Action<T> fields) where T : ScriptableObject
        {
            var asset = (T)Activator.CreateInstance(typeof(T), true);
            asset.name = name;
            fields(asset);
            Lifecycle.ScriptableObjectCreated(asset);
            return asset;
        }

        /// <summary>Runs the [RuntimeInitializeOnLoadMethod] methods of one load type found in the given assemblies.</summary>
        public static void RunRuntimeInitializeMethods(RuntimeInitializeLoadType loadType, IEnumerable<Assembly> assemblies)
        {
            EnsureMainThread();
            foreach (var asm in assemblies)
            {
                Type[] types;
                try { types = asm.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types)
                {
                    MethodInfo[] methods;
                    try { methods = t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly); }
                    catch { continue; }
                    foreach (var m in methods)
                    {
                        var attr = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>(false);
                        if (attr == null || attr.loadType != loadType || m.GetParameters().Length != 0 || m.ContainsGenericParameters) continue;
                        try { m.Invoke(null, null); }
                        catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
                    }
                }
            }
        }

        /// <summary>Starts the player: initializers before the scene, the first scene (if named), then the AfterSceneLoad initializers.</summary>
        public static void Boot(IEnumerable<Assembly> assemblies, string firstScene = null)
        {
            EnsureMainThread();
            var list = assemblies.ToList();
            RunRuntimeInitializeMethods(RuntimeInitializeLoadType.SubsystemRegistration, list);
            RunRuntimeInitializeMethods(RuntimeInitializeLoadType.AfterAssembliesLoaded, list);
            RunRuntimeInitializeMethods(RuntimeInitializeLoadType.BeforeSplashScreen, list);
            RunRuntimeInitializeMethods(RuntimeInitializeLoadType.BeforeSceneLoad, list);
            if (!string.IsNullOrEmpty(firstScene))
            {
                // Unity has the first scene loading when BeforeSceneLoad runs: what those methods create belongs to it.
                var early = SceneManager.GetActiveScene().GetRootGameObjects();
                foreach (var go in early) SceneManager.MoveToDontDestroyOnLoad(go);
                SceneManager.LoadScene(firstScene);
                foreach (var go in early)
                    if (go != null) SceneManager.MoveGameObjectToScene(go, SceneManager.GetActiveScene());
            }
            RunRuntimeInitializeMethods(RuntimeInitializeLoadType.AfterSceneLoad, list);
        }

        // ---- frame loop ----

        /// <summary>One frame with the real time elapsed since the last frame (clamped to Time.maximumDeltaTime).</summary>
        public static bool Tick()
        {
            var now = DateTime.UtcNow;
            float dt = s_LastTick == default ? 1f / 60f : (float)(now - s_LastTick).TotalSeconds;
            s_LastTick = now;
            if (Time.captureDeltaTime > 0f) dt = Time.captureDeltaTime;
            else if (Time.captureFramerate > 0) dt = 1f / Time.captureFramerate;
            else dt = Math.Min(dt, Time.maximumDeltaTime);
            return Tick(dt);
        }

        /// <summary>One frame that advances the clock by deltaTime seconds (unscaled). Returns false once Application.Quit was called.</summary>
        public static bool Tick(float deltaTime)
        {
            EnsureMainThread();
            if (s_QuitRequested) return false;
            // The thread that drives the frames works under the main-thread context, even when the loop moved to it from another
            // thread (an async void method started there then resumes in a frame instead of on that thread's own context).
            SynchronizationContext.SetSynchronizationContext(s_Context);
            s_LoopDepth++;
            try
            {
                Time.s_FrameCount++;
                Time.s_UnscaledDeltaTime = deltaTime;
                Time.s_UnscaledTime += deltaTime;
                Time.s_SimulatedRealtime += deltaTime;
                Time.s_DeltaTime = deltaTime * Time.timeScale;
                Time.s_Time += Time.s_DeltaTime;
                Time.s_SmoothDeltaTime = Time.s_SmoothDeltaTime == 0 ? Time.s_DeltaTime : Time.s_SmoothDeltaTime * 0.8f + Time.s_DeltaTime * 0.2f;

                Input.BeginFrame();
                s_Context.Exec();
                RunScheduled();
                SceneManager.ProcessAsyncOperations();
                AsyncOperation.ProcessPending();
                Lifecycle.RunPendingStarts();

                float fixedDt = Time.fixedDeltaTime;
                int steps = 0;
                while (Time.s_FixedTime + fixedDt <= Time.s_Time && steps < 50)
                {
                    Time.s_FixedTime += fixedDt;
                    Time.s_FixedUnscaledTime += fixedDt;
                    Time.s_InFixedTimeStep = true;
                    try
                    {
                        Lifecycle.CallAll("FixedUpdate");
                        TriggerContacts.Step();
                        CoroutineRunner.ResumeKind(CoroutineRunner.WaitKind.FixedUpdate);
                    }
                    finally { Time.s_InFixedTimeStep = false; }
                    steps++;
                }
                if (steps == 50) Time.s_FixedTime = Time.s_Time;

                Lifecycle.CallAll("Update");
                Invoker.Run();
                CoroutineRunner.ResumeAfterUpdate();
                s_Context.Exec();
                BeforeLateUpdate?.Invoke();
                Animations.ParentConstraint.EvaluateAll();
                Lifecycle.CallAll("LateUpdate");
                CoroutineRunner.ResumeKind(CoroutineRunner.WaitKind.EndOfFrame);
                FlushDestroyQueue();
                Input.EndFrame();
            }
            finally
            {
                s_LoopDepth--;
            }
            if (s_QuitRequested) FinishQuit();
            return !s_QuitRequested;
        }

        /// <summary>Ticks until Application.Quit; returns the exit code. maxSeconds (if > 0) stops the loop after that much real time (returns -1).</summary>
        public static int RunUntilQuit(double maxSeconds = 0)
        {
            EnsureMainThread();
            var started = DateTime.UtcNow;
            while (!s_QuitRequested)
            {
                var frameStart = DateTime.UtcNow;
                Tick();
                if (s_QuitRequested) break;
                if (maxSeconds > 0 && (DateTime.UtcNow - started).TotalSeconds > maxSeconds) return -1;
                int fps = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
                var wait = TimeSpan.FromSeconds(1.0 / fps) - (DateTime.UtcNow - frameStart);
                if (wait > TimeSpan.Zero) s_Context.m_Posted.WaitOne(wait);
            }
            return s_ExitCode;
        }

        internal static void RequestQuit(int exitCode)
        {
            if (!IsMainThreadOrUnset)
            {
                s_Context.Post(_ => RequestQuit(exitCode), null);
                return;
            }
            if (s_QuitRequested) return;
            if (!Application.RaiseWantsToQuit()) return;
            s_ExitCode = exitCode;
            s_QuitRequested = true;
            if (!IsInsideLoop) FinishQuit();
        }

        static bool s_QuitFinished;

        static void FinishQuit()
        {
            if (s_QuitFinished) return;
            s_QuitFinished = true;
            Lifecycle.BroadcastToAll("OnApplicationQuit", null);
            Application.RaiseQuitting();
            // As when Unity's player shuts down: every object in every scene is disabled, then destroyed.
            Lifecycle.DisableAll();
            foreach (var root in SceneManager.AllRootObjects().ToArray())
                if (!root.m_Destroyed) Object.DestroyImmediate(root);
            foreach (var o in Object.LiveObjects().OfType<ScriptableObject>().ToArray())
                Object.DestroyImmediate(o);
        }

        internal static void Schedule(double due, Action action) => s_Scheduled.Add((due, action));

        static void RunScheduled()
        {
            if (s_Scheduled.Count == 0) return;
            var due = s_Scheduled.Where(s => s.due <= Time.timeAsDouble).ToList();
            foreach (var d in due)
            {
                s_Scheduled.Remove(d);
                try { d.action(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void QueueDestroy(Object obj) => s_DestroyQueue.Add(obj);

        static void FlushDestroyQueue()
        {
            while (s_DestroyQueue.Count > 0)
            {
                var batch = s_DestroyQueue.ToArray();
                s_DestroyQueue.Clear();
                foreach (var o in batch)
                {
                    if (o.m_Destroyed) continue;
                    o.DestroyNow();
                }
            }
        }

        /// <summary>Sends OnApplicationFocus/OnApplicationPause to every script (hosts and tests play the platform's part).</summary>
        public static void SetFocus(bool focused)
        {
            Application.s_IsFocused = focused;
            Lifecycle.BroadcastToAll("OnApplicationFocus", focused);
            Application.RaiseFocusChanged(focused);
        }

        public static void SetPause(bool paused) => Lifecycle.BroadcastToAll("OnApplicationPause", paused);

        /// <summary>Destroys every object and clears the loop's state (time, scenes, queues, quit flag).</summary>
        public static void Reset()
        {
            s_LoopDepth = 0;
            foreach (var o in Object.LiveObjects().ToArray())
            {
                if (o is GameObject go && go.transform.parent == null) Object.DestroyImmediate(go);
            }
            foreach (var o in Object.LiveObjects().ToArray())
                if (!(o is Component) && !(o is GameObject)) o.MarkDestroyed();
            s_DestroyQueue.Clear();
            s_Scheduled.Clear();
            Lifecycle.Reset();
            CoroutineRunner.Reset();
            Invoker.Reset();
            SceneManager.Reset();
            Time.Reset();
            Input.ResetState();
            AsyncOperation.ResetPending();
            s_QuitRequested = false;
            s_QuitFinished = false;
            s_ExitCode = 0;
            Headless = true;
            s_LastTick = default;
            // The next thread that boots or ticks the engine becomes its main thread; the context stays, without the work posted to it.
            if (s_Context != null) s_Context.MainThreadId = -1;
            s_Context?.Clear();
        }
    }
}
