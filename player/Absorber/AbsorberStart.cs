using System;
using System.IO;
using _Absorber.Infrastructure.Managers.Absorber;
using UnityEngine;

namespace Absorber.Player
{
    /// <summary>
    /// The start of the Absorber app (`player absorber [the app's arguments]`): runs the [RuntimeInitializeOnLoadMethod]
    /// methods, builds the start scene (AbsorberBootstrapper and the objects around it) and runs the frame loop until the
    /// app quits. The app reads its own arguments (-AppMode, -ServerIp, -Services, ...) from the command line and its
    /// ApplicationSettings.json from the persistent data folder, as in a Unity build.
    /// </summary>
    public static class AbsorberStart
    {
        public static int Run(string[] args)
        {
            var options = AbsorberStartOptions.FromArgs(args);
            Console.CancelKeyPress += (_, e) =>
            {
                e.Cancel = true;
                Engine.MainThreadContext.Post(_ => Application.Quit(), null);
            };
            Start(options);
            Debug.Log("Absorber: started; running the frame loop until the app quits (Ctrl+C quits).");
            return Engine.RunUntilQuit();
        }

        /// <summary>Boots the engine into the start scene (the first frame is not run yet).</summary>
        public static AbsorberSession Start(AbsorberStartOptions options)
        {
            Engine.Reset();
            Engine.Headless = !options.Windowed;
            Directory.CreateDirectory(options.RootFolder);
            Engine.SetPaths(options.RootFolder);
            // StreamingAssets ship with the player (the EGM96 geoid grid GeoidHeights loads at start).
            Engine.SetPaths(Application.dataPath, Application.persistentDataPath,
                Path.Combine(AppContext.BaseDirectory, "Absorber", "Data", "StreamingAssets"), Application.temporaryCachePath);
            Directory.CreateDirectory(Application.persistentDataPath);
            AbsorberResources.Register();
            // The project's tag manager (not in the repository) names the layer locatables' bounds are picked on.
            LayerMask.SetLayerName(9, "ObjectManipulator");
            // Unity's dedicated-server build target (the app checks the platform, not a setting).
            Application.platform = options.DedicatedServer ? RuntimePlatform.LinuxServer : RuntimePlatform.LinuxPlayer;
            Debug.Log($"Absorber: starting in {options.RootFolder}{(options.DedicatedServer ? " as dedicated-server build" : "")}");

            var session = new AbsorberSession(options);
            AbsorberScenes.Register(session);
            AbsorberContent.Register();
            AbsorberXr.Register();
            AbsorberFeatures.Register();
            AbsorberMapillary.Register();
            AbsorberDevices.Register();
            Engine.Boot(new[] { typeof(AbsorberBootstrapper).Assembly }, AbsorberScenes.StartSceneName);
            session.ConnectionApproval.Password = session.Bootstrapper.debugPassword = options.Password;
            return session;
        }
    }
}
