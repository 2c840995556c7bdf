using System.IO;
using System.Linq;
using System.Reflection;
using _Absorber.App.Map.OnlineMaps;
using _Absorber.Core.Managers.Absorber;
using _Absorber.Core.Managers.Scene;
using _Absorber.Core.Utility.FileLock;
using _Absorber.Core.Utility.MathUtils;
using _Absorber.Infrastructure.Managers.Absorber;
using _Absorber.Infrastructure.Managers.AlignmentAdjustment;
using _Absorber.Infrastructure.Managers.Scenes;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Managers.Network;
using _Absorber.Core.Network;
using _Absorber.Core.Singleton;
using _Absorber.Settings.Templates;
using Absorber.Player;
using Newtonsoft.Json.Linq;
using Unity.Netcode;
using UnityEngine;
using Xunit;

namespace Tests.AbsorberStart
{
    /// <summary>`player absorber` as the tests start it: the same AbsorberStart the program runs, in a folder of its own.</summary>
    [Collection(Tests.Absorber.AbsorberEngineCollection.Name)]
    public partial class AbsorberStartTests : System.IDisposable
    {
        // One folder per test process, emptied after each test: the app keeps the path of its boot lock file (in the
        // persistent data folder) for the life of the process, as a player's data folder never moves.
        readonly string _root = Path.Combine(Path.GetTempPath(), "absorber-start-" + System.Environment.ProcessId);

        public AbsorberStartTests()
        {
            // A start earlier in this process (here or in another test class) fixed that path; the test that owned the
            // folder may have deleted it, which the app would take for another instance holding the lock (it waits 15 s).
            var lockPath = (System.Lazy<string>)typeof(BootLockManager).GetField("LockFilePathLazy", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null);
            if (lockPath!.IsValueCreated) Directory.CreateDirectory(Path.GetDirectoryName(lockPath.Value)!);
            // A player loads its services once; a start earlier in this process left them marked loaded, which would let this
            // start's layer managers read the registry before this start's Services.json is in.
            typeof(_Absorber.Infrastructure.Services.Provider.ServicesLoader).GetField("_loadedServices", BindingFlags.NonPublic | BindingFlags.Static)!.SetValue(null, false);
            // Nor may it see the services an earlier start registered (layers of other servers under the same names).
            ((System.Collections.IDictionary)typeof(_Absorber.Infrastructure.Services.Provider.ServiceLocator).GetField("Services", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!).Clear();
            // Nor the message ids a device's data is keyed by, which each start's BeforeSceneLoad reflection adds again.
            ((System.Collections.IList)typeof(_Absorber.Infrastructure.Managers.MapLocatables.Devices.Unity.UnityDeviceData)
                .GetField("MessageIdList", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!).Clear();
            // Nor the toolbox entries an earlier start loaded (its content, destroyed with its engine).
            ((System.Collections.IDictionary)typeof(_Absorber.Infrastructure.AbsorberApp.ToolBox.ToolBoxProvider.ToolBoxEntryProvider)
                .GetField("ActiveEntries", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!).Clear();
            _Absorber.Infrastructure.AbsorberApp.ToolBox.ToolBoxProvider.ToolBoxEntryProvider.BlueprintToolboxMap.Clear();
            Application.logMessageReceivedThreaded += OnLog;
        }

        /// <summary>What the app logs during the test (from any thread), with the stack traces.</summary>
        readonly System.Collections.Concurrent.ConcurrentQueue<(string Text, LogType Type)> _log = new();

        void OnLog(string message, string stackTrace, LogType type) => _log.Enqueue((message + "\n" + stackTrace, type));

        /// <summary>The errors and exceptions logged so far; not the ARES player's reports of tasks collected unobserved, which an
        /// earlier ARES start in this process makes for any task of the process, whenever the collector runs.</summary>
        System.Collections.Generic.List<string> Faults() =>
            _log.Where(e => e.Type is LogType.Error or LogType.Exception && !Tests.Ares.SessionContentSyncTests.Abandoned(e.Text))
                .Select(e => e.Text).ToList();

        public void Dispose()
        {
            Application.logMessageReceivedThreaded -= OnLog;
            if (!Engine.QuitRequested) Application.Quit();
            Engine.Reset();
            // The content catalog a start loaded stays loaded for the process (a player starts once); later tests in this
            // process start from a player that has loaded none.
            typeof(_Absorber.Infrastructure.Managers.Addressable.ContentManager).GetProperty("IsInitialized")!.SetValue(null, false);
            try { Directory.Delete(_root, true); } catch (IOException) { }
        }

        /// <summary>The ApplicationSettings.json a user keeps in the persistent data folder (the defaults the app writes,
        /// with the player's host flag).</summary>
        void WriteSettings(bool isHost, string servicesUrl = "http://127.0.0.1:6062/Services.json", int telemetryPort = 12345,
            string catalogUrl = "http://127.0.0.1:6062/Catalog", string fileServerPath = "http://127.0.0.1:6062",
            string geoServerPath = "http://127.0.0.1:8080", int serverPort = 7777, string root = null, string minLogLevel = "Information", string serverIp = "127.0.0.1")
        {
            var settings = new JObject
            {
                ["QualityLevel"] = 2,
                ["MapSettings"] = new JObject { ["MapMaxDim"] = 2, ["MapMinDim"] = 0.8, ["TilesetCameraMegaPixels"] = 2 },
                ["PlayerSettings"] = new JObject { ["PlayerName"] = "User", ["IsHost"] = isHost, ["HololensBitRate"] = 30000, ["HololensVideoCodec"] = "H265", ["AudioPort"] = 1234 },
                ["ServerSettings"] = new JObject
                {
                    ["ServerIP"] = serverIp, ["ServerPort"] = serverPort, ["SimulationIP"] = "127.0.0.1", ["ForceOffline"] = false,
                    ["IMessageListenPort"] = telemetryPort, ["IMessageRequestPort"] = 81, ["HttpTimeOutSeconds"] = 10
                },
                ["ShareableSettings"] = new JObject
                {
                    ["VideoServerPath"] = "http://127.0.0.1:9997", ["GeoServerPath"] = geoServerPath,
                    ["FileServerPath"] = fileServerPath, ["CatalogUrl"] = catalogUrl,
                    ["ServicesUrl"] = servicesUrl
                },
                ["HideDebugGUI"] = true,
                ["Language"] = "english",
                ["minLogLevel"] = minLogLevel
            };
            var persistent = Path.Combine(root ?? _root, "Persistent");
            Directory.CreateDirectory(persistent);
            File.WriteAllText(Path.Combine(persistent, "ApplicationSettings.json"), settings.ToString());
        }

        // SceneState is static: a start in the same process sees the last session's value until the scene loads again.
        static bool MainSceneLoaded() =>
            UnityEngine.SceneManagement.SceneManager.GetSceneByName(SceneState.ContentSceneName).isLoaded && SceneState.IsSceneLoaded;

        [Fact]
        public void StartsAsHostLoadsAbsorberMainAndQuitsCleanly()
        {
            WriteSettings(isHost: true);
            var session = global::Absorber.Player.AbsorberStart.Start(new AbsorberStartOptions { RootFolder = _root });

            // The host starts Netcode, SceneTransitionManager loads AbsorberMain through Netcode's scene manager, and the
            // scene-load event marks the session's scene loaded.
            Assert.True(session.RunUntil(() => MainSceneLoaded()), "the host did not load AbsorberMain");
            Assert.True(NetworkManager.Singleton.IsHost);
            Assert.Equal(AbsorberNetworkManager.ConnectionType.Host, AbsorberNetworkSingleton<AbsorberNetworkManager>.Instance.ConnectionStatus);

            // MapManager spawns the map prefab under the scene's map container and sizes it from the settings (1.78 below the
            // 2 m maximum); then SceneTransitionManager initialises every session component: the alignment manager takes the
            // device's own alignment space and, once the scene counts as loaded, the scene's alignment origin.
            Assert.True(session.RunUntil(() => SceneTransitionManager.Instance.IsSceneReady()), "the map did not load");
            var map = Assert.IsType<AbsorberOnlineMapsController>(ActiveMap.Current);
            Assert.Same(AbsorberSceneManager.Instance.MapContainer.transform, map.transform.parent.parent);
            Assert.True(map.GetComponentInParent<NetworkObject>().IsSpawned);
            Assert.Equal(new Vector2(1.78f, 1.78f), map.GetMapDimensions());
            var alignment = MonoBehaviourSingleton<AlignmentAdjustmentManager>.Instance;
            Assert.True(session.RunUntil(() => alignment.CanAlign), "the alignment manager was not initialised");
            Assert.Equal(ConversionHelper.GetDeterministicHash(SystemInfo.deviceUniqueIdentifier), alignment.AlignmentSpaceHash);

            // The server keeps a crash marker while it runs; a normal quit removes it and ends with code 0.
            var marker = Path.Combine(Application.persistentDataPath, "CrashMarker.txt");
            Assert.True(session.RunUntil(() => File.Exists(marker)), "the server wrote no crash marker");
            Assert.Equal(0, session.Quit());
            Assert.False(File.Exists(marker));
        }

        [Fact]
        public void ADedicatedServerBuildServesWithoutALocalClient()
        {
            WriteSettings(isHost: false);
            var session = global::Absorber.Player.AbsorberStart.Start(new AbsorberStartOptions { RootFolder = _root, DedicatedServer = true });

            Assert.True(session.RunUntil(() => MainSceneLoaded()), "the dedicated server did not load AbsorberMain");
            Assert.True(NetworkManager.Singleton.IsServer);
            Assert.False(NetworkManager.Singleton.IsClient);
            // The server listens where the settings say.
            Assert.Equal("127.0.0.1", session.Transport.ConnectionData.ServerListenAddress);
            Assert.Equal(7777, session.Transport.ConnectionData.Port);
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void TheHostsConnectionApprovalTurnsAwayAWrongPassword()
        {
            WriteSettings(isHost: true);
            var session = global::Absorber.Player.AbsorberStart.Start(new AbsorberStartOptions { RootFolder = _root });
            session.ConnectionApproval.Password = "letmein"; // the scene's inspector value
            Assert.True(session.RunUntil(() => NetworkManager.Singleton.IsHost && NetworkManager.Singleton.ConnectionApprovalCallback != null));

            var wrong = AskToJoin(5, "letmeout");
            Assert.False(wrong.Approved);
            Assert.False(wrong.CreatePlayerObject);
            Assert.Equal("Invalid Password!", wrong.Reason);
            var right = AskToJoin(6, "letmein");
            Assert.True(right.Approved);
            Assert.True(right.CreatePlayerObject);
            Assert.Equal(0, session.Quit());
        }

        /// <summary>A client's connection request with its password bytes, as Netcode hands it to the approval callback.</summary>
        static NetworkManager.ConnectionApprovalResponse AskToJoin(ulong clientId, string password)
        {
            var response = new NetworkManager.ConnectionApprovalResponse();
            NetworkManager.Singleton.ConnectionApprovalCallback(new NetworkManager.ConnectionApprovalRequest
            {
                ClientNetworkId = clientId,
                Payload = System.Text.Encoding.UTF8.GetBytes(password)
            }, response);
            return response;
        }

        [Fact]
        public void AClientWithoutServerQuitsWithTheClientStoppedCode()
        {
            WriteSettings(isHost: false);
            var session = global::Absorber.Player.AbsorberStart.Start(new AbsorberStartOptions { RootFolder = _root });

            session.RunUntil(() => Engine.QuitRequested);

            Assert.True(Engine.QuitRequested);
            Assert.Equal((int)ExitCodes.CLIENT_STOPPED, Engine.ExitCode);
        }
    }
}
