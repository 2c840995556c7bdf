/*
 * Starts the player in this process with AbsorberStart.Start on the test's root folder, or in one
 * test as a separate dotnet process, and checks the start-up jobs. These are writing the default
 * settings, fetching Services.json, letting arguments override the settings, the launcher's gRPC
 * server, OS proto telemetry over UDP and saving without the save module. Loopback servers on free
 * ports answer the app, so no outside host is needed. Tests move the app forward with
 * session.RunUntil, whose false result on timeout fails the assertion, and end with session.Quit
 * or by killing the process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using _Absorber.Core.Managers.Scene;
using _Absorber.Core.Maps.Tiles.Texture;
using _Absorber.Core.Network;
using _Absorber.Core.Services.Abstract;
using _Absorber.Core.Services.Definition;
using _Absorber.Core.Singleton;
using _Absorber.Core.Submodules.Primitives;
using _Absorber.Infrastructure.Managers.Connection;
using _Absorber.Infrastructure.Managers.MapLocatables.Request;
using _Absorber.Infrastructure.Managers.Network;
using _Absorber.Infrastructure.Managers.SaveAndLoad;
using _Absorber.Infrastructure.Maps.Services;
using _Absorber.Infrastructure.Services.Provider;
using _Absorber.OsProto;
using Absorber.Player;
using Cysharp.Threading.Tasks;
using Google.Protobuf;
using Grpc.Core;
using Launcher.Protocol;
using Newtonsoft.Json.Linq;
using Tests.Absorber;
using Unity.Netcode;
using UnityEngine;
using Xunit;
using Position = Absorber.Protocol.Position;

namespace Tests.AbsorberStart
{
    /// <summary>001's start-up jobs (settings, services, launcher server, saves) in the app as `player absorber` starts it.</summary>
    public partial class AbsorberStartTests
    {
        AbsorberSession StartHost(string servicesUrl = "http://127.0.0.1:6062/Services.json")
        {
            // Writes host settings pointing at the given services URL, then runs frames until the
            // main scene has loaded. The default URL is the same one the first-start test finds in
            // the written defaults.
            WriteSettings(isHost: true, servicesUrl);
            var session = global::Absorber.Player.AbsorberStart.Start(new AbsorberStartOptions { RootFolder = _root });
            Assert.True(session.RunUntil(() => MainSceneLoaded()), "the host did not load AbsorberMain");
            return session;
        }

        /// <summary>
        /// Read from the PlayerDir assembly metadata attribute; Single throws if that key is
        /// missing or appears twice.
        /// </summary>
        static readonly string PlayerDir = typeof(AbsorberStartTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
            .Single(a => a.Key == "PlayerDir").Value;

        static T Await<T>(AbsorberSession session, UniTask<T> task)
        {
            // The task only moves forward while the app runs frames, so this runs the session
            // until the awaiter completes instead of blocking. GetResult rethrows the exception of
            // a faulted task.
            var awaiter = task.GetAwaiter();
            Assert.True(session.RunUntil(() => awaiter.IsCompleted), "the task did not end");
            return awaiter.GetResult();
        }

        [Fact]
        public void AFirstStartWritesTheDefaultSettingsWhichSaveKeepsWithoutTheLicencesModules()
        {
            // No settings were written first, so the file does not exist yet. One tick lets
            // start-up create it from the defaults.
            var session = global::Absorber.Player.AbsorberStart.Start(new AbsorberStartOptions { RootFolder = _root });
            var file = Path.Combine(_root, "Persistent", "ApplicationSettings.json");
            Engine.Tick();

            // No settings file: the defaults (loopback servers) are written, and the licence grants no module.
            var written = JObject.Parse(File.ReadAllText(file));
            Assert.Equal(7777, (int)written["ServerSettings"]["ServerPort"]);
            Assert.Equal("http://127.0.0.1:6062/Services.json", (string)written["ShareableSettings"]["ServicesUrl"]);
            // A first start grants no modules, so the flags are None.
            Assert.Equal(ModuleFlags.None, session.SettingsManager.GetModuleFlags());

            // Saving writes what the app changed; the runtime-only module settings are never written.
            session.SettingsManager.Settings.PlayerSettings.PlayerName = "Operator";
            session.SettingsManager.SaveSettings();
            var saved = JObject.Parse(File.ReadAllText(file));
            Assert.Equal("Operator", (string)saved["PlayerSettings"]["PlayerName"]);
            // ModuleSettings is written as a JSON null even while the app holds module settings at
            // run time.
            Assert.Equal(JTokenType.Null, saved["ModuleSettings"].Type);
            session.Quit();
        }

        [Fact]
        public void ServiceDefinitionsComeFromTheServicesJsonOfTheSettingsUrl()
        {
            var services = new JArray(new JObject
            {
                ["Type"] = "TextureLayer", ["ServiceName"] = "Loopback imagery", ["Provider"] = "WebMercator",
                ["UriTemplate"] = "http://127.0.0.1:1/tiles/{z}/{x}/{y}.png"
            });
            using var server = new LoopbackFileServer(new Dictionary<string, byte[]> { ["/Services.json"] = Encoding.UTF8.GetBytes(services.ToString()) });
            var session = StartHost(server.BaseUrl + "/Services.json");

            // Looked up again on each poll, so RunUntil keeps running until the fetched JSON has
            // been parsed and the service registered.
            IService Loaded() => ServiceLocator.GetByName<TextureLayerDefinition>("Loopback imagery");
            Assert.True(session.RunUntil(() => Loaded() != null), "the service was not registered");
            var imagery = Assert.IsType<TextureTileService>(Loaded());
            Assert.Equal(TextureProvider.WebMercator, imagery.Definition.Provider);
            Assert.Equal("http://127.0.0.1:1/tiles/{z}/{x}/{y}.png", imagery.Definition.UriTemplate);
            // The server's log shows that the app fetched the file from the URL in the settings.
            Assert.Contains("/Services.json", server.Requested);
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void TheCommandLineOverridesTheRoleAndTheServicesUrlOfTheSettingsFile()
        {
            // The settings file says client; the app's own arguments make it host and fetch the services from elsewhere.
            WriteSettings(isHost: false);
            // Serves an empty array; only the fact that /Services.json is requested matters here.
            using var server = new LoopbackFileServer(new Dictionary<string, byte[]> { ["/Services.json"] = Encoding.UTF8.GetBytes("[]") });
            // Runs the player with the host named in DOTNET_HOST_PATH, or with dotnet when it is
            // unset. Both output streams are redirected so they can be shown if the test fails.
            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            {
                WorkingDirectory = _root,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            // After exec and the player assembly come the absorber subcommand, the root folder,
            // -AppMode DeveloperMode and -Services pointing at the local server.
            foreach (var arg in new[] { "exec", Path.Combine(PlayerDir, "player.dll"), "absorber", "--root", _root,
                         "-AppMode", "DeveloperMode", "-Services", server.BaseUrl + "/Services.json" })
                start.ArgumentList.Add(arg);
            using var player = Process.Start(start)!;
            var output = new StringBuilder();
            // Both handlers append under a lock because they run on other threads, and the
            // assertions read the output under the same lock.
            player.OutputDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
            player.BeginOutputReadLine();
            player.ErrorDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
            player.BeginErrorReadLine();
            try
            {
                var waited = Stopwatch.StartNew();
                // Polls every 50 ms for up to 40 seconds and stops early once the request arrives
                // or the player exits.
                while (!server.Requested.Contains("/Services.json") && !player.HasExited && waited.Elapsed < TimeSpan.FromSeconds(40))
                    System.Threading.Thread.Sleep(50);
                lock (output)
                {
                    Assert.True(server.Requested.Contains("/Services.json"), "the player did not ask for the services:\n" + output);
                    // This line in the output shows that the arguments made the player a host even
                    // though the settings file says client.
                    Assert.Contains("Launching in Host Mode", output.ToString());
                }
            }
            finally
            {
                // Kill(true) also ends the player's child processes. WaitForExit makes sure the
                // process is gone before the test returns.
                if (!player.HasExited) player.Kill(true);
                player.WaitForExit();
            }
        }

        /// <summary>A host whose launcher server listens on a free loopback port (the scene's inspector port, 9890 in the
        /// app's scene, so that no other program on this machine answers in its place), and the launcher's channel to it.</summary>
        AbsorberSession StartWithLauncherServer(out Channel channel)
        {
            // The scene hook that hands this port to the dispatcher is registered before Start, so
            // it is in place when AbsorberMain loads.
            var port = FreeLauncherPort();
            WriteSettings(isHost: true);
            var session = global::Absorber.Player.AbsorberStart.Start(new AbsorberStartOptions { RootFolder = _root });
            // The channel is created before the server is listening; the calls wait for it to be
            // ready.
            channel = new Channel("127.0.0.1", port, ChannelCredentials.Insecure);
            return session;
        }

        /// <summary>A free loopback port, given to AbsorberMain's launcher server (its dispatcher) as the scene loads.</summary>
        static int FreeLauncherPort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // Runs on each scene load until a scene contains an AbsServerMessageDispatcher. It
            // then unhooks itself and writes the port into the dispatcher's private port field.
            // Scenes without a dispatcher leave the hook in place.
            void OnLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
            {
                var dispatcher = UnityEngine.Object.FindFirstObjectByType<AbsServerMessageDispatcher>();
                if (dispatcher == null) return;
                UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnLoaded;
                typeof(AbsServerMessageDispatcher).GetField("port", BindingFlags.Instance | BindingFlags.NonPublic)!.SetValue(dispatcher, port);
            }
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnLoaded;
            return port;
        }

        [Fact]
        public void TheLauncherRenamesTheRoomAndShutsTheServerDownOverTheAppsGrpcServer()
        {
            var session = StartWithLauncherServer(out var channel);
            try
            {
                var client = new UnityRoomService.UnityRoomServiceClient(channel);
                // Each call has a 20-second deadline, and WithWaitForReady makes it wait for the
                // server to start listening instead of failing at once.
                var options = new CallOptions(deadline: DateTime.UtcNow.AddSeconds(20)).WithWaitForReady();

                // The server answers on the app's main thread, so the frames run while the launcher waits.
                GenericResponse Call(AsyncUnaryCall<GenericResponse> call)
                {
                    // Keeps running frames until the response task has completed, so reading
                    // Result does not block.
                    Assert.True(session.RunUntil(() => call.ResponseAsync.IsCompleted), "no answer from the app");
                    return call.ResponseAsync.Result;
                }

                Assert.Equal(Result.Ok, Call(client.ChangeRoomNameAsync(new ChangeRoomNameRequest { RoomName = "Ops room" }, options)).Result);
                // A successful rename is visible at once as the RoomName of the settings manager.
                Assert.Equal("Ops room", session.SettingsManager.RoomName);

                // A device the room does not know is not disconnected.
                var unknown = Call(client.DisconnectUserAsync(new DisconnectUserRequest { UserId = 42 }, options));
                // An id the room does not know gives Error, with a description that names the id.
                Assert.Equal(Result.Error, unknown.Result);
                Assert.Equal("Could not find Client 42", unknown.Description);

                // User 0 is the server itself: the app stops networking, cleans the session up and quits with code 0.
                var shutdown = Call(client.DisconnectUserAsync(new DisconnectUserRequest { UserId = 0 }, options));
                Assert.Equal(Result.Ok, shutdown.Result);
                // After the shutdown request, frames run until the engine asks to quit. Then the
                // exit code must be 0, networking must have stopped and the scene must be
                // unloaded.
                Assert.True(session.RunUntil(() => Engine.QuitRequested), "the app did not quit");
                Assert.Equal(0, Engine.ExitCode);
                Assert.False(session.NetworkManager.IsListening);
                Assert.False(SceneState.IsSceneLoaded);
            }
            finally
            {
                // The channel is shut down in finally, so it is closed even when an assertion
                // fails.
                channel.ShutdownAsync().Wait();
            }
        }

        [Fact]
        public void OsProtoTelemetryArrivesOverUdpAsTheDevicesMessage()
        {
            // The telemetry port of the settings (12345 in the defaults): a free one here.
            using var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            // Binding to port 0 finds a free UDP port, which is released again and then written
            // into the settings as the telemetry port.
            var port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            probe.Close();
            WriteSettings(isHost: true, telemetryPort: port);
            var session = global::Absorber.Player.AbsorberStart.Start(new AbsorberStartOptions { RootFolder = _root });
            var received = new System.Collections.Concurrent.ConcurrentQueue<(string DeviceId, Google.Protobuf.IMessage Message)>();
            // The wrapper must exist before the handler can be attached, so frames run until its
            // instance appears.
            Assert.True(session.RunUntil(() => ConnectionUnityWrapper.Instance != null));
            ConnectionUnityWrapper.Instance.OnMessageRecieved += (message, parsed) => received.Enqueue((message.deviceId, parsed));

            // A drone (collector 3, sensor 12) reports its position; the host's UDP listener hands it on as device 3:12's.
            var position = new Position { Latitude = 32.05, Longitude = 34.85, Altitude = 120f, Heading = 90f };
            // The message id comes from the parser for this Position, which lets the receiving
            // side turn the payload back into a Position.
            var frame = OsprotoProtocol.Build(new OsprotoPacket(3, 12, 1, OsProtoMessageParser.GetMessageId(position), position.ToByteArray()));
            using var drone = new UdpClient(AddressFamily.InterNetwork);
            Assert.True(session.RunUntil(() =>
            {
                // The frame is sent again on every frame until something arrives, so a frame sent
                // before the listener was bound does not fail the test.
                drone.Send(frame, frame.Length, new IPEndPoint(IPAddress.Loopback, port));
                return !received.IsEmpty;
            }), "no telemetry arrived");

            Assert.True(received.TryDequeue(out var first));
            // The device id combines the packet's first two fields as "3:12".
            Assert.Equal("3:12", first.DeviceId);
            // Protobuf messages compare by value, so this checks that every field of the position
            // arrived unchanged.
            Assert.Equal(position, first.Message);
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void WithoutTheSaveLoadModuleASaveReportsSuccessButWritesNoFile()
        {
            var session = StartHost();
            var saves = AbsorberNetworkSingleton<SceneSaveAndLoadManager>.Instance;

            var result = Await(session, saves.SaveSceneState("mission"));

            // The save reports success, yet no mission.absv file appears under Saves in the
            // persistent data path.
            Assert.True(result.success);
            Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "Saves", "mission.absv")));
            Assert.Equal(0, session.Quit());
        }
    }
}
