using CalriNia.ARES.Systems.IsarIntegration;
using CalriNia.Isar;
using CalriNia.Isar.Native;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.PlatformProvider;
using Tests.CalriNiaServices;
using UnityEngine;
using UnityEngine.XR.Management;
using Xunit;

namespace Tests.AresShell
{
    /// <summary>
    /// The streaming overlay (the Isar overlay window, open in Isar mode): once a head-set has connected, each of its stream tabs
    /// can be clicked and opens its panel in the window.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class IsarOverlayTests
    {
        private readonly AresAppFixture _app;
        public IsarOverlayTests(AresAppFixture app) => _app = app;

        [Fact]
        public void OnceAHeadsetIsConnectedEachTabOpensItsPanel()
        {
            Assert.True(_app.AllServicesInitialized);
            var overlay = Object.FindObjectOfType<IsarOverlayWindowHandler>();
            Assert.True(_app.Session.TickUntil(() => overlay.GUIElementGUIController?.IsarOverlayWindow != null, 10));
            var window = overlay.IsarOverlayWindow;
            var loader = (IsarXRLoader)XRGeneralSettings.Instance.Manager.activeLoader;
            try
            {
                loader.AcceptRemoteClient("Meta Quest 3", new IsarConnectionInfo());
                Assert.True(_app.Session.TickUntil(() => CalnoDex.PlatformProvider.MixedRealityPlatform.ActiveXRDevice.XRDeviceModel == DeviceModel.MetaQuest3, 10));
                foreach (var (tab, panel) in new[] { (IsarOverlayTabType.LiveStream, typeof(IsarOverlayLiveStreamHandlerPanel)),
                                                     (IsarOverlayTabType.LiveXRStream, typeof(IsarXROverlayLiveStreamHandlerPanel)) })
                {
                    var button = window.Buttons[tab];
                    Assert.True(button.GetComponentInChildren<UnityEngine.UI.Button>(true).interactable, tab + " not clickable");
                    _app.Session.Click(button.gameObject.Button("_tabClickedAction"));
                    Assert.Equal(tab, overlay.CurrentTabType);
                    Assert.True(window.GetComponentInChildren(panel, false) != null, tab + " panel not shown");
                }

                // Back on the plain live stream, the platform reports a head-set without the XR view: the window stays on the
                // live stream with its annotation tools, as only the XR stream needs the XR view.
                _app.Session.WithoutExceptions(() =>
                {
                    _app.Session.Click(window.Buttons[IsarOverlayTabType.LiveStream].gameObject.Button("_tabClickedAction"));
                    _app.Session.InFrame(() => overlay.SetXrViewAvailable(false));
                });
                Assert.True(((GameObject)CalriNia.Player.Ares.SerializedData.Get(window, "_annotationPanel")).activeSelf);
            }
            finally
            {
                _app.Session.InFrame(() => overlay.SetXrViewAvailable(true));
                // The window as it opened (no tab), the head-set the app starts with.
                _app.Session.InFrame(() => { overlay.CloseGUI(); overlay.OpenGUI(); });
                loader.AcceptRemoteClient("HoloLens 2", new IsarConnectionInfo());
                _app.Session.TickUntil(() => CalnoDex.PlatformProvider.MixedRealityPlatform.ActiveXRDevice.XRDeviceModel == DeviceModel.HoloLens_2, 10);
            }
        }
    }
}
