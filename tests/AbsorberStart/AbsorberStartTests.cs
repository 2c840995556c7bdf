using System.IO;
using _Absorber.Core.Managers.Scene;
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
    public class AbsorberStartTests : System.IDisposable
    {
        readonly string _root = Path.Combine(Path.GetTempPath(), "absorber-start-" + System.Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (!Engine.QuitRequested) Application.Quit();
            Engine.Reset();
            try { Directory.Delete(_root, true); } catch (IOException) { }
        }

        /// <summary>The ApplicationSettings.json a user keeps in the persistent data folder (the defaults the app writes,
        /// with the player's host flag).</summary>
        void WriteSettings(bool isHost)
        {
            var settings = new JObject
            {
                ["QualityLevel"] = 2,
                ["MapSettings"] = new JObject { ["MapMaxDim"] = 2, ["MapMinDim"] = 0.8, ["TilesetCameraMegaPixels"] = 2 },
                ["PlayerSettings"] = new JObject { ["PlayerName"] = "User", ["IsHost"] = isHost, ["HololensBitRate"] = 30000, ["HololensVideoCodec"] = "H265", ["AudioPort"] = 1234 },
                ["ServerSettings"] = new JObject
                {
                    ["ServerIP"] = "127.0.0.1", ["ServerPort"] = 7777, ["SimulationIP"] = "127.0.0.1", ["ForceOffline"] = false,
                    ["IMessageListenPort"] = 12345, ["IMessageRequestPort"] = 81, ["HttpTimeOutSeconds"] = 10
                },
                ["ShareableSettings"] = new JObject
                {
                    ["VideoServerPath"] = "http://127.0.0.1:9997", ["GeoServerPath"] = "http://127.0.0.1:8080",
                    ["FileServerPath"] = "http://127.0.0.1:6062", ["CatalogUrl"] = "http://127.0.0.1:6062/Catalog",
                    ["ServicesUrl"] = "http://127.0.0.1:6062/Services.json"
                },
                ["HideDebugGUI"] = true,
                ["Language"] = "english"
            };
            var persistent = Path.Combine(_root, "Persistent");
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

            NetworkManager.ConnectionApprovalResponse Ask(ulong clientId, string password)
            {
                var response = new NetworkManager.ConnectionApprovalResponse();
                NetworkManager.Singleton.ConnectionApprovalCallback(new NetworkManager.ConnectionApprovalRequest
                {
                    ClientNetworkId = clientId,
                    Payload = System.Text.Encoding.UTF8.GetBytes(password)
                }, response);
                return response;
            }

            var wrong = Ask(5, "letmeout");
            Assert.False(wrong.Approved);
            Assert.False(wrong.CreatePlayerObject);
            Assert.Equal("Invalid Password!", wrong.Reason);
            var right = Ask(6, "letmein");
            Assert.True(right.Approved);
            Assert.True(right.CreatePlayerObject);
            Assert.Equal(0, session.Quit());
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
