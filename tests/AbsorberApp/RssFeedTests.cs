using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using _Absorber.App.RssFeed;
using _Absorber.Core.Popup.Abstract;
using _Absorber.Core.Services.Definition;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using _Absorber.Infrastructure.Managers.Network;
using _Absorber.Infrastructure.Maps.Services;
using _Absorber.Infrastructure.Popup;
using _Absorber.Infrastructure.Services.Provider;
using Doozy.Runtime.Signals;
using Unity.Netcode;
using UnityEngine;
using Tests.Absorber;
using Xunit;

namespace Tests.AbsorberApp
{
    // RSS feeds: the services file on the file server names a feed; once the services are loaded
    // the RSS manager polls it and shows each new item once as a notification (the first item read
    // only marks where the feed stands). File server and feed run on loopback.
    [Collection(EngineCollection.Name)]
    public class RssFeedTests
    {
        private static string Item(string title, string link, string date) =>
            $"<item><title>{title}</title><link>{link}</link><guid>{link}</guid><pubDate>{date}</pubDate></item>";

        private static void Until(TestScene scene, Func<bool> done)
        {
            var end = DateTime.UtcNow.AddSeconds(10);
            while (!done() && DateTime.UtcNow < end)
            {
                scene.Frames(1);
                Thread.Sleep(5);
            }
        }

        [Fact]
        public void ANewFeedItemBecomesANotification()
        {
            EngineThread.Run(() =>
            {
                using var scene = new TestScene();
                LoopbackFileServer server = null;
                var feedRequests = 0;
                server = new LoopbackFileServer(path => (path switch
                {
                    "/Services.json" => "[{\"$type\":\"_Absorber.Core.Services.Definition.RssFeedDefinition, Assembly-CSharp\"," +
                                        $"\"ServiceName\":\"Base news\",\"Url\":\"{server.BaseUrl}/feed.xml\",\"IntervalMilliseconds\":1}}]",
                    "/feed.xml" => "<rss><channel><language>he</language>" +
                                   (Interlocked.Increment(ref feedRequests) > 1 ? Item("Gate closed", "http://127.0.0.1/2", "Mon, 14 Dec 2026 10:05:00 GMT") : "") +
                                   Item("Drill at noon", "http://127.0.0.1/1", "Mon, 14 Dec 2026 10:00:00 GMT") +
                                   "</channel></rss>",
                    _ => null
                }) is { } text ? Encoding.UTF8.GetBytes(text) : null);
                using var _ = server;
                Directory.CreateDirectory(Application.persistentDataPath);
                File.WriteAllText(Path.Combine(Application.persistentDataPath, "ApplicationSettings.json"),
                    "{\"ShareableSettings\":{\"ServicesUrl\":\"" + server.BaseUrl + "/Services.json\"}}");

                var opened = new List<IPopupData>();
                SignalStream.Get(StreamId.Popup.Open).OnSignal += s => { if (s.TryGetValue(out IPopupData d)) opened.Add(d); };

                var managers = TestScene.Inactive("Managers");
                managers.AddComponent<ApplicationSettingsManager>();
                var loader = managers.AddComponent<ServicesLoader>();
                var templates = typeof(global::Absorber.Player.AbsorberScenes).GetMethod("LoadServiceTemplates",
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)!.Invoke(null, null);
                TestScene.Field(loader, "serviceTemplates", templates);
                managers.SetActive(true);
                var network = TestScene.Inactive("AbsorberNetwork");
                network.AddComponent<NetworkObject>();
                network.AddComponent<AbsorberNetworkManager>();
                network.SetActive(true);
                var netcode = new GameObject("NetworkManager").AddComponent<NetworkManager>();
                scene.Frames(1);
                Assert.True(netcode.StartHost());

                RssFeedService Feed() => ServiceLocator.GetByType<RssFeedDefinition>().OfType<RssFeedService>()
                    .FirstOrDefault(f => f.Definition.Url == server.BaseUrl + "/feed.xml");
                Until(scene, () => Feed() != null);
                Assert.NotNull(Feed());
                new GameObject("RssFeedManager").AddComponent<RssFeedManager>();
                try
                {
                    Until(scene, () => opened.OfType<NotificationPopup>().Any());

                    Assert.True(Volatile.Read(ref feedRequests) >= 2);
                    var popup = Assert.Single(opened.OfType<NotificationPopup>());
                    // A long notification; the first item only marked where the feed stood. (The
                    // notification's content and detail setters store nothing.)
                    Assert.Equal(5f, popup.Duration);
                    Until(scene, () => Volatile.Read(ref feedRequests) >= 4);
                    Assert.Single(opened.OfType<NotificationPopup>());
                }
                finally
                {
                    Feed()?.StopRequests();
                }
            });
        }
    }
}
