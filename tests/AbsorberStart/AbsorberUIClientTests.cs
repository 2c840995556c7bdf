/*
 * End-to-end tests that drive the desktop UI of a solo session running as both UI client and UI
 * server, the way a user would. Each test serves its content from a loopback file server and,
 * through StartUiOnTheMap, waits until the map view is up. It then clicks, submits or presses UI
 * Toolkit elements, moves the mouse, or feeds drag and pointer events straight to the map's event
 * receiver, and checks the shared state that follows: map centre, layers, favourites, map
 * locatables, recorder, voice mute or tileset offset. MapMenuOption and CreateCamera both open the
 * map's right-click menu and pick an item by its index. Every test ends by requiring the session
 * to quit with exit code 0.
 */
using System;
using System.IO;
using System.Linq;
using _Absorber.AppUI.Builder.Elements;
using _Absorber.AppUI.Builder.Elements.Buttons;
using _Absorber.AppUI.Builder.Elements.CompoundComponents;
using _Absorber.AppUI.Builder.Elements.Fields;
using _Absorber.AppUI.Builder.Elements.Popup;
using _Absorber.AppUI.Builder.Elements.PopupMenus;
using _Absorber.AppUI.Builder.Elements.Toggle;
using _Absorber.AppUI.Components.Feedbacks.Label.Coordinates;
using _Absorber.AppUI.Components.Feedbacks.Label.Viewport;
using _Absorber.AppUI.Components.Popup.Context;
using _Absorber.AppUI.Components.Popup.Notification;
using _Absorber.Core.Services.Camera;
using _Absorber.Core.Utility.MathUtils;
using _Absorber.Infrastructure.InputManager.ActionMaps;
using _Absorber.Infrastructure.Managers.SaveAndLoad;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Maps.Extensions;
using _Absorber.Settings.Raw;
using Absorber.Player;
using Dissonance;
using _Absorber.Infrastructure.Managers.Map;
using _Absorber.Infrastructure.Managers.Network.Maps;
using _Absorber.Infrastructure.Maps.MapSDK;
using _Absorber.Infrastructure.InputManager;
using _Absorber.Infrastructure.MapLocatables.Grouping;
using _Absorber.App.Components.Absorber.Model.Components.FieldOfView;
using _Absorber.Core.Network.MapLocatable;
using _Absorber.Infrastructure.Managers.MapLocatables;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.App.Follow;
using _Absorber.App.Utility.Screenshot;
using _Absorber.AppUI.Builder.Elements.Feedback;
using _Absorber.AppUI.Builder.Elements.Lists;
using _Absorber.AppUI.Builder.Elements.Visual;
using _Absorber.AppUI.Utility;
using _Absorber.AppUI.Controllers.Topbar;
using _Absorber.Core.Config;
using _Absorber.Core.Services.Definition;
using _Absorber.Core.User;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using _Absorber.Infrastructure.Managers.Network;
using _Absorber.Infrastructure.Managers.Network.FavoritePlaces;
using _Absorber.Infrastructure.Managers.Network.Render;
using _Absorber.Infrastructure.Maps.Services;
using _Absorber.Infrastructure.Services.Provider;
using Unity.Netcode;
using UnityEngine.EventSystems;
using Doozy.Runtime.Signals;
using RenderHeads.Media.AVProVideo;
using _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Infrastructure.Utility.VideoStream.Impl;
using Tests.Absorber;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.UIElements;
using Xunit;
using ContextMenu = _Absorber.AppUI.Components.Popup.Context.ContextMenu;

namespace Tests.AbsorberStart
{
    /// <summary>018's desktop UI in the UI client of a solo session (`player absorber -AppMode UIClient,UIServer`), used as a
    /// user would: its buttons, the map view under the mouse and the map's right click.</summary>
    public partial class AbsorberStartTests
    {
        /// <summary>The desktop UI's document root (the one with the top bar).</summary>
        static VisualElement UiRoot() =>
            UnityEngine.Object.FindObjectsOfType<UIDocument>().Select(d => d.rootVisualElement).First(r => r.Q("Topbar") != null);

        /// <summary>A UI solo host with its map loaded and the map view showing it.</summary>
        (AbsorberSession session, VisualElement root) StartUiOnTheMap(LoopbackFileServer files)
        {
            // Every test except the one that starts its own session comes through here, so the UI
            // host runs on the given file server's content.
            var session = StartUiSoloHost(files);
            // All three conditions have to hold before any test acts. The map must be loaded, the
            // camera height data set up, and the canvas-to-texture raycaster holding data; without
            // the raycaster, screen points give no map hit, so the pointer, right-click and
            // raycast checks below would find nothing.
            Assert.True(session.RunUntil(() => ActiveMap.IsValidAndLoaded && CamHeightData.Instance.IsSetup
                && CanvasToTextureRaycasterData.PrimaryData is { HasData: true }), "the map view did not come up");
            // The root is looked up only once the map is up. UiRoot takes the first UIDocument
            // whose tree holds an element named "Topbar", and First throws if there is none.
            return (session, UiRoot());
        }

        /// <summary>The desktop's mouse moved to a screen point.</summary>
        static void PointAt(Vector2 screen) => InputState.Change(Mouse.current.position, screen);

        /// <summary>A right click on the bare map beside its centre, and the option of the map's menu at the index.</summary>
        static void MapMenuOption(AbsorberSession session, VisualElement root, int index)
        {
            // Unity screen coordinates start at the bottom left, so on a 1920×1080 screen this
            // point is (1152, 486): right of centre and a little below it.
            // AddAssetOnTheMapsMenuOpensTheAssetMenuAtThePoint raycasts this same point, so the
            // two must stay equal.
            RightClick(new Vector3(Screen.width * 0.6f, Screen.height * 0.45f));
            // The menu is looked for under the desktop root, with a 5 limit for the wait.
            Assert.True(session.RunUntil(() => root.Q<ContextMenu>() != null, 5), "no context menu opened");
            // Items are taken in their order in the menu. The tests here rely on index 0 opening
            // the asset menu, index 1 the favourite editor and index 2 the camera menu.
            Click(root.Q<ContextMenu>().Query<ContextMenuItem>().ToList()[index]);
        }

        [Fact]
        public void TheSearchBarMovesTheSharedMapToATypedCoordinate()
        {
            // The content server lives for the whole test and is disposed when the method returns,
            // after Quit.
            using var files = ContentFiles();
            var (session, root) = StartUiOnTheMap(files);

            // The text is set straight on the field's value, latitude first and then longitude,
            // separated by a space, with no typing events.
            root.Q<DropDownTextField>().value = "32.794 34.989";
            // Single requires the search bar to hold exactly one Button child and throws on zero
            // or several.
            Submit(root.Q<SearchBarElement>().Children().OfType<Button>().Single());
            // The map centre is read fresh on each poll, so this local function can serve as
            // RunUntil's predicate.
            bool Arrived()
            {
                var center = ActiveMap.Current.GetMapCenterLatLong();
                // A tolerance of 1e-4 degrees is about 11 m of latitude, so the centre has to land
                // on the typed point and not merely near it.
                return Math.Abs(center.Latitude - 32.794) < 1e-4 && Math.Abs(center.Longitude - 34.989) < 1e-4;
            }
            // The map gets up to 10 to arrive, twice the wait most other steps use.
            Assert.True(session.RunUntil(Arrived, 10), "the map did not move there");
            // Quit returns the session's exit code, and 0 is required as the last check of every
            // test.
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void ThePointerOverTheMapShowsItsCoordinatesInTheBottomAndInfoBarsBesideTheCameraHeight()
        {
            using var files = ContentFiles();
            var (session, root) = StartUiOnTheMap(files);

            // This point is 40% across and 55% up, different from the right-click point the map
            // menu tests use.
            PointAt(new Vector2(Screen.width * 0.4f, Screen.height * 0.55f));
            // The expected coordinate is what the input layer itself computes for the new mouse
            // position. Both Value reads throw if the pointer gives no map hit.
            var hit = ActionMapContainer.Instance.GetMousePointerLocation()!.Value.location!.Value;
            var bottom = root.Q<MapStateElement>();
            var info = root.Q<CoordinatesFeedback>();
            // The bottom bar is checked on latitude and the info bar on longitude, each within
            // 1e-6 degrees of the input layer's hit.
            Assert.True(session.RunUntil(() => Math.Abs(bottom.MapLocation.Latitude - hit.Latitude) < 1e-6
                && Math.Abs(info.MapLocation.Longitude - hit.Longitude) < 1e-6, 5), "the bars did not follow the pointer");
            // The view's camera stands above the map: the info bar shows its height and the map's zoom.
            var viewport = root.Q<ViewportFeedback>();
            // The height is polled because the viewport feedback may update after a frame; any
            // positive value passes.
            Assert.True(session.RunUntil(() => viewport.CameraHeight > 0f, 5), "no camera height");
            // The zoom has to equal the map's own zoom level exactly, with no tolerance.
            Assert.Equal(ActiveMap.Current.GetZoomLevel(), viewport.CameraZoom);
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void TheSnapshotButtonTakesAScreenshotAndANotificationSaysWhereItWasSavedUntilItsTimeIsUp()
        {
            using var files = ContentFiles();
            var (session, root) = StartUiOnTheMap(files);

            // The button is the IconButton inside the element named "Snapshot" in the top bar.
            Click(root.Q("Snapshot").Q<IconButton>());
            Assert.True(session.RunUntil(() => root.Q<SimpleNotification>() != null, 5), "no notification");
            // It closes by itself after its time (ten seconds when the notification names none).
            var notification = root.Q<SimpleNotification>();
            // The stopwatch starts only after the notification has been seen, so it measures
            // slightly less than the notification's real lifetime.
            var clock = System.Diagnostics.Stopwatch.StartNew();
            // A null panel means the element has been detached from the UI. The 15 limit bounds
            // the wait.
            Assert.True(session.RunUntil(() => notification.panel == null, 15), "the notification stayed");
            // The lower bound of 9000 ms leaves a second under the ten-second default, covering
            // the delay before the stopwatch started. The upper bound equals the wait limit above.
            Assert.InRange(clock.ElapsedMilliseconds, 9000, 15000);
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void TheMicrophoneToggleMutesAndUnmutesTheVoiceSession()
        {
            using var files = ContentFiles();
            var (session, root) = StartUiOnTheMap(files);
            // The session's DissonanceComms is the voice object whose mute state the toggle
            // drives.
            var comms = UnityEngine.Object.FindObjectOfType<DissonanceComms>();
            var toggle = root.Q("Microphone").Q<IconToggle>();

            // The toggle starts off: the microphone is muted.
            Assert.True(comms.IsMuted);
            // No wait follows the submit, so the mute state has to change within the same call.
            Submit(toggle);
            Assert.False(comms.IsMuted);
            Submit(toggle);
            Assert.True(comms.IsMuted);
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void TheAvatarToggleHidesTheUsersAvatarFromTheOthersAndShowsItAgain()
        {
            using var files = ContentFiles();
            var (session, root) = StartUiOnTheMap(files);
            // This user's avatar on its player object, once its visual (the content's placeholder rig) is in.
            var avatar = UnityEngine.Object.FindObjectsOfType<_Absorber.Infrastructure.Network.Avatar.Abstract.AbsorberAvatarBase>().Single(a => a.IsOwner);
            // The avatar's addressable content must have finished loading before its visibility is
            // read or toggled.
            Assert.True(session.RunUntil(() => avatar.GetComponentInChildren<_Absorber.Infrastructure.AddressableLoader.AddressableContentLoader>().IsLoaded, 5), "the avatar did not load");
            // What the others are told: the avatar's networked visibility.
            var shown = typeof(_Absorber.Infrastructure.Network.Avatar.Abstract.AbsorberAvatarBase).GetField("_avatarActive", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!.GetValue(avatar);
            // The private _avatarActive field is fetched by reflection once. Its Value property is
            // reread on each call, so Shown follows later changes for as long as the field holds
            // the same object.
            bool Shown() => (bool)shown.GetType().GetProperty("Value")!.GetValue(shown);
            // The avatar starts shown to the others.
            Assert.True(Shown());

            var toggle = root.Q("Avatar").Q<IconToggle>();
            // As with the microphone, each submit is checked right away, so the change has to be
            // synchronous.
            Submit(toggle);
            Assert.False(Shown());
            Submit(toggle);
            Assert.True(Shown());
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void TheSaveButtonOpensTheSaveMenuWhichDeletesASaveAfterConfirmation()
        {
            using var files = ContentFiles();
            var (session, root) = StartUiOnTheMap(files);
            // CreateDirectory returns the folder even if it already exists. The save goes under
            // the cached data path's "Saves" folder with the .absv extension.
            var saves = Directory.CreateDirectory(Path.Combine(DataPath.CachedDataPath, "Saves")).FullName;
            File.WriteAllText(Path.Combine(saves, "Mission1.absv"), "saved");
            // The file names are requested once before the menu opens; the result itself is not
            // used.
            SceneSaveAndLoadManager.Instance.GetSaveFileNames();

            Click(root.Q("SaveAndLoad").Q<IconButton>());
            Assert.True(session.RunUntil(() => root.Q<SaveAndLoadMenuElement>() != null, 5), "the save menu did not open");
            var menu = root.Q<SaveAndLoadMenuElement>();
            // The dropdown lists the save under its name without the ".absv" extension.
            Assert.Contains("Mission1", menu.MissionsDropdown.choices);
            menu.MissionsDropdown.value = "Mission1";
            Submit(menu.DeleteButton);
            Assert.True(session.RunUntil(() => root.Q<MessagePopupElement>() != null, 5), "no confirmation");
            // While the confirmation is showing, the file must still be on disk.
            Assert.True(File.Exists(Path.Combine(saves, "Mission1.absv")), "deleted before confirmation");
            Submit(root.Q<MessagePopupElement>().Footer.OkButton);
            // Deletion is polled for up to 5 after OK, since the file may go a frame later.
            Assert.True(session.RunUntil(() => !File.Exists(Path.Combine(saves, "Mission1.absv")), 5), "the save stayed");
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void AddAssetOnTheMapsMenuOpensTheAssetMenuAtThePoint()
        {
            using var files = ContentFiles();
            var (session, root) = StartUiOnTheMap(files);

            // Index 0 of the map menu is "add asset".
            MapMenuOption(session, root, 0);
            Assert.True(session.RunUntil(() => root.Q<AssetCreationMenuElement>() != null, 5), "the asset menu did not open");
            var menu = root.Q<AssetCreationMenuElement>();
            // The expected coordinate comes from raycasting the same screen point MapMenuOption
            // right-clicked, so the menu must open where the click landed.
            var point = ActiveMap.Current.RaycastMapFromCanvasPoint(new Vector2(Screen.width * 0.6f, Screen.height * 0.45f)).location!.Value;
            // The coordinates are compared to 6 decimal places.
            Assert.Equal(point.Latitude, menu.CoordinateField.value.Latitude, 6);
            Assert.Equal(point.Longitude, menu.CoordinateField.value.Longitude, 6);
            // A new asset starts as a hostile (3) unit unless the user chose another affiliation before.
            Assert.Equal(3, (int)menu.SymbolComposite.value.Affiliation);
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void AStreamingDeviceOpensTheVideoWindowWhoseVolumeDrivesTheScenesPlayer()
        {
            using var files = ContentFiles();
            var (session, root) = StartUiOnTheMap(files);
            // AVPro Video's MediaPlayer in the scene is the player the video window drives.
            var media = UnityEngine.Object.FindObjectOfType<MediaPlayer>();

            // A device starts streaming (VideoStreamNetworkController's signal), then the window is asked for.
            Signal.Send(StreamId.MapLocatables.VideoData, new VideoStreamNetworkController.VideoStreamSignalData
            {
                PlayState = true,
                OwnerName = "Drone 7",
                OwnerNetworkId = 3,
                StreamInfo = new NetworkVideoStreamInformation { VideoStreamUri = "rtsp://127.0.0.1:8554/drone7" }
            });
            // The second signal carries only true, and it is sent after the stream data so the
            // window opens for that device.
            Signal.Send(StreamId.MapLocatables.CloseVideoPlayerSignalSignal, true);
            Assert.True(session.RunUntil(() => root.Q<VideoWindowMenuElement>() != null, 5), "the video window did not open");
            var window = root.Q<VideoWindowMenuElement>();
            // The player's path is the stream URI from the signal, and the header shows the owner
            // name.
            Assert.Equal("rtsp://127.0.0.1:8554/drone7", media.MediaPath.Path);
            Assert.Equal("Drone 7", window.Header.Label.text);
            // The slider starts at zero: the player is muted.
            Assert.True(media.AudioMuted);
            // Setting the slider's value runs its change handler at once. 0.6 becomes the player's
            // volume and unmutes it with no wait.
            window.Footer.VolumeSlider.value = 0.6f;
            Assert.Equal(0.6f, media.AudioVolume);
            Assert.False(media.AudioMuted);

            // The device stops its stream: the window closes.
            Signal.Send(StreamId.MapLocatables.VideoData, new VideoStreamNetworkController.VideoStreamSignalData { PlayState = false, OwnerNetworkId = 3 });
            // The stop signal carries only PlayState false and the same owner id, 3, with no name
            // or URI, yet the window closes.
            Assert.True(session.RunUntil(() => window.panel == null, 5), "the window stayed");
            Assert.Equal(0, session.Quit());
        }

        /// <summary>A mouse click on a UI element: the pointer pressed and released on it with the button (0 left, 1 right), as
        /// many times as the click count says.</summary>
        static void Press(VisualElement element, int button = 0, int clicks = 1)
        {
            // Each pooled event is disposed by its using block, which returns it to the pool. Its
            // target is set so SendEvent dispatches it on the element itself.
            using (var down = PointerDownEvent.GetPooled()) { down.button = button; down.clickCount = clicks; down.target = element; element.SendEvent(down); }
            // The release mirrors the press with the same button and click count; a count of 2 is
            // what makes a double click in the tileset test.
            using (var up = PointerUpEvent.GetPooled()) { up.button = button; up.clickCount = clicks; up.target = element; element.SendEvent(up); }
        }

        [Fact]
        public void TheFollowBarOffersAnotherUserAndFollowingShowsItsViewInTheOverlayUntilStopped()
        {
            using var files = ContentFiles();
            var (session, root) = StartUiOnTheMap(files);
            // Another user joins (the peer's part): its player object, owned by client 7, and the status its heartbeat leaves.
            var pilot = UnityEngine.Object.Instantiate(NetworkManager.Singleton.NetworkConfig.PlayerPrefab);
            // The object is owned by client id 7, the id the follow target must later equal.
            pilot.GetComponent<NetworkObject>().SpawnWithOwnership(7);
            Engine.Tick();
            // The status is added under the same key, 7, as the object's owner. The IP's last
            // part, 17, is what the overlay later shows.
            AbsClientStatusManager.Instance.ClientsStatus.Add(7, new NetworkedUserStatus
            {
                UserName = "Pilot", Platform = new NetworkedPlatformStatus { IP = "10.0.0.17" }, Color = Color.red
            });

            // Only the other user gets a button; this host's own status gets none.
            var users = root.Q("Follow");
            // Exactly one button must appear even though the host's own status, under key 0, is
            // present too. So the bar skips the local user.
            Assert.True(session.RunUntil(() => users.childCount == 1 && AbsClientStatusManager.Instance.ClientsStatus.ContainsKey(0), 5), "no follow button");
            var overlay = root.Q<FollowingUserOverlayElement>();
            // The overlay is hidden until someone is followed.
            Assert.Equal(Visibility.Hidden, overlay.style.visibility.value);
            // The pilot's view camera is taken from its own UserViewHandler; following switches it
            // on and stopping switches it off.
            var camera = pilot.GetComponent<UserViewHandler>().Camera;
            // A left press on the first and only follow button starts following at once; the
            // checks below do not wait.
            Press(users[0]);
            Assert.True(camera.enabled);
            Assert.Equal(7UL, UserFollowManager.Instance.CurrentFollowTarget);
            Assert.Equal(Visibility.Visible, overlay.style.visibility.value);
            Assert.Equal("17", overlay.ClientNumber);

            // Stopping reverses all three at once: camera off, no target, overlay hidden.
            Submit(overlay.StopFollowButton);
            Assert.False(camera.enabled);
            Assert.Null(UserFollowManager.Instance.CurrentFollowTarget);
            Assert.Equal(Visibility.Hidden, overlay.style.visibility.value);
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void TheRecordingMenuStartsAndStopsTheRecorderAndTheTopBarButtonShowsIt()
        {
            using var files = ContentFiles();
            var (session, root) = StartUiOnTheMap(files);
            // The press goes to the element named "Recording" itself, not to a button inside it.
            var button = root.Q("Recording");

            // The menu is looked up with no wait, so the press has to open it synchronously.
            Press(button);
            var menu = root.Q<_Absorber.AppUI.Components.Popup.RecordingMenu.RecordingMenu>();
            Assert.NotNull(menu);
            Assert.False(button.ClassListContains(Style_Button.Pressed.Class)); // opening the menu records nothing

            // The first IconButton in the recording menu is the record control; pressing it again
            // stops recording.
            var record = menu.Q<IconButton>();
            Press(record);
            Assert.True(RecordingBridge.Instance.IsRecording);
            // The top bar button carries the pressed style class for as long as the recorder runs.
            Assert.True(button.ClassListContains(Style_Button.Pressed.Class));
            Assert.True(session.RunUntil(() => root.Q<SimpleNotification>() != null, 5), "no \"recording started\"");

            // The second press stops the recorder, and the pressed class goes with it, with no
            // wait.
            Press(record);
            Assert.False(RecordingBridge.Instance.IsRecording);
            Assert.False(button.ClassListContains(Style_Button.Pressed.Class));
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void TheRssMenuListsTheServedFeedAndSwitchesItOff()
        {
            // The server is declared before it is built so the path handler can read its BaseUrl.
            // The handler runs only on requests, after the assignment.
            LoopbackFileServer server = null;
            // Each request path maps to a body. A known path gives UTF-8 bytes; any other path
            // gives null through the `is { } text` pattern.
            server = new LoopbackFileServer(path => (path switch
            {
                "/Services.json" => "[{\"$type\":\"_Absorber.Core.Services.Definition.RssFeedDefinition, Assembly-CSharp\"," +
                                    $"\"ServiceName\":\"Base news\",\"Url\":\"{server.BaseUrl}/feed.xml\",\"IntervalMilliseconds\":50}}]",
                "/catalog_absorber.json" => "{}",
                "/feed.xml" => "<rss><channel><item><title>Drill at noon</title><link>http://127.0.0.1/1</link></item></channel></rss>",
                _ => null
            }) is { } text ? System.Text.Encoding.UTF8.GetBytes(text) : null);
            // The server is disposed when the test returns.
            using var _ = server;
            // This server takes the place of the content files for the whole session. It serves
            // one RSS service polling its own /feed.xml every 50 ms, and a feed with one item.
            var (session, root) = StartUiOnTheMap(server);
            // FirstOrDefault gives null if no RssFeedService is registered for the RSS definition,
            // and the later calls would then throw.
            RssFeedService Feed() => ServiceLocator.GetByType<RssFeedDefinition>().OfType<RssFeedService>().FirstOrDefault();
            var button = root.Q("Rss");

            // The button opens the menu once the services are in.
            Assert.True(session.RunUntil(() => button.enabledSelf, 8), "the RSS button stayed off");
            // The submit opens the menu, and the entry is read right after with no wait.
            Submit(button);
            var entry = root.Q<_Absorber.AppUI.Components.Popup.RssMenu.RssMenuEntry>();
            // The entry's name is the ServiceName from Services.json.
            Assert.Equal("Base news", entry.EntryData.Name);
            var enabled = entry.Q<TextToggle>();
            Assert.True(enabled.value);
            // Turning the entry's toggle off disables the feed service in the same call.
            enabled.value = false;
            Assert.False(Feed().IsEnabled);
            // The feed's requests are stopped directly, so the 50 ms polling ends before the
            // session quits.
            Feed().StopRequests();
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void TheCompassFollowsTheViewTurnedByARightDragAndAClickTurnsItBackNorth()
        {
            using var files = ContentFiles();
            var (session, root) = StartUiOnTheMap(files);
            var compass = root.Q<CompassElement>();
            // The view starts facing north, within half a degree.
            Assert.True(session.RunUntil(() => Math.Abs(compass.Heading) < 0.5f, 5), $"heading {compass.Heading}");

            // A right drag over the map turns the view around the map's centre.
            var receiver = ActiveMap.EventReceiver;
            // The drag starts at the screen centre and moves 300 pixels to the right in a single
            // step. The event is built by hand and handed straight to the map's receiver through
            // its drag interfaces.
            var drag = new PointerEventData(EventSystem.current)
            {
                button = PointerEventData.InputButton.Right, position = new Vector2(Screen.width / 2f, Screen.height / 2f), delta = new Vector2(300, 0)
            };
            ((IBeginDragHandler)receiver).OnBeginDrag(drag);
            ((IDragHandler)receiver).OnDrag(drag);
            ((IEndDragHandler)receiver).OnEndDrag(drag);
            // Any turn beyond 10 degrees either way passes, since only the size of the heading is
            // checked.
            Assert.True(session.RunUntil(() => Math.Abs(compass.Heading) > 10f, 5), $"heading {compass.Heading}");

            // The compass's button turns the view back, and the heading must return within half a
            // degree of north.
            Submit(compass.Q<Button>());
            Assert.True(session.RunUntil(() => Math.Abs(compass.Heading) < 0.5f, 5), $"heading {compass.Heading}");
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void ALeftDragOverTheMapViewPansTheSharedMap()
        {
            using var files = ContentFiles();
            var (session, root) = StartUiOnTheMap(files);
            // The start position is read as longitude and latitude through out parameters.
            ActiveMap.Current.GetPosition(out var lon, out var lat);

            // The drag starts where the mouse is over the map (the map view's texture), takes the map's ownership and pans it.
            var receiver = ActiveMap.EventReceiver;
            // The drag starts at the screen centre with no delta. Begin-drag alone must make the
            // UI client ask for the map's ownership.
            var drag = new PointerEventData(EventSystem.current)
            {
                button = PointerEventData.InputButton.Left, position = new Vector2(Screen.width / 2f, Screen.height / 2f)
            };
            ((IBeginDragHandler)receiver).OnBeginDrag(drag);
            // Moves are sent only once this client may write the map; drags sent before would have
            // nothing to move.
            Assert.True(session.RunUntil(() => ActiveMap.NetworkOwnershipManager.CanWriteData, 5), "the UI client got no write access to the map");
            // The distance moved is the sum of the absolute longitude and latitude changes in
            // degrees.
            double Moved() { ActiveMap.Current.GetPosition(out var lonNow, out var latNow); return Math.Abs(lonNow - lon) + Math.Abs(latNow - lat); }
            Assert.True(session.RunUntil(() =>
            {
                // Each poll moves the pointer another (20, 10) pixels and sends one drag. After
                // three polls the pointer stands at centre + (60, 30). This goes on until the map
                // has moved more than 1e-4 degrees or the wait runs out.
                drag.delta = new Vector2(20, 10);
                drag.position += drag.delta;
                ((IDragHandler)receiver).OnDrag(drag);
                return Moved() > 1e-4;
            }, 5), "the map did not move");
            ((IEndDragHandler)receiver).OnEndDrag(drag);
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void TheQrButtonOpensTheScanOverlayUntilTappedAndTheOnlineIconFollowsTheConnection()
        {
            using var files = ContentFiles();
            var (session, root) = StartUiOnTheMap(files);

            // The top bar's "QRScan" button opens the scan overlay under the desktop root.
            Click(root.Q("QRScan").Q<IconButton>());
            Assert.True(session.RunUntil(() => root.Q<QRScanElement>() != null, 5), "no scan overlay");
            var overlay = root.Q<QRScanElement>();
            // A click on the overlay itself closes it.
            Click(overlay);
            Assert.True(session.RunUntil(() => overlay.panel == null, 5), "the overlay stayed");

            // The connection check reports "connected" (4), then anything else (offline).
            var icon = root.Q("Online").Q<FeedbackIcon<ApplicationSettingsManager.OnlineStatus>>();
            // Each status change must switch the icon's sprite class within the same call.
            session.SettingsManager.SetOnlineStatus(4);
            Assert.True(icon.ClassListContains(Sprite_Feedback.FeedbackOnline.Class));
            session.SettingsManager.SetOnlineStatus(0);
            Assert.True(icon.ClassListContains(Sprite_Feedback.FeedbackOffline.Class));
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void TheOnlineIconShowsAConnectionReportedBeforeTheDesktopUiCameUp()
        {
            using var files = ContentFiles();
            // The session starts with isHost false, before the UI mode is chosen.
            var session = StartWith(files, isHost: false);
            // The connection check reports "connected" (4) while the UI solo host is still loading.
            session.SettingsManager.SetOnlineStatus(4);
            // Only now does the session switch to UI client plus UI server, which loads the UI
            // scene.
            session.SettingsManager.ApplicationMode = ApplicationMode.UIClient | ApplicationMode.UIServer;
            Assert.True(session.RunUntil(UiSceneLoaded), "the UI client scene did not load");

            // UiRoot can be called only after the UI scene has loaded, since it needs the document
            // holding the top bar.
            var icon = UiRoot().Q("Online").Q<FeedbackIcon<ApplicationSettingsManager.OnlineStatus>>();
            Assert.True(icon.ClassListContains(Sprite_Feedback.FeedbackOnline.Class));
            // The predicate never holds, so this only runs the session for one more period,
            // letting faults raised after load be recorded.
            session.RunUntil(() => false, 1);
            // No recorded fault may name InternetIndicatorController.
            Assert.DoesNotContain(Faults(), fault => fault.Contains(nameof(InternetIndicatorController)));
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void TheTopBars2D3DSwitchChangesOnlyWhenTheOtherSideIsPressed()
        {
            using var files = ContentFiles();
            var (session, root) = StartUiOnTheMap(files);
            // The switch's IsOn is false for 2D and true for 3D.
            var view = root.Q("CameraOrientation").Q<SwitchElement>();
            // The two sides are the IconButtons inside the switch's "container" element: the first
            // is 2D, the second 3D.
            var sides = view.Q("container").Query<IconButton>().ToList();
            var (flat, relief) = (sides[0], sides[1]);
            Assert.False(view.IsOn);

            // Pressing 2D while the view is 2D keeps it 2D.
            Press(flat);
            // Each press is checked at once, so the switch must answer synchronously. Only
            // pressing the side that is not active changes it.
            Assert.False(view.IsOn);
            Press(relief);
            Assert.True(view.IsOn);
            Press(relief);
            Assert.True(view.IsOn);
            Press(flat);
            Assert.False(view.IsOn);
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void TheTopBars2D3DSwitchFollowsTheViewTiltedByARightDrag()
        {
            using var files = ContentFiles();
            var (session, root) = StartUiOnTheMap(files);
            var view = root.Q("CameraOrientation").Q<SwitchElement>();
            Assert.False(view.IsOn);

            // A right drag upwards over the map tilts the top-down view into perspective: the switch shows 3D.
            var receiver = ActiveMap.EventReceiver;
            // The right drag moves 300 pixels upward in one step, which tilts the view instead of
            // turning it.
            var drag = new PointerEventData(EventSystem.current)
            {
                button = PointerEventData.InputButton.Right, position = new Vector2(Screen.width / 2f, Screen.height / 2f), delta = new Vector2(0, 300)
            };
            ((IBeginDragHandler)receiver).OnBeginDrag(drag);
            ((IDragHandler)receiver).OnDrag(drag);
            ((IEndDragHandler)receiver).OnEndDrag(drag);
            // Perspective shows as the main camera no longer being orthographic.
            Assert.True(session.RunUntil(() => !Camera.main.orthographic, 5), "the view stayed top-down");
            // The switch is polled separately, since it may follow the camera a frame later.
            Assert.True(session.RunUntil(() => view.IsOn, 5), "the switch stayed on 2D");
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void TheLayersTreeRowsSwitchTheSharedRenderLayersAndFollowThem()
        {
            using var files = ContentFiles();
            var (session, root) = StartUiOnTheMap(files);
            // RenderLayerManager holds the shared layer states that the rows switch and follow.
            var layers = RenderLayerManager.Instance;

            // The visuals layer: assets, cameras, favourite pins and map pins, each with its visibility checkbox.
            var tree = root.Q("Layers");
            // The rows may arrive later, so their count is polled until there are at least the
            // four visuals rows.
            Assert.True(session.RunUntil(() => tree.Query<CheckBoxIconListViewElement>().ToList().Count >= 4, 5), "no visuals rows");
            // Index 1 is the cameras row.
            var cameras = tree.Query<CheckBoxIconListViewElement>().ToList()[1];
            Assert.True(cameras.value);
            cameras.value = false;
            // Unchecking the row turns off only the "camera" layer; "maplocatable" stays on.
            Assert.True(session.RunUntil(() => !layers.GetLayerStatus("camera"), 5), "the camera layer stayed on");
            Assert.True(layers.GetLayerStatus("maplocatable"));

            // Someone else shows the cameras again: the row follows the shared layer.
            layers.SetLayerOn("camera");
            Assert.True(session.RunUntil(() => cameras.value, 5), "the row stayed off");
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void AFavouriteAddedFromTheMapsMenuJoinsTheSharedPlacesAndThePlacesTree()
        {
            using var files = ContentFiles();
            var (session, root) = StartUiOnTheMap(files);

            // Index 1 of the map menu is "add favourite".
            MapMenuOption(session, root, 1);
            Assert.True(session.RunUntil(() => root.Q<AddFavoriteMenuElement>() != null, 5), "the favourite editor did not open");
            var editor = root.Q<AddFavoriteMenuElement>();
            editor.LocationName.value = "Haifa port";
            Submit(editor.Footer.OkButton);
            // The place's name is compared through ToString against the name typed in the editor.
            Assert.True(session.RunUntil(() => FavoritePlacesManager.Instance.Any(p => p.Name.ToString() == "Haifa port"), 5), "no shared favourite");

            var places = root.Q("Places");
            places.Q<TreeView>().ExpandAll(); // the user opens the favourites
            // Exactly one entry is required, so the content starts with no favourites.
            Assert.True(session.RunUntil(() => places.Query<IconListViewElement>().ToList().Count == 1, 5), "the tree does not list it");
            Assert.Equal(0, session.Quit());
        }

        /// <summary>"Create camera" on the map's menu at a screen point, its camera menu confirmed under a name; the camera.</summary>
        UniversalMapLocatable CreateCamera(AbsorberSession session, VisualElement root, Vector2 screen, string name)
        {
            // Every locatable added while the map menu opens and builds its camera is recorded
            // here.
            var added = new System.Collections.Generic.List<UniversalMapLocatable>();
            // The handler is removed once the camera menu is open. Single at the end therefore
            // throws unless exactly one locatable was added in that span.
            MapLocatableManager.Instance.MapLocatableAddedEvent += added.Add;
            RightClick(screen);
            Assert.True(session.RunUntil(() => root.Q<ContextMenu>() != null, 5), "no context menu opened");
            // Index 2 of the map menu is "create camera", and its menu gets up to 10 to open.
            Click(root.Q<ContextMenu>().Query<ContextMenuItem>().ToList()[2]);
            Assert.True(session.RunUntil(() => root.Q<CameraEditMenuElement>() != null, 10), "the camera menu did not open");
            MapLocatableManager.Instance.MapLocatableAddedEvent -= added.Add;
            var menu = root.Q<CameraEditMenuElement>();
            // The name is set on the field's value directly, and the menu must close after OK.
            menu.NameField.value = name;
            Submit(menu.Footer.OkButton);
            Assert.True(session.RunUntil(() => menu.panel == null, 5), "the camera menu stayed");
            return added.Single();
        }

        [Fact]
        public void CreateCameraOnTheMapsMenuBuildsACameraMarkerThatItsMenuNames()
        {
            using var files = ContentFiles();
            var (session, root) = StartUiOnTheMap(files);

            var camera = CreateCamera(session, root, new Vector2(Screen.width * 0.6f, Screen.height * 0.45f), "Gate camera");
            // The new camera has a network bridge and a blueprint with a field-of-view camera
            // component.
            Assert.True(camera.HasNetworkBridge);
            Assert.Contains(camera.baseBlueprint.components, c => c is FieldOfViewCameraComponent);
            // The name is read back from the camera's own properties, polled for up to 5 after the
            // menu closed.
            Assert.True(session.RunUntil(() => camera.LocatableProperties.TryGetValueOfProperty(out MapLocatableNameProperty name)
                && name.Name.ToString() == "Gate camera", 5), "the camera kept its name");
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void TwoSelectedCamerasAreGroupedFromTheirMenuAndTheGroupsEditorListsThem()
        {
            using var files = ContentFiles();
            var (session, root) = StartUiOnTheMap(files);
            // The two cameras sit at different screen points, so each has its own marker to click.
            var first = CreateCamera(session, root, new Vector2(Screen.width * 0.6f, Screen.height * 0.45f), "North");
            var second = CreateCamera(session, root, new Vector2(Screen.width * 0.4f, Screen.height * 0.55f), "South");
            // A camera's screen point is the main camera's projection of the centre of its
            // marker's child BoxCollider bounds.
            Vector3 OnScreen(UniversalMapLocatable locatable) => Camera.main.WorldToScreenPoint(locatable.GetComponentInChildren<BoxCollider>().bounds.center);

            // A click on the first, Ctrl held on a click on the second: both are selected; the second's menu groups them.
            var input = ((InputMapping)typeof(ActionMapContainer).GetField("_controller", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!
                .GetValue(ActionMapContainer.Instance)).asset;
            // The modifier action is taken from the input asset of ActionMapContainer's private
            // _controller field.
            var modifier = input.FindActionMap("ActionStack").FindAction("ModifierKeyOne");
            ((IPointerDownHandler)first.PointerHandler).OnPointerDown(new PointerEventData(EventSystem.current) { position = OnScreen(first) });
            // The modifier is started after the first pointer down and cancelled after the second.
            // Only the second click sees it held, which adds the second camera to the selection.
            modifier.Trigger(InputActionPhase.Started);
            ((IPointerDownHandler)second.PointerHandler).OnPointerDown(new PointerEventData(EventSystem.current) { position = OnScreen(second) });
            modifier.Trigger(InputActionPhase.Canceled);
            // This handler records only groupings and stays subscribed to the end of the test.
            var groups = new System.Collections.Generic.List<UniversalMapLocatable>();
            MapLocatableManager.Instance.MapLocatableAddedEvent += l => { if (l is LocatableGrouping) groups.Add(l); };
            RightClick(OnScreen(second));
            Assert.True(session.RunUntil(() => root.Q<ContextMenu>() != null, 5), "no context menu opened");
            // Index 1 of a selected camera's menu is "group".
            Click(root.Q<ContextMenu>().Query<ContextMenuItem>().ToList()[1]);
            // Exactly one grouping must be added and fully built.
            Assert.True(session.RunUntil(() => groups.Count == 1 && groups[0].IsFullyBuilt, 10), "no group was built");

            // The group's own menu: "edit" opens the group editor with its two members.
            var group = groups[0];
            // The camera's menu has to be gone before the next right click, or the query below
            // would find the old menu.
            Assert.True(session.RunUntil(() => root.Q<ContextMenu>() == null, 5));
            RightClick(OnScreen(group));
            Assert.True(session.RunUntil(() => root.Q<ContextMenu>() != null, 5), "no group menu opened");
            // Index 0 of the group's own menu is "edit".
            Click(root.Q<ContextMenu>().Query<ContextMenuItem>().ToList()[0]);
            Assert.True(session.RunUntil(() => root.Q<GroupEditMenuElement>() != null, 5), "the group editor did not open");
            // The group's binding source holds both cameras.
            Assert.Equal(2, ((LocatableGrouping)group).GroupingBridge.BindingSource.Count);
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void ACameraCreatedWhileAnotherCamerasMenuIsOpenLeavesThatCameraInPlaceWhenItsMenuIsCancelled()
        {
            using var files = ContentFiles();
            var (session, root) = StartUiOnTheMap(files);
            var gate = CreateCamera(session, root, new Vector2(Screen.width * 0.6f, Screen.height * 0.45f), "Gate camera");

            // The gate camera's editor is open when "create camera" on the map's menu builds a second camera.
            Signal.Send(StreamId.Popup.MapLocatableEditor, gate);
            // The gate camera's editor is opened by signal, not through the map menu.
            Assert.True(session.RunUntil(() => root.Q<CameraEditMenuElement>() != null, 5), "the camera editor did not open");
            var editor = root.Q<CameraEditMenuElement>();
            // This handler records the second camera and is not removed.
            var added = new System.Collections.Generic.List<UniversalMapLocatable>();
            MapLocatableManager.Instance.MapLocatableAddedEvent += added.Add;
            RightClick(new Vector2(Screen.width * 0.4f, Screen.height * 0.55f));
            Assert.True(session.RunUntil(() => root.Q<ContextMenu>() != null, 5), "no context menu opened");
            // Index 2, "create camera", is chosen while the gate camera's editor is still open.
            Click(root.Q<ContextMenu>().Query<ContextMenuItem>().ToList()[2]);
            Assert.True(session.RunUntil(() => added.Count == 1 && added[0].IsFullyBuilt, 10), "no second camera was built");
            // The predicate never holds, so this only waits half a second. The same editor
            // instance must still be open afterwards, not replaced by one for the new camera.
            session.RunUntil(() => false, 0.5);
            Assert.Same(editor, root.Q<CameraEditMenuElement>());

            // Cancelled, the editor closes and both cameras stay.
            Submit(editor.Footer.CancelButton);
            Assert.True(session.RunUntil(() => editor.panel == null, 5), "the camera editor stayed");
            // The half-second wait leaves time for any destruction that the cancel causes.
            session.RunUntil(() => false, 0.5);
            // Unity's overloaded == reports a destroyed object as null, so these checks fail if
            // either camera was destroyed.
            Assert.False(gate == null, "the gate camera was destroyed");
            Assert.False(added[0] == null, "the second camera was destroyed");
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void ACamerasHeadingArrowStepsOnceThenAcceleratesWhileHeldAndTheHeadingIsKept()
        {
            using var files = ContentFiles();
            var (session, root) = StartUiOnTheMap(files);
            // The same steps as CreateCamera, except that the camera menu is kept open.
            RightClick(new Vector2(Screen.width * 0.6f, Screen.height * 0.45f));
            Assert.True(session.RunUntil(() => root.Q<ContextMenu>() != null, 5), "no context menu opened");
            Click(root.Q<ContextMenu>().Query<ContextMenuItem>().ToList()[2]);
            Assert.True(session.RunUntil(() => root.Q<CameraEditMenuElement>() != null, 10), "the camera menu did not open");
            var menu = root.Q<CameraEditMenuElement>();
            var settings = menu.CameraSettingsComposite;
            // The heading field starts at whatever value the menu shows, and every check below is
            // relative to it.
            var start = settings.value.Heading;
            // The step button is the "RightButton" of the first adjustment field in the camera
            // settings.
            var right = settings.Q<AdjustmentFieldElement>().Q("RightButton");
            // Hold runs the session for the given seconds with a predicate that never holds.
            void Hold(double seconds) => session.RunUntil(() => false, seconds);

            // A press steps once at once; held past the 400 ms debounce it keeps speeding up.
            using (var down = PointerDownEvent.GetPooled()) { down.target = right; right.SendEvent(down); }
            // The press steps the heading by exactly 1 within the same call.
            Assert.Equal(start + 1f, settings.value.Heading);
            // 0.25 s is under the 400 ms debounce, so the heading must still be start + 1.
            Hold(0.25);
            Assert.Equal(start + 1f, settings.value.Heading);
            // A further 1.2 s held takes the press past the debounce, and the heading must end
            // above start + 1.
            Hold(1.2);
            using (var up = PointerUpEvent.GetPooled()) { up.target = right; right.SendEvent(up); }
            var released = settings.value.Heading;
            Assert.True(released > start + 1f, $"heading {released}");
            // After release the heading must not change during the next 0.2 s.
            Hold(0.2);
            Assert.Equal(released, settings.value.Heading);

            // OK keeps the heading as the camera's frustum.
            var camera = UnityEngine.Object.FindObjectsOfType<UniversalMapLocatable>()
                .Single(l => l.baseBlueprint != null && l.baseBlueprint.components.Any(c => c is FieldOfViewCameraComponent));
            // OK stores the heading in the camera's video stream property. It must equal the
            // released value exactly.
            Submit(menu.Footer.OkButton);
            Assert.True(session.RunUntil(() => camera.LocatableProperties.TryGetValueOfProperty(out MapLocatableVideoStreamProperty video)
                && video.CameraSettings?.Heading == released, 5), "the heading was not kept");
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void ATilesetOfTheServicesIsMovedLiveFromItsRowsAdjustMenuAndCancellingAfterConfirmationPutsItBack()
        {
            // A model layer whose manifest lists one tileset, a region just north of the map's default place.
            var place = ActiveMap.DefaultSpawnLocation;
            // 3D Tiles regions are given in radians.
            static double Rad(double degrees) => degrees * Math.PI / 180;
            // The region is west, south, east, north in radians, then minimum and maximum height
            // in metres (0 to 40). It spans ±0.005° of longitude around the default place and
            // 0.01° to 0.02° of latitude north of it.
            var region = new Newtonsoft.Json.Linq.JArray(Rad(place.Longitude - 0.005), Rad(place.Latitude + 0.01), Rad(place.Longitude + 0.005), Rad(place.Latitude + 0.02), 0, 40);
            // As in the RSS test, the variable exists before the server so the handler can read
            // its BaseUrl.
            LoopbackFileServer files = null;
            // The service's UriTemplate is the server's /tiles. The manifest at /tiles/Manifest
            // names one tileset, "Haifa port", whose json_path "/port/tileset.json" is served
            // under /tiles as a minimal tileset with that region.
            files = new LoopbackFileServer(path => path switch
            {
                "/Services.json" => Utf8(new Newtonsoft.Json.Linq.JArray(new Newtonsoft.Json.Linq.JObject
                {
                    ["Type"] = "ModelLayer", ["ServiceName"] = "City models", ["Provider"] = "Manifest", ["UriTemplate"] = files!.BaseUrl + "/tiles"
                }).ToString()),
                "/catalog_absorber.json" => Utf8("{}"),
                "/tiles/Manifest" => Utf8("[{\"json_path\":\"/port/tileset.json\",\"tileset_name\":\"Haifa port\"}]"),
                "/tiles/port/tileset.json" => Utf8(new Newtonsoft.Json.Linq.JObject
                {
                    ["asset"] = new Newtonsoft.Json.Linq.JObject { ["version"] = "1.0" },
                    ["root"] = new Newtonsoft.Json.Linq.JObject { ["boundingVolume"] = new Newtonsoft.Json.Linq.JObject { ["region"] = region } }
                }.ToString()),
                _ => null
            });
            // The server is disposed when the test returns.
            using var server = files;
            var (session, root) = StartUiOnTheMap(files);

            // The layers panel lists the tileset (a pin row after the visuals' map pins), hidden at first: a double click on its
            // row takes the map there, its checkbox shows it.
            var tree = root.Q("Layers");
            // Pin rows are the checkbox rows that carry the assets-pin sprite class.
            System.Collections.Generic.List<CheckBoxIconListViewElement> PinRows() => tree.Query<CheckBoxIconListViewElement>().ToList()
                .Where(r => r.Q(className: Sprite_Assets.AssetsPin.Class) != null).ToList();
            // The tileset's row is the last pin row, after the visuals' map pins row.
            CheckBoxIconListViewElement Row() => PinRows().Last();
            // Each poll expands the tree again, since rows added later start collapsed, until
            // there are exactly two pin rows.
            Assert.True(session.RunUntil(() => { tree.Q<TreeView>().ExpandAll(); return PinRows().Count == 2; }, 10), "the tileset was not listed");
            // A left double click is a press with a click count of 2.
            Press(Row(), 0, 2);
            // Checking the row shows the tileset.
            Row().value = true;
            NetworkedTilesetPin pin = null;
            // The networked pin is looked up by the tileset's name, and at least one tile must
            // report Shown.
            Assert.True(session.RunUntil(() => TilesetNetworkManager.Instance.TryGetNetworkTilesetBehaviourByName("Haifa port", out pin)
                && TilesetNetworkManager.Instance.VisibleTileNames.Any(t => t.isVisible == TilesetPinManager.TileLoadStatus.Shown), 10), "the tileset was not shown");

            // Its row's menu: "adjust" opens the adjustment menu, where East 2 moves the tileset along its model axes as it is typed.
            Press(Row(), 1);
            Assert.True(session.RunUntil(() => root.Q<ContextMenu>() != null, 5), "no context menu opened");
            // Index 1 of the row's menu is "adjust".
            Click(root.Q<ContextMenu>().Query<ContextMenuItem>().ToList()[1]);
            Assert.True(session.RunUntil(() => root.Q<TilesetAdjustmentMenuElement>() != null, 5), "the adjustment menu did not open");
            var menu = root.Q<TilesetAdjustmentMenuElement>();
            Assert.Equal("Haifa port", menu.Header.Label.text);
            // East 2 is entered as (2, 0, 0), and the offset is expected as (0, 0, 2): the east
            // input lands on the model's z axis.
            menu.LocationAdjustmentElement.value = new Vector3(2, 0, 0);
            // The value is set on the field directly, and the tileset must move without any
            // confirm.
            Assert.True(session.RunUntil(() => pin.PinMetadata.translationOffset == new Vector3(0, 0, 2), 5), "the tileset did not move");

            // Cancelling a changed tileset asks first; the offset stays until the user agrees.
            Submit(menu.Footer.CancelButton);
            // Cancelling a changed tileset asks for confirmation first.
            Assert.True(session.RunUntil(() => root.Q<MessagePopupElement>() != null, 5), "no confirmation");
            // While the confirmation is showing, the offset is still (0, 0, 2).
            Assert.Equal(new Vector3(0, 0, 2), pin.PinMetadata.translationOffset);
            Submit(root.Q<MessagePopupElement>().Footer.OkButton);
            // After OK the offset returns to zero and the adjustment menu closes.
            Assert.True(session.RunUntil(() => pin.PinMetadata.translationOffset == Vector3.zero && menu.panel == null, 5), "the tileset stayed moved");
            Assert.Equal(0, session.Quit());
        }
    }
}
