using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.GlobalGUI.DropDowns;
using CalriNia.ARES.Systems.ApplicationSettings;
using CalriNia.ARES.Systems.AppWorldManager;
using CalriNia.ARES.Systems.HandMenuSettings;
using CalriNia.ARES.Systems.Hierarchy;
using CalriNia.ARES.Systems.Notifications;
using CalriNia.ARES.Systems.ObjectInteraction;
using CalriNia.ARES.Systems.QuickAccess;
using CalriNia.ARES.Systems.SpatialAwareness.ImageTracking;
using CalriNia.Isar;
using CalriNia.Isar.ARFoundation;
using CalriNia.Isar.ARSubsystems;
using CalriNia.Isar.Native;
using CalriNia.Services.ApplicationSettingsProvider;
using CalriNia.Services.HierarchyService;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using Tests.Ares;
using Tests.CalriNiaServices;
using UnityEngine;
using UnityEngine.XR.ARSubsystems;
using UnityEngine.XR.Management;
using Xunit;

namespace Tests.AresShell
{
    /// <summary>
    /// The quick-access hand menu, opened as a raised palm opens it: the menu its controller instantiates is injected (it asks
    /// its mediator whether view distance is on as it starts) and, started, hides its view-distance row off a HoloLens 2. Its
    /// rows show the tools the user picks in the hand menu's quick-tools settings, its toggles the interaction mode; its
    /// realign-by-QR entry scans the QR code a streamed HoloLens 2 reports, and the app world stands on the code, upright, once
    /// the question is answered; the hierarchy window's realign button puts a model on one.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class QuickAccessTests
    {
        private readonly AresAppFixture _app;
        public QuickAccessTests(AresAppFixture app) => _app = app;

        [Fact]
        public void TheMenuIsInjectedAndStartsHidingTheViewDistanceRowOffAHoloLens()
        {
            Assert.True(_app.AllServicesInitialized);
            var quickAccess = Object.FindObjectOfType<QuickAccessMenuMediator>();
            Assert.True(_app.Session.WaitUntilInitialized(quickAccess));
            try
            {
                _app.Session.InFrame(quickAccess.OpenGUI);
                _app.Session.Tick(2);
                var menu = Object.FindObjectOfType<QuickAccessMenu>();
                Assert.NotNull(menu);
                Assert.False(menu.transform.Find("quickAccessBasePanel/viewDistanceModePanel").gameObject.activeSelf);
            }
            finally
            {
                _app.Session.InFrame(quickAccess.CloseGUI);
            }
        }

        [Fact]
        public void TheTogglesShowTheModeAndAScannedQrCodeRealignsTheSpaceAndAModel()
        {
            Assert.True(_app.AllServicesInitialized);
            var quickAccess = Object.FindObjectOfType<QuickAccessMenuMediator>();
            Assert.True(_app.Session.WaitUntilInitialized(quickAccess));
            var model = ImportedModel.Pump(_app).LocalModelData.Roots[0];
            var realignment = _app.Session.SceneComponent<RealignmentMediator>();
            var question = (BaseARESNotificationContainer)typeof(RealignmentMediator)
                .GetField("_setAppWorldCancelConfirmationContainer", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(realignment);
            var modes = _app.Session.SceneComponent<ObjectInteractionStateHandler>();
            var world = CalnoDex.AppWorldService.AppWorldTransform;
            var start = (world.position, world.rotation);
            var loader = (IsarXRLoader)XRGeneralSettings.Instance.Manager.activeLoader;
            var exceptions = new ConcurrentQueue<string>();
            void OnLog(string message, string stackTrace, LogType type)
            {
                if (type == LogType.Exception) exceptions.Enqueue(message + "\n" + stackTrace);
            }
            bool asked = false;
            RightHand hand = null;
            System.Action<CalriNia.VeldeLin.Definitions.NotificationService.ICalriNiaNotificationContainer> onShown = shown => asked |= shown == question;
            Application.logMessageReceivedThreaded += OnLog;
            CalnoDex.NotificationService.NotificationRequested += onShown;
            try
            {
                // A HoloLens 2 streams; in the hand menu's quick-tools settings the user picks the menu's tools (the QR realignment,
                // the add and replace selection modes) and saves.
                loader.AcceptRemoteClient("HoloLens 2", new IsarConnectionInfo { remoteDeviceType = IsarDeviceType.HoloLens2 });
                Assert.True(_app.Session.TickUntil(() => CalnoDex.AppWorldService.CurrentDeviceType == IsarDeviceType.HoloLens2, 10));
                HandMenuBar.Press(_app, "quickToolsHandMenuAction_RightHand");
                var tools = Object.FindObjectOfType<HandMenuSettingsGUIElement>().gameObject;
                CanvasRegularDropDown Slot(string row, int slot) => Object.FindObjectsOfType<SettingsMultiEnumGUIType>().Single(w => w.Key == row).RegularDropdowns[slot];
                HandMenuBar.Choose(_app, Slot("GeneralMode", 0), "RealignSpaceByQR");
                HandMenuBar.Choose(_app, Slot("SelectionMode", 0), "Add");
                HandMenuBar.Choose(_app, Slot("SelectionMode", 1), "Replace");
                _app.Session.Click(tools.Button("Save"));
                Assert.True(_app.Session.TickUntil(() => Object.FindObjectOfType<HandMenuSettingsGUIElement>() == null, 10));
                _app.Session.Container.Resolve<CalriNia.ARES.Systems.HandMenu.HandMenubarMediator>().CloseGUI();

                // The user is in the add selection mode and raises the palm: the menu shows the tools picked, and 0.1 s later the
                // toggles show the mode.
                _app.Session.InFrame(() => modes.ChangeToSelectionMode(SelectionModes.Add));
                hand = new RightHand(_app);
                hand.TurnPalm(true);
                Assert.True(_app.Session.TickUntil(() => quickAccess.QuickAccessMenuObject != null, 5));
                var menu = Object.FindObjectOfType<QuickAccessMenu>().gameObject;
                Assert.True(new[] { "realignSpaceByQRButton", "addButton", "replaceButton" }.All(b => menu.Button(b).gameObject.activeSelf));
                float opened = Time.time;
                Assert.True(_app.Session.TickUntil(() => Time.time > opened + 0.2f, 5));
                bool On(string button) => menu.Button(button).transform.Find("StateOn").gameObject.activeSelf;
                Assert.True(On("addButton"));
                Assert.False(On("replaceButton") || On("moveButton") || On("enableDisableViewDistanceButtons"));

                // Its realign-by-QR entry (enabled for the HoloLens 2) opens the scan; the code ahead of the user is sampled until
                // the scan's animation ends, and the question's "move the world" puts the app world on it, upright.
                var entry = menu.Button("realignSpaceByQRButton").GetComponent<Microsoft.MixedReality.Toolkit.UI.Interactable>();
                Assert.True(entry.IsEnabled);
                _app.Session.Click(entry);
                Assert.NotNull(Object.FindObjectOfType<ImageTrackingGUIReticule>());
                var head = Camera.main.transform;
                var marker = new Pose(head.position + head.forward * 0.6f, Quaternion.Euler(30f, 60f, 0f));
                Scan(new TrackableId(47, 1), marker, () => asked);
                Assert.Null(Object.FindObjectOfType<ImageTrackingGUIReticule>());
                _app.Session.InFrame(question.ButtonContainer[0].NotificationCallbackAction);
                Assert.True(Vector3.Distance(marker.position, world.position) < 1e-3f, world.position.ToString());
                Assert.Equal(60f, world.eulerAngles.y, 1);
                Assert.True(Vector3.Angle(Vector3.up, world.up) < 0.01f);

                // The palm turned away; back on the app's own device, the hierarchy window's realign button on the model's row: the
                // model stands on the next code scanned.
                hand.TurnPalm(false);
                Assert.True(_app.Session.TickUntil(() => quickAccess.QuickAccessMenuObject == null, 5));
                loader.AcceptRemoteClient("HoloLens 2", new IsarConnectionInfo());
                Assert.True(_app.Session.TickUntil(() => CalnoDex.AppWorldService.CurrentDeviceType == IsarDeviceType.None, 10));
                HandMenuBar.Press(_app, "hierarchyMenuAction_RightHand");
                var window = Object.FindObjectOfType<SpaceManagerGuiElement>();
                var row = window.GetComponentsInChildren<ElementObjectBehaviour>().Single(r => (r.Value as HierarchyTreeElement)?.ModelNode == model);
                _app.Session.Click(row.RealignObjectAction);
                _app.Session.Click(window.gameObject.Button("Close")); // out of the way of the user's gaze
                var modelMarker = new Pose(head.position + head.forward * 0.5f, Quaternion.Euler(0f, -30f, 0f));
                Scan(new TrackableId(47, 2), modelMarker, () => Vector3.Distance(modelMarker.position, model.position) < 1e-3f);
                Assert.True(Quaternion.Angle(modelMarker.rotation, model.rotation) < 0.1f, model.rotation.eulerAngles.ToString());
                _app.Session.Tick(5);
                Assert.Empty(exceptions);
            }
            finally
            {
                Application.logMessageReceivedThreaded -= OnLog;
                CalnoDex.NotificationService.NotificationRequested -= onShown;
                hand?.Dispose();
                foreach (var row in new[] { "GeneralMode", "SelectionMode" })
                    CalnoDex.ApplicationSettingsProvider.TrySetValueToSettings("ToolCustomization", row, new MultiEnum(new List<int> { 0 }), false);
                _app.Session.InFrame(quickAccess.CloseGUI);
                _app.Session.Container.Resolve<CalriNia.ARES.Systems.HandMenu.HandMenubarMediator>().CloseGUI();
                if (modes.SelectionModel.SelectionModeTabIndex == SelectionModes.Add) _app.Session.InFrame(() => modes.ChangeToSelectionMode(SelectionModes.Add));
                loader.AcceptRemoteClient("HoloLens 2", new IsarConnectionInfo());
                _app.Session.TickUntil(() => CalnoDex.AppWorldService.CurrentDeviceType == IsarDeviceType.None, 10);
                world.SetPositionAndRotation(start.position, start.rotation);
                // The app's history is shared by its tests: the model's realignment is taken back.
                var history = CalnoDex.GetService<ICalriNiaUserActionsHistoryService>();
                while (history.CanUndo) _app.Session.InFrame(history.Undo);
            }
        }

        /// <summary>The streamed head-set reports a QR code at the pose, once a frame, until the scan is done; then the code goes.</summary>
        private void Scan(TrackableId id, Pose pose, System.Func<bool> done)
        {
            var codes = UtilityBox.Singleton2<AresArSession>.Instance.QrCodeTrackerManager;
            var code = new XRQrCode(id, pose, TrackingState.Tracking, 0.1f, "ARES");
            codes.ApplyChanges(new[] { code }, null, null);
            try
            {
                Assert.True(_app.Session.TickUntil(() =>
                {
                    codes.ApplyChanges(null, new[] { code }, null);
                    return done();
                }, 10));
            }
            finally
            {
                codes.ApplyChanges(null, null, new[] { id });
            }
        }
    }
}
