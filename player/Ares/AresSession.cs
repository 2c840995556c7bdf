using System;
using CalriNia.Services.ApplicationSettingsProvider;
using CalriNia.VeldeLin.Core.Application;
using UnityEngine;
using Zenject;

namespace CalriNia.Player.Ares
{
    /// <summary>A running ARES app: the scene objects the start built, and the frame loop to drive it.</summary>
    public sealed class AresSession
    {
        internal AresSession(AresStartOptions options)
        {
            Options = options;
            // Fire-and-forget tasks of the app (Task.Run without await) fail silently; the player logs what they threw.
            System.Threading.Tasks.TaskScheduler.UnobservedTaskException += (_, e) =>
            {
                Debug.LogError("ARES: a background task failed: " + e.Exception.GetBaseException());
                e.SetObserved();
            };
        }

        public AresStartOptions Options { get; }
        public SceneContext SceneContext { get; internal set; }
        public DiContainer Container => SceneContext != null ? SceneContext.Container : null;
        public CalnoDex CalnoDex { get; internal set; }
        public CalnoDexConfiguration Configuration { get; internal set; }
        public SettingsIOMediator SettingsIOMediator { get; internal set; }
        public CalriNia.Services.UserManagementService.UserManagementMediator UserManagementMediator { get; internal set; }
        public CalriNia.Services.InputService.InputHandlerMediator InputHandlerMediator { get; internal set; }

        /// <summary>035's Isar preparation (Windows_IsarComponents_Installer's NonLazy prefab instance).</summary>
        public CalriNia.ARES.Systems.AppInitialization.IsarPreparationMediator IsarPreparationMediator =>
            Container.Resolve<CalriNia.ARES.Systems.AppInitialization.IsarPreparationMediator>();

        /// <summary>The scene objects the installers' inspector fields name, by component type (one per type).</summary>
        public System.Collections.Generic.Dictionary<Type, Component> SceneComponents { get; } = new System.Collections.Generic.Dictionary<Type, Component>();

        /// <summary>The scene's component of the type the installers named.</summary>
        public T SceneComponent<T>() where T : Component => SceneComponents.TryGetValue(typeof(T), out var c) ? (T)c : null;

        /// <summary>Runs frames (real time) until the condition holds; false when it does not within the time given or the app quit.</summary>
        public bool TickUntil(Func<bool> condition, double maxSeconds = 20)
        {
            var until = DateTime.UtcNow.AddSeconds(maxSeconds);
            while (!condition())
            {
                if (DateTime.UtcNow > until || !Engine.Tick()) return condition();
                System.Threading.Thread.Sleep(1);
            }
            return true;
        }

        /// <summary>Runs the given number of frames.</summary>
        public void Tick(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Engine.Tick();
        }

        /// <summary>Runs frames until CalnoDex has raised its all-services-initialised callbacks, the scene's mediators' included.</summary>
        public bool WaitForAllServicesInitialized(double maxSeconds = 30)
        {
            if (!TickUntil(() => AllServicesInitializedRaised && CalnoDex.IsInitialized, maxSeconds)) return false;
            // The queue runs one callback a frame; a queue that stopped (a callback threw) leaves MediatorsInitialized false.
            for (int frame = 0; frame < QueueFrames && !MediatorsInitialized && Engine.Tick(); frame++) { }
            return true;
        }

        /// <summary>Frames the all-services-initialised queue gets to reach the player's watch at its end (one callback a frame).</summary>
        const int QueueFrames = 500;

        /// <summary>Set when CalnoDex's all-services-initialised queue has run every callback the scene's objects registered as they
        /// woke (the mediators' initialisation): the queue stops at the first that throws.</summary>
        public bool MediatorsInitialized { get; internal set; }

        /// <summary>Set by the first of CalnoDex's all-services-initialised callbacks (registered by the start before the scene wakes).</summary>
        public bool AllServicesInitializedRaised { get; internal set; }

        /// <summary>Names the services CalnoDex still waits for (read from its registry) - for the start's log when start-up stalls.</summary>
        public string PendingServices()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            if (CalnoDex == null) return "no CalnoDex" + (ReferenceEquals(CalnoDex, null) ? "" : " (destroyed)") + $" initialised={VeldeLin.Core.Application.CalnoDex.IsInitialized} frame={Time.frameCount}";
            var field = typeof(CalnoDex).GetField("_openInitializations", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            var open = field?.GetValue(CalnoDex) as System.Collections.Generic.IEnumerable<CalriNia.VeldeLin.Core.Services.IVeldeLinService>;
            if (open == null) return "unknown";
            var names = new System.Collections.Generic.List<string>();
            foreach (var s in open) names.Add($"{s.Name} (self-initialised: {s.IsSelfInitialized})");
            return $"registered: {CalnoDex.AreAllServicesRegistered}; waiting for: " + string.Join(", ", names);
        }

        public void Quit(int exitCode = 0)
        {
            Application.Quit(exitCode);
            if (!Engine.QuitRequested) return;
            Engine.Tick();
            // The launcher the app started ends once its last client has left: wait for it (its port is fixed, the next start needs it).
            if (Options.Launcher) LauncherInstall.WaitUntilGone(TimeSpan.FromSeconds(10));
        }
    }
}
