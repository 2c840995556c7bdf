using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using _Absorber.AppUI.Builder.Elements.Buttons;
using _Absorber.AppUI.Builder.Elements.PopupMenus;
using _Absorber.AppUI.Builder.Elements.Popup;
using _Absorber.AppUI.Builder.Elements.Toggle;
using _Absorber.App.RssFeed;
using _Absorber.Core.Services.Definition;
using _Absorber.Infrastructure.Maps.Services;
using _Absorber.Infrastructure.Services.Provider;
using Cysharp.Threading.Tasks;
using _Absorber.Infrastructure.Managers.Network;
using Tests.AbsorberApp;
using _Absorber.AppUI.Components.Composite.MainView.Topbar.Controllers;
using _Absorber.AppUI.Components.Composite.MainView.MapView.Controllers;
using _Absorber.AppUI.Components.Popup.PopupContainer;
using _Absorber.AppUI.Components.Popup.Notification;
using _Absorber.AppUI.Components.Popup.NotificationContainer;
using _Absorber.App.Utility.Screenshot;
using _Absorber.Core.Utility.Platform;
using _Absorber.AppUI.UIBuilder.Popup;
using Plugins.UnityClientPlugins.AVProMovieCapture.Runtime.Utility;
using _Absorber.AppUI.UIBuilder.Popups;
using _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Core.Events;
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Network;
using _Absorber.Core.Network.Primatives;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using _Absorber.Infrastructure.Managers.Network.FavoritePlaces;
using _Absorber.Infrastructure.Managers.Network.Maps.Layers;
using _Absorber.Infrastructure.Managers.Network.Render;
using _Absorber.Infrastructure.Managers.SaveAndLoad;
using _Absorber.Infrastructure.Utility.VideoStream.Impl;
using _Absorber.Settings.Raw;
using Doozy.Runtime.Signals;
using RenderHeads.Media.AVProVideo;
using Ulink.Runtime;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

namespace Tests.AbsorberUI
{
    // 018's menus and popups over the app's managers: the simulation button (licence-gated), the recording menu over 006's
    // RecordingBridge, the RSS menu over the served feeds, the save/load menu over 001's SceneSaveAndLoadManager, the video window over 008's AVPro player, the favourite editor and the map settings menu.
    [Collection(UiEngineCollection.Name)]
    public class MenuTests : UiEngineTest
    {
        /// <summary>A bar's button with its controller, in the bar's popup layer (the UXML joins them).</summary>
        private static IconButton PopupButton(IUlinkController controller, VisualElement bar)
        {
            new PopupContainer().Initialize(bar);
            var button = new IconButton();
            bar.Add(button);
            controller.Initialize(button);
            return button;
        }

        [Fact]
        public void WithoutTheSimulationLicenceTheSimulationButtonStaysDisabledAndOpensNoMenu()
        {
            Scene<ApplicationSettingsManager>("ApplicationSettingsManager");
            // The top bar's popup layer and its simulation button (UXML joins them with their controllers).
            var bar = new VisualElement();
            var button = PopupButton(new SimulationController(), bar);
            NewDocument().rootVisualElement.Add(bar);
            Frames();

            Assert.False(button.enabledSelf);
            // The server announcing a running simulation does not enable it: without the module the controller never listens.
            AbsorberUIEventHandler.Instance.InvokeEvent(EventUIType.NetworkSimulationState, true);
            Assert.False(button.enabledSelf);
            Submit(button);
            Frames();
            Assert.Null(bar.Q<_Absorber.AppUI.Components.Popup.SimulationMenu.SimulationMenu>());
        }

        [Fact]
        public void TheRecordingMenuStartsAndStopsTheRecorderAndTheTopBarButtonShowsIt()
        {
            // The recording bridge of the scene with its AVPro recorder and the desktop's folders.
            Scene<RecordingBridge>("RecordingBridge", b =>
            {
                SetField(b, "recorder", b.gameObject.AddComponent<AVProRecorder>());
                SetField(b, "_platformHooks", new StandalonePlatformFunctions());
            });
            // The main view's notification layer with the popup view, and the top bar's popup layer with its capture button.
            var view = new VisualElement();
            new NotificationContainer().Initialize(view);
            view.Add(ScriptableObject.CreateInstance<PopupViewBuilder>().Build());
            var bar = new VisualElement();
            var button = PopupButton(new RecordingController(), bar);
            view.Add(bar);
            NewDocument().rootVisualElement.Add(view);
            Frames();

            Pointer<PointerDownEvent>(button);
            Pointer<PointerUpEvent>(button);
            var menu = bar.Q<_Absorber.AppUI.Components.Popup.RecordingMenu.RecordingMenu>();
            Assert.NotNull(menu);
            Assert.False(button.ClassListContains(Style_Button.Pressed.Class)); // opening the menu records nothing

            var record = menu.Q<IconButton>();
            Pointer<PointerDownEvent>(record);
            Pointer<PointerUpEvent>(record);
            Frames();
            Assert.True(RecordingBridge.Instance.IsRecording);
            Assert.True(menu.RecordingStopwatch.IsRunning);
            Assert.True(button.ClassListContains(Style_Button.Pressed.Class));
            Assert.True(record.ClassListContains(Style_Button.Pressed.Class));
            Assert.NotNull(view.Q<SimpleNotification>()); // "recording started"

            Pointer<PointerDownEvent>(record);
            Pointer<PointerUpEvent>(record);
            Assert.False(RecordingBridge.Instance.IsRecording);
            Assert.Null(menu.RecordingStopwatch);
            Assert.False(button.ClassListContains(Style_Button.Pressed.Class));
            Assert.False(record.ClassListContains(Style_Button.Pressed.Class));
        }

        [Fact]
        public void TheRssMenuListsTheServedFeedsAndSwitchesOneOff()
        {
            Tests.Absorber.LoopbackFileServer server = null;
            server = new Tests.Absorber.LoopbackFileServer(path => (path switch
            {
                "/Services.json" => "[{\"$type\":\"_Absorber.Core.Services.Definition.RssFeedDefinition, Assembly-CSharp\"," +
                                    $"\"ServiceName\":\"Base news\",\"Url\":\"{server.BaseUrl}/feed.xml\",\"IntervalMilliseconds\":50}}]",
                "/feed.xml" => "<rss><channel><item><title>Drill at noon</title><link>http://127.0.0.1/1</link></item></channel></rss>",
                _ => null
            }) is { } text ? System.Text.Encoding.UTF8.GetBytes(text) : null);
            using var _ = server;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "ApplicationSettings.json"),
                "{\"ShareableSettings\":{\"ServicesUrl\":\"" + server.BaseUrl + "/Services.json\"}}");
            Scene<ApplicationSettingsManager>("ApplicationSettingsManager");
            Scene<ServicesLoader>("ServicesLoader", loader => SetField(loader, "serviceTemplates",
                typeof(global::Absorber.Player.AbsorberScenes).GetMethod("LoadServiceTemplates", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, null)));
            Scene<AbsorberNetworkManager>("AbsorberNetwork", n => n.gameObject.AddComponent<NetworkObject>());
            StartHost();
            Scene<RssFeedManager>("RssFeedManager");
            // The top bar's popup layer and its RSS button.
            var bar = new VisualElement();
            var button = PopupButton(new RssController(), bar);
            NewDocument().rootVisualElement.Add(bar);

            RssFeedService Feed() => ServiceLocator.GetByType<RssFeedDefinition>().OfType<RssFeedService>().FirstOrDefault();
            try
            {
                // The button waits for the services; the feed is offered once it has answered.
                var loaded = false;
                ServicesLoader.AwaitServicesLoaded().ContinueWith(() => loaded = true).Forget();
                Assert.True(RunUntil(() => loaded && Feed() is { IsAvailable: true }, 8000));
                Frames(1);
                Submit(button);
                var menu = bar.Q<_Absorber.AppUI.Components.Popup.RssMenu.RssMenu>();
                Assert.NotNull(menu);
                var entry = menu.Q<_Absorber.AppUI.Components.Popup.RssMenu.RssMenuEntry>();
                Assert.Equal("Base news", entry.EntryData.Name);
                var enabled = entry.Q<TextToggle>();
                Assert.True(enabled.value);

                enabled.value = false;
                Assert.False(Feed().IsEnabled);
                Frames();
                Assert.NotNull(menu.panel); // the menu stays open while it has the focus
            }
            finally
            {
                Feed()?.StopRequests();
            }
        }

        [Fact]
        public void TheSaveMenuListsTheSavesAndDeletesOneAfterConfirmation()
        {
            Scene<ApplicationSettingsManager>("ApplicationSettingsManager");
            var network = StartHost();
            var saves = Directory.CreateDirectory(Path.Combine(DataPath.CachedDataPath, "Saves")).FullName;
            File.WriteAllText(Path.Combine(saves, "Mission1.absv"), "saved");
            var manager = Spawned<SceneSaveAndLoadManager>();
            Scene<SaveAndLoadMenuBuilder>("SaveAndLoadMenuBuilder");
            var popups = PopupView();
            Frames();
            // The manager has taken in the saves folder before the menu opens, as in a running session (else it would depend
            // on when its start-up scan ends).
            manager.GetSaveFileNames();

            // The top bar's save button pings the command stream.
            Signal.Send(StreamId.CommandStream.OpenSaveMenu);
            Frames();
            var menu = popups.Q<SaveAndLoadMenuElement>();
            Assert.NotNull(menu);
            Assert.Equal(new[] { "New File", "Mission1" }, menu.MissionsDropdown.choices);
            // A new file can only be saved: load and delete need an existing one.
            Assert.False(menu.LoadButton.enabledSelf);
            Assert.False(menu.DeleteButton.enabledSelf);

            menu.MissionsDropdown.value = "Mission1";
            Assert.True(menu.DeleteButton.enabledSelf);
            Submit(menu.DeleteButton);
            Frames();
            Assert.True(File.Exists(Path.Combine(saves, "Mission1.absv")), "deleted before confirmation");
            var confirm = popups.Q<MessagePopupElement>();
            Submit(confirm.Footer.OkButton);
            Frames();

            Assert.False(File.Exists(Path.Combine(saves, "Mission1.absv")));
            Assert.Null(menu.panel); // the menu closes once the delete is sent
            Assert.DoesNotContain("Mission1", manager.GetSaveFileNames());
            network.Shutdown();
        }

        [Fact]
        public void TheFavouriteMenuAddsTheNamedPlaceToTheSharedFavourites()
        {
            Scene<ApplicationSettingsManager>("ApplicationSettingsManager");
            var network = StartHost();
            Spawned<RenderLayerManager>();
            var favorites = Spawned<FavoritePlacesManager>();
            var added = new List<NamedLocation>();
            favorites.OnListChanged += e => { if (e.Type == NetworkListEvent<NamedLocation>.EventType.Add) added.Add(e.Value); };
            Scene<AddFavoriteMenuBuilder>("AddFavoriteMenuBuilder");
            var popups = PopupView();
            Frames();

            // The map's "add favourite" sends the place to the editor.
            Signal.Send(StreamId.DataStream.OpenFavoritesEditor, (NamedLocation?)new NamedLocation { Name = "Port", Latitude = 32.82, Longitude = 35.0, Zoom = 14 });
            Frames();
            var menu = popups.Q<AddFavoriteMenuElement>();
            Assert.Equal("Port", menu.LocationName.value);
            menu.LocationName.value = "Haifa port";
            Submit(menu.Footer.OkButton);
            Frames();

            Assert.Null(menu.panel);
            var place = Assert.Single(added);
            Assert.Equal("Haifa port", place.Name.ToString());
            Assert.Equal(32.82, place.Latitude, 6);
            Assert.Equal(14f, place.Zoom);
            network.Shutdown();
        }

        [Fact]
        public void TheMapSettingsButtonOpensTheLayerMenuWhoseRasterChoiceFollowsTheWorldCoverage()
        {
            var attribution = Scene<AttributionManager>("AttributionManager");
            var network = StartHost();
            Spawned<TextureServicesNetworkManager>();
            Spawned<ElevationServicesNetworkManager>();
            // The map view's popup layer and its settings button (UXML joins them with their controllers).
            var view = new VisualElement();
            var button = PopupButton(new MapSettingsController(), view);
            NewDocument().rootVisualElement.Add(view);
            Frames();

            Submit(button);
            var menu = view.Q<MapSettingsMenuElement>();
            Assert.NotNull(menu);
            Assert.Equal(new[] { "ESPG:4326" }, menu.CoordinateSystemDropdown.choices);
            Assert.True(menu.RasterDropdown.enabledSelf);

            // World coverage on: the raster layer cannot be picked.
            attribution.SetWorldCoverageEnabled(true);
            Assert.False(menu.RasterDropdown.enabledSelf);

            // The button toggles the menu.
            Submit(button);
            Assert.Null(menu.panel);
            network.Shutdown();
        }
    }
}
