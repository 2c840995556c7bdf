using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using CalriNia.Player.Ares;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using Xunit;

namespace Tests.CalriNiaServices
{
    /// <summary>Starts the ARES app once through the player's start (AresStart) in a temp folder; CalnoDex is a process-wide singleton.</summary>
    public sealed class AresAppFixture : IDisposable
    {
        public AresSession Session { get; }
        public string Root { get; }
        private readonly bool _allServicesInitialized;
        /// <summary>Whether the start reached "all services initialised". A test reads it first: from then on its thread works under the
        /// app's main-thread context, as the app's own calls do (an async void method the test calls resumes in a frame, not on the
        /// test runner's context, which would wait for it after the test).</summary>
        public bool AllServicesInitialized
        {
            get
            {
                SynchronizationContext.SetSynchronizationContext(UnityEngine.Engine.MainThreadContext);
                return _allServicesInitialized;
            }
        }
        /// <summary>CalnoDex's all-services-initialised queue ran every callback the scene's objects registered (none threw).</summary>
        public bool MediatorsInitialized => Session.MediatorsInitialized;
        /// <summary>The product-versioning server the version check's URL setting points at.</summary>
        public Tests.AresShell.LoopbackVersionServer VersionServer { get; } = new Tests.AresShell.LoopbackVersionServer();
        private readonly string _previousDirectory;

        public AresAppFixture()
        {
            Root = Path.Combine(Path.GetTempPath(), "ares-tests-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            // As a player runs in its own folder.
            Directory.CreateDirectory(Root);
            _previousDirectory = Environment.CurrentDirectory;
            Environment.CurrentDirectory = Root;
            var options = new AresStartOptions { RootFolder = Root, VersionUrl = VersionServer.Url };
            // Files a user opens through the launcher: it hands them to the app after the app's registration, on its next request.
            foreach (var file in LauncherFiles) File.WriteAllText(Path.Combine(Root, file), "");
            options.LauncherArguments.AddRange(new[] { Path.Combine(Root, LauncherFiles[0]), "-ignored-flag", Path.Combine(Root, LauncherFiles[1]) });
            options.SettingsCategories.Add(AresConfigurations.SettingsCategory(SettingsCategoryName,
                (MeasurementUnitKey, SettingsValueTypes.Int, 0), ("ShowGrid", SettingsValueTypes.Bool, true)));
            Session = AresStart.Start(options);
            _allServicesInitialized = Session.WaitForAllServicesInitialized(60);
        }

        public static readonly string[] LauncherFiles = { "pump.obj", "valve.fbx" };

        /// <summary>The app's quit asks its runtime broker (AppLauncher from Root/Launcher, on 127.0.0.1:17321) to shut down; it
        /// must be gone before the next test's launcher binds that port, so one that is still listening after a while is ended.</summary>
        private void StopBroker()
        {
            string launcherDir = Path.Combine(Root, LauncherInstall.FolderName);
            for (var waited = 0; waited < 100 && BrokerListening(); waited++) Thread.Sleep(100);
            foreach (var process in Process.GetProcesses())
            {
                try
                {
                    var cwd = new DirectoryInfo($"/proc/{process.Id}/cwd").ResolveLinkTarget(true)?.FullName;
                    if (cwd == launcherDir) { process.Kill(true); process.WaitForExit(); }
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is InvalidOperationException) { }
            }
        }

        private static bool BrokerListening()
        {
            try { using (new TcpClient("127.0.0.1", LauncherInstall.Port)) return true; }
            catch (SocketException) { return false; }
        }

        public const string SettingsCategoryName = "Units";
        public const string MeasurementUnitKey = "MeasurementUnit";

        public void Dispose()
        {
            Session.Quit();
            StopBroker();
            VersionServer.Dispose();
            // Clears the quit flag and the scene for the engine's next user in this process.
            UnityEngine.Engine.Reset();
            // The fixture's thread drove the loop; the engine's next user in this process makes its own thread the main thread.
            UnityEngine.Engine.ReleaseMainThread();
            // CalnoDex's quit flag is static; a CalnoDex made later in this process must wake as in a fresh player.
            CalnoDex.IsDestroying = false;
            Environment.CurrentDirectory = _previousDirectory;
            try { Directory.Delete(Root, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }
    }

    // The engine stand-in is process-wide: this collection runs alone, like the other engine collections.
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class AresAppCollection : ICollectionFixture<AresAppFixture>
    {
        public const string Name = "ARES app (CalnoDex)";
    }
}
