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
            var session = StartUiSoloHost(files);
            Assert.True(session.RunUntil(() => ActiveMap.IsValidAndLoaded && CamHeightData.Instance.IsSetup
                && CanvasToTextureRaycasterData.PrimaryData is { HasData: true }), "the map view did not come up");
            return (session, UiRoot());
        }

        /// <summary>The desktop's mouse moved to a screen point.</summary>
        static void PointAt(Vector2 screen) => InputState.Change(Mouse.current.position, screen);

        /// <summary>A right click on the bare map beside its centre, and the option of the map's menu at the index.</summary>
        static void MapMenuOption(AbsorberSession session, VisualElement root, int index)
        {
            RightClick(new Vector3(Screen.width * 0.6f, Screen.height * 0.45f));
            Assert.True(session.RunUntil(() => root.Q<ContextMenu>() != null, 5), "no context menu opened");
            Click(root.Q<ContextMenu>().Query<ContextMenuItem>().ToList()[index]);
        }

        [Fact]
        public void TheSearchBarMovesTheSharedMapToATypedCoordinate()
        {
            using var files = ContentFiles();
            var (session, root) = StartUiOnTheMap(files);

            root.Q<DropDownTextField>().value = "32.794 34.989";
            Submit(root.Q<SearchBarElement>().Children().OfType<Button>().Single());
            bool Arrived()
            {
                var center = ActiveMap.Current.GetMapCenterLatLong();
                return Math.Abs(center.Latitude - 32.794) < 1e-4 && Math.Abs(center.Longitude - 34.989) < 1e-4;
            }
            Assert.True(session.RunUntil(Arrived, 10), "the map did not move there");
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void ThePointerOverTheMapShowsItsCoordinatesInTheBottomAndInfoBarsBesideTheCameraHeight()
        {
            using var files = ContentFiles();
            var (session, root) = StartUiOnTheMap(files);

            PointAt(new Vector2(Screen.width * 0.4f, Screen.height * 0.55f));
            var hit = ActionMapContainer.Instance.GetMousePointerLocation()!.Value.location!.Value;
            var bottom = root.Q<MapStateElement>();
            var info = root.Q<CoordinatesFeedback>();
            Assert.True(session.RunUntil(() => Math.Abs(bottom.MapLocation.Latitude - hit.Latitude) < 1e-6
                && Math.Abs(info.MapLocation.Longitude - hit.Longitude) < 1e-6, 5), "the bars did not follow the pointer");
            // The view's camera stands above the map: the info bar shows its height and the map's zoom.
            var viewport = root.Q<ViewportFeedback>();
            Assert.True(session.RunUntil(() => viewport.CameraHeight > 0f, 5), "no camera height");
            Assert.Equal(ActiveMap.Current.GetZoomLevel(), viewport.CameraZoom);
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void TheSnapshotButtonTakesAScreenshotAndNotifiesWhereItWasSaved()
        {
            using var files = ContentFiles();
            var (session, root) = StartUiOnTheMap(files);

            Click(root.Q("Snapshot").Q<IconButton>());
            Assert.True(session.RunUntil(() => root.Q<SimpleNotification>() != null, 5), "no notification");
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void TheMicrophoneToggleMutesAndUnmutesTheVoiceSession()
        {
            using var files = ContentFiles();
            var (session, root) = StartUiOnTheMap(files);
            var comms = UnityEngine.Object.FindObjectOfType<DissonanceComms>();
            var toggle = root.Q("Microphone").Q<IconToggle>();

            // The toggle starts off: the microphone is muted.
            Assert.True(comms.IsMuted);
            Submit(toggle);
            Assert.False(comms.IsMuted);
            Submit(toggle);
            Assert.True(comms.IsMuted);
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void TheSaveButtonOpensTheSaveMenuWhichDeletesASaveAfterConfirmation()
        {
            using var files = ContentFiles();
            var (session, root) = StartUiOnTheMap(files);
            var saves = Directory.CreateDirectory(Path.Combine(DataPath.CachedDataPath, "Saves")).FullName;
            File.WriteAllText(Path.Combine(saves, "Mission1.absv"), "saved");
            SceneSaveAndLoadManager.Instance.GetSaveFileNames();

            Click(root.Q("SaveAndLoad").Q<IconButton>());
            Assert.True(session.RunUntil(() => root.Q<SaveAndLoadMenuElement>() != null, 5), "the save menu did not open");
            var menu = root.Q<SaveAndLoadMenuElement>();
            Assert.Contains("Mission1", menu.MissionsDropdown.choices);
            menu.MissionsDropdown.value = "Mission1";
            Submit(menu.DeleteButton);
            Assert.True(session.RunUntil(() => root.Q<MessagePopupElement>() != null, 5), "no confirmation");
            Assert.True(File.Exists(Path.Combine(saves, "Mission1.absv")), "deleted before confirmation");
            Submit(root.Q<MessagePopupElement>().Footer.OkButton);
            Assert.True(session.RunUntil(() => !File.Exists(Path.Combine(saves, "Mission1.absv")), 5), "the save stayed");
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void AddAssetOnTheMapsMenuOpensTheAssetMenuAtThePoint()
        {
            using var files = ContentFiles();
            var (session, root) = StartUiOnTheMap(files);

            MapMenuOption(session, root, 0);
            Assert.True(session.RunUntil(() => root.Q<AssetCreationMenuElement>() != null, 5), "the asset menu did not open");
            var menu = root.Q<AssetCreationMenuElement>();
            var point = ActiveMap.Current.RaycastMapFromCanvasPoint(new Vector2(Screen.width * 0.6f, Screen.height * 0.45f)).location!.Value;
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
            var media = UnityEngine.Object.FindObjectOfType<MediaPlayer>();

            // A device starts streaming (VideoStreamNetworkController's signal), then the window is asked for.
            Signal.Send(StreamId.MapLocatables.VideoData, new VideoStreamNetworkController.VideoStreamSignalData
            {
                PlayState = true,
                OwnerName = "Drone 7",
                OwnerNetworkId = 3,
                StreamInfo = new NetworkVideoStreamInformation { VideoStreamUri = "rtsp://127.0.0.1:8554/drone7" }
            });
            Signal.Send(StreamId.MapLocatables.CloseVideoPlayerSignalSignal, true);
            Assert.True(session.RunUntil(() => root.Q<VideoWindowMenuElement>() != null, 5), "the video window did not open");
            var window = root.Q<VideoWindowMenuElement>();
            Assert.Equal("rtsp://127.0.0.1:8554/drone7", media.MediaPath.Path);
            Assert.Equal("Drone 7", window.Header.Label.text);
            // The slider starts at zero: the player is muted.
            Assert.True(media.AudioMuted);
            window.Footer.VolumeSlider.value = 0.6f;
            Assert.Equal(0.6f, media.AudioVolume);
            Assert.False(media.AudioMuted);

            // The device stops its stream: the window closes.
            Signal.Send(StreamId.MapLocatables.VideoData, new VideoStreamNetworkController.VideoStreamSignalData { PlayState = false, OwnerNetworkId = 3 });
            Assert.True(session.RunUntil(() => window.panel == null, 5), "the window stayed");
            Assert.Equal(0, session.Quit());
        }
    }
}
