using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using _Absorber.App.Markers.LocationMarker;
using _Absorber.Core.Popup.Abstract;
using _Absorber.Core.Services.Definition;
using _Absorber.Infrastructure.Maps.Services;
using _Absorber.Infrastructure.Services.Provider;
using _Absorber.Settings.Raw;
using Doozy.Runtime.Signals;
using System.Net;
using System.Net.Sockets;
using _Absorber.App.Components.Weather;
using _Absorber.App.Utility;
using _Absorber.Core.Config;
using _Absorber.Core.Popup;
using _Absorber.Core.Services.Weather;
using _Absorber.Infrastructure.Popup;
using _Absorber.Infrastructure.Managers.Addressable;
using _Absorber.Infrastructure.Managers.Network;
using _Absorber.Infrastructure.Managers.Scenes;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.MRTK2App.RemoteConnection;
using _Absorber.MRTK2App.UI.Popup.Handler;
using _Absorber.Infrastructure.Managers.Absorber;
using Microsoft.MixedReality.OpenXR.Remoting;
using Absorber.Player;
using Grpc.Core;
using Launcher.Protocol;
using Newtonsoft.Json.Linq;
using Tests.Absorber;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests.AbsorberStart
{
    /// <summary>The XR client's layer (006, 008, 015) in the scenes of `player absorber -AppMode DeveloperMode`.</summary>
    public partial class AbsorberStartTests
    {
        /// <summary>`player absorber -AppMode DeveloperMode` (this test process's arguments are not the app's), with the
        /// settings the test changes and the player's own options; its launcher server listens on a free loopback port (the scene's
        /// 9890 may be taken).</summary>
        AbsorberSession StartXr(Action<JObject> settings = null, LoopbackFileServer files = null, params string[] options) =>
            StartXr(out _, settings, files, options);

        /// <summary>The same, with the services and the content catalog of the file server when one is given.</summary>
        AbsorberSession StartXr(out int launcherPort, Action<JObject> settings = null, LoopbackFileServer files = null, params string[] options)
        {
            if (files != null) WriteSettings(isHost: false, files.BaseUrl + "/Services.json", catalogUrl: files.BaseUrl + "/Catalog");
            else WriteSettings(isHost: false);
            var file = Path.Combine(_root, "Persistent", "ApplicationSettings.json");
            var json = JObject.Parse(File.ReadAllText(file));
            settings?.Invoke(json);
            File.WriteAllText(file, json.ToString());
            launcherPort = FreeLauncherPort();
            var session = global::Absorber.Player.AbsorberStart.Start(AbsorberStartOptions.FromArgs(new[] { "absorber", "--root", _root }.Concat(options).ToArray()));
            session.SettingsManager.ApplicationMode = ApplicationMode.DeveloperMode;
            // The app takes its catalog address once per process (a player starts once); this process started others.
            if (files != null) ContentManager.LoadContentUri();
            return session;
        }

        /// <summary>The XR host with its map loaded.</summary>
        AbsorberSession StartXrWithMap(Action<JObject> settings = null, LoopbackFileServer files = null)
        {
            var session = StartXr(settings, files);
            Assert.True(session.RunUntil(() => SceneTransitionManager.Instance.IsSceneReady() && ActiveMap.IsValidAndLoaded), "the map did not load");
            return session;
        }

        /// <summary>Runs frames that each advance the game clock by the step (the app's waits count game time).</summary>
        static void Advance(float seconds, float step = 0.5f)
        {
            for (float t = 0; t < seconds && !Engine.QuitRequested; t += step) Engine.Tick(step);
        }

        [Fact]
        public void TheHostAsksTheSettingsWeatherServerForTheMapCentreAndTheMapsPanelShowsTheReading()
        {
            using var weather = new LoopbackFileServer(path => path == "/data/2.5/weather"
                ? Utf8("{\"weather\":[{\"id\":501,\"main\":\"Rain\"}],\"main\":{\"temp\":17.5},\"name\":\"Haifa\"}")
                : null);
            var session = StartXrWithMap(s => s["ServerSettings"]!["WeatherServerPath"] = weather.BaseUrl + "/");
            var panel = ActiveMap.Current.GetComponentInChildren<WeatherDisplayData>(true);
            string Text(string name) => panel.transform.Find(name).GetComponent<TextMeshPro>().text;

            // The panel reloads the networked reading every 2.5 s.
            Assert.True(session.RunUntil(() => Text("Temperature") == "17.5°"), "the panel showed no reading");
            Assert.Equal("Haifa", Text("City"));
            Assert.Equal("Rain", Text("Condition"));
            Assert.Equal(WeatherDataBind.WeatherGroups.Rain, panel.CurrentWeather);
            Assert.True(panel.transform.Find("Pin").gameObject.activeSelf);
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void ALowBatteryTheLauncherReportsRaisesTheWarningOnceTheStartUpWaitHasPassedInGameTime()
        {
            var session = StartXr(out var port);
            // The warning's wait starts with AbsorberMain.
            Assert.True(session.RunUntil(() => UnityEngine.Object.FindFirstObjectByType<BatteryStatusWarningController>() != null), "the session did not start");
            var started = Time.time;
            var channel = new Channel("127.0.0.1", port, ChannelCredentials.Insecure);
            var faults = new List<Exception>();
            Cysharp.Threading.Tasks.UniTaskScheduler.UnobservedTaskException += faults.Add;
            try
            {
                var options = new CallOptions(deadline: DateTime.UtcNow.AddSeconds(60)).WithWaitForReady();
                // The launcher subscribes to the app's push messages (the first one only greets).
                using var pushes = new LauncherCommService.LauncherCommServiceClient(channel)
                    .Subscribe(new MessageSubscriptionRequest { LauncherGuid = new LauncherId { Guid = "launcher-1" } }, options);
                MessageNotificationResponse NextPush()
                {
                    var next = pushes.ResponseStream.MoveNext();
                    Assert.True(session.RunUntil(() => next.IsCompleted), "no push message came");
                    Assert.True(next.Result);
                    return pushes.ResponseStream.Current;
                }
                Assert.Equal("Got it!", NextPush().Text);

                var call = new UserService.UserServiceClient(channel).UpdateUserStatusAsync(new UserStatus
                {
                    UserId = session.SettingsManager.UserId, UserName = "User",
                    Platform = new PlatformStatus { BatteryPercentage = 15, IP = "127.0.0.1" }
                }, options);
                Assert.True(session.RunUntil(() => call.ResponseAsync.IsCompleted), "the launcher's report got no answer");
                Assert.True(session.RunUntil(() => AbsClientStatusManager.Instance.CurrentStatus.Platform.BatteryPercentage == 15));

                // Nothing is checked in the first 30 s of game time; a wall-clock wait would not pass here.
                var area = GameObject.Find("PopupArea").transform;
                Advance(25f - (Time.time - started));
                Assert.Empty(area.GetComponentsInChildren<MessagePopupMRTKHandler>());
                Advance(7f);
                // Within a few real seconds: far less than the 30 s a wall-clock wait would take.
                Assert.True(session.RunUntil(() => area.GetComponentsInChildren<MessagePopupMRTKHandler>().Length == 1, 3), "no battery warning");
                // It stays open for good: its timer takes the forever duration without an exception.
                Assert.Empty(faults);
                var push = NextPush();
                Assert.Equal("Headset Battery Low", push.Text);
                Assert.Equal(NotificationType.Warning, push.NotificationLevel);
                // The level stays low: the next checks warn no more.
                Advance(12f);
                Assert.Single(area.GetComponentsInChildren<MessagePopupMRTKHandler>());
                Assert.Equal(0, session.Quit());
            }
            finally
            {
                Cysharp.Threading.Tasks.UniTaskScheduler.UnobservedTaskException -= faults.Add;
                channel.ShutdownAsync().Wait();
            }
        }

        [Fact]
        public void APopupAskedForTwiceIsShownOnceAndCloseAllStillClosesIt()
        {
            var session = StartXrWithMap();
            var area = GameObject.Find("PopupArea").transform;
            var notice = new MessagePopup { Content = "Map loaded" };
            notice.Show();
            Assert.True(session.RunUntil(() => notice.IsShowing), "the popup did not open");
            notice.Show();
            for (var frame = 0; frame < 3; frame++) Engine.Tick();
            Assert.Single(area.GetComponentsInChildren<MessagePopupMRTKHandler>());

            Engine.MainThreadContext.Post(_ => PopupExtensions.CloseAllPopups(), null);
            Assert.True(session.RunUntil(() => !notice.IsShowing && area.childCount == 0), "the popup stayed open");
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void InAWindowedPlayerRemotingConnectsToTheSettingsHeadsetAndQuitsWithCode5WhenItNeverAnswers()
        {
            var session = StartXr(s =>
            {
                s["PlayerSettings"]!["HololensIpAddress"] = "127.0.0.1";
                s["PlayerSettings"]!["HololensBitRate"] = 12000;
                s["PlayerSettings"]!["HololensVideoCodec"] = "H264";
            }, options: "--windowed");
            // One attempt, given two seconds (the scene's inspector values allow more).
            var panel = UnityEngine.Object.FindFirstObjectByType<HolographicRemoteConnect>();
            SetInspector(panel, "MaxRetryAttempts", 0);
            SetInspector(panel, "RemotingTimeout", 2);

            // No Holographic Remoting player answers here: once the attempts are used up the app quits with exit code 5.
            Assert.True(session.RunUntil(() => Engine.QuitRequested), "the app did not give up on the headset");
            Assert.Equal(5, Engine.ExitCode);
            var configuration = (RemotingConnectConfiguration)typeof(HolographicRemoteConnect)
                .GetField("remotingConfiguration", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!.GetValue(panel);
            Assert.Equal(("127.0.0.1", 12000u, RemotingVideoCodec.H264),
                (configuration.RemoteHostName, configuration.MaxBitrateKbps, configuration.VideoCodec));
            // The display device was never reported ready to the bootstrapper.
            Assert.False((bool)typeof(AbsorberBootstrapper).GetField("_deviceStatusReady", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!
                .GetValue(session.Bootstrapper));
        }

        [Fact]
        public void WithoutTheZedPlugInTheRigIsSwitchedOffSoTheTetheredMapToggleShowsTheSharedZedVisualsOnlyUntilTheRigIsChecked()
        {
            var session = StartXrWithMap();
            var rig = UnityEngine.Object.FindFirstObjectByType<ZEDManager>(FindObjectsInactive.Include).gameObject;
            Assert.False(rig.activeSelf);
            Assert.True(GameObject.Find("ZedReadyCheck").transform.Find("AlignmentHelpers").gameObject.activeSelf);
            var mesh = GameObject.Find("ZedVisuals").transform.Find("Visuals/ZedMesh").gameObject;
            Assert.False(mesh.activeSelf);

            var general = OpenSettings(session).transform.Find("GeneralPanel").gameObject;
            XrHand.Press(general, "TetheredMap");
            Assert.True(mesh.activeSelf);
            // The owner publishes every half second whether its rig runs; it does not.
            Assert.True(session.RunUntil(() => !mesh.activeSelf), "the ZED visuals stayed");
            Assert.Equal(0, session.Quit());
        }

        static string Item(string title, string link, string date) =>
            $"<item><title>{title}</title><link>{link}</link><guid>{link}</guid><pubDate>{date}</pubDate></item>";

        /// <summary>
        /// Serves one RSS feed service whose channel holds channel(n) at the n-th request, starts the XR client and
        /// runs check with the notifications opened and the requests served.
        /// </summary>
        void WithFeed(Func<int, string> channel, Action<AbsorberSession, List<IPopupData>, Func<int>> check)
        {
            LoopbackFileServer server = null;
            var feedRequests = 0;
            server = new LoopbackFileServer(path => path switch
            {
                "/Services.json" => Utf8("[{\"$type\":\"_Absorber.Core.Services.Definition.RssFeedDefinition, Assembly-CSharp\"," +
                                         $"\"ServiceName\":\"Base news\",\"Url\":\"{server.BaseUrl}/feed.xml\",\"IntervalMilliseconds\":1}}]"),
                "/feed.xml" => Utf8($"<rss><channel>{channel(Interlocked.Increment(ref feedRequests))}</channel></rss>"),
                _ => null
            });
            using var _ = server;
            var opened = new List<IPopupData>();
            SignalStream.Get(StreamId.Popup.Open).OnSignal += signal => { if (signal.TryGetValue(out IPopupData data)) opened.Add(data); };
            var session = StartXrWithMap(files: server);
            try
            {
                check(session, opened, () => Volatile.Read(ref feedRequests));
                Assert.Equal(0, session.Quit());
            }
            finally
            {
                ServiceLocator.GetByType<RssFeedDefinition>().OfType<RssFeedService>().ToList().ForEach(feed => feed.StopRequests());
            }
        }

        [Fact]
        public void ANewItemOfAServedRssFeedBecomesANotificationOnce()
        {
            // The first item read only marks where the feed stands; the one after it is news.
            WithFeed(request => "<language>he</language>" +
                                (request > 1 ? Item("Gate closed", "http://127.0.0.1/2", "Mon, 14 Dec 2026 10:05:00 GMT") : "") +
                                Item("Drill at noon", "http://127.0.0.1/1", "Mon, 14 Dec 2026 10:00:00 GMT"),
                (session, opened, feedRequests) =>
                {
                    Assert.True(session.RunUntil(() => opened.OfType<NotificationPopup>().Any()), "no notification");
                    Assert.True(feedRequests() >= 2);
                    // A long notification.
                    Assert.Equal(5f, Assert.Single(opened.OfType<NotificationPopup>()).Duration);
                    Assert.True(session.RunUntil(() => feedRequests() >= 4));
                    Assert.Single(opened.OfType<NotificationPopup>());
                });
        }

        [Fact]
        public void AnUnchangedFeedWhoseItemHasNoGuidOrDateIsNoNews()
        {
            // Without a guid the item is known by its link, so reading it again is no news.
            WithFeed(_ => "<item><title>Drill at noon</title><link>http://127.0.0.1/1</link></item>",
                (session, opened, feedRequests) =>
                {
                    Assert.True(session.RunUntil(() => feedRequests() >= 3));
                    Assert.Empty(opened.OfType<NotificationPopup>());
                });
        }

        [Fact]
        public void APlayerNameLongerThanTheStatusHoldsReachesTheHostsUserStatusCutToFit()
        {
            var session = StartXrWithMap(s => s["PlayerSettings"]!["PlayerName"] = "Forward Observer of North Ridge Team");
            // The status keeps 29 bytes of the name; the heartbeat still reports the user.
            Assert.True(session.RunUntil(() => AbsClientStatusManager.Instance.ClientsStatus.ContainsKey(0)), "the host's status was not reported");
            Assert.Equal("Forward Observer of North Rid", AbsClientStatusManager.Instance.ClientsStatus[0].UserName.ToString());
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void OnItsFirstStartTheServerSeedsTheLocationMarkerCacheWithATemplateLayer()
        {
            var session = StartXrWithMap();
            var file = Path.Combine(DataPath.CachedDataPath, "LocationsData.json");
            Assert.True(session.RunUntil(() => File.Exists(file)), "no marker cache was written");
            var layers = _Absorber.Settings.Json.JsonSerializer.LoadFromJson<Dictionary<string, LocationMarkerManager.Layer>>(file);
            var (name, layer) = Assert.Single(layers);
            Assert.Equal("testLayer", name);
            var template = Assert.Single(layer.Markers);
            Assert.Equal(("Template Marker", ""), (template.name, template.text));
            // The template has no text, so nothing is shared with the clients.
            Assert.Equal(0, LocationMarkerManager.Instance.networkMarkers.Count);
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void ALabelThatTurnsToTheViewKeepsItsTurnWhileItStandsWhereTheCameraIs()
        {
            var session = StartXrWithMap();
            var camera = Camera.main.transform;
            var label = new GameObject("Label");
            label.SetActive(false);
            SetInspector(label.AddComponent<BillboardTextToTransform>(), "pivotAxis", _Absorber.Core.Jobs.Utility.PivotAxis.None);
            var turned = Quaternion.Euler(0f, 30f, 0f);
            label.transform.SetPositionAndRotation(camera.position, turned);
            label.SetActive(true);

            // Where it stands there is no direction to face, so it keeps the turn it has.
            for (var frame = 0; frame < 3; frame++)
            {
                label.transform.position = camera.position;
                Engine.Tick();
            }
            Assert.True(Quaternion.Angle(turned, label.transform.rotation) < 0.01f, "the label took " + label.transform.rotation);

            // A step in front of the camera, it faces the view again.
            label.transform.position = camera.position + camera.forward * 2f;
            Engine.Tick();
            Assert.True(Quaternion.Angle(Quaternion.LookRotation(camera.forward), label.transform.rotation) < 0.01f, "the label took " + label.transform.rotation);
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void TheMapsFourWeatherPanelsStandAtTheEdgesOfTheMap()
        {
            var session = StartXrWithMap();
            var prefab = Engine.CreatePrefab("WeatherDisplay");
            prefab.AddComponent<WeatherDisplayData>();
            var panels = new GameObject("LocalWeather");
            panels.SetActive(false);
            panels.transform.SetParent(ActiveMap.Current.transform, false);
            var manager = panels.AddComponent<LocalWeatherDisplayManager>();
            SetInspector(manager, "weatherDisplay", prefab);
            panels.SetActive(true);
            for (var frame = 0; frame < 3; frame++) Engine.Tick();

            // One panel by each edge of the map's box, 0.16 above its base, set 0.01 out and 0.01 along the edge.
            Assert.DoesNotContain(Faults(), fault => fault.Contains(nameof(LocalWeatherDisplayManager)));
            var half = ActiveMap.Current.GetComponent<BoxCollider>().size / 2;
            var shown = panels.GetComponentsInChildren<WeatherDisplayData>().Select(p => p.transform.localPosition).ToArray();
            Assert.Equal(new[]
            {
                new Vector3(half.x + 0.01f, 0.16f, -half.z + 0.01f), new Vector3(-half.x + 0.01f, 0.16f, -half.z - 0.01f),
                new Vector3(-half.x - 0.01f, 0.16f, half.z - 0.01f), new Vector3(half.x - 0.01f, 0.16f, half.z + 0.01f)
            }, shown);
            Assert.Equal(0, session.Quit());
        }
    }
}
