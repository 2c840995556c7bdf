/*
 * Checks that the platform provider, when it is initialized without a headset setup, takes its
 * device model from SystemInfo.deviceModel. It then announces the new platform through
 * XrPlatformChanged on a later tick. The test tries two system device names in turn and checks the
 * device model and the display type that each one maps to. The provider is shared through the
 * fixture, so the finally block puts the system device name back. It then re-initializes the
 * provider with a preconfigured setup from the session's ISAR preparation mediator, and the last
 * assertion checks that restored state.
 */
using System.Linq;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Platform;
using CalriNia.VeldeLin.Definitions.PlatformProvider;
using UnityEngine;
using Xunit;

namespace Tests.CalriNiaServices
{
    [Collection(AresAppCollection.Name)]
    public class PlatformProviderTests
    {
        private readonly AresAppFixture _app;
        public PlatformProviderTests(AresAppFixture app) => _app = app;

        [Fact]
        public void WithoutHeadsetSetupTheDeviceModelComesFromTheSystemDeviceNameAndTheChangeIsRaised()
        {
            Assert.True(_app.AllServicesInitialized);
            var provider = CalnoDex.PlatformProvider;
            // Holds the platform from the latest change event. It is reset to null before each
            // initialization so that a fresh event can be told apart from an earlier one.
            ICalriNiaXRPlatform changed = null;
            void OnChanged(object sender, ICalriNiaXRPlatform platform) => changed = platform;
            provider.XrPlatformChanged += OnChanged;
            // Saved so the finally block can put the system device name back for the rest of the
            // shared session.
            string previousModel = SystemInfo.deviceModel;
            try
            {
                SystemInfo.deviceModel = "Meta Quest 3";
                // Passing null means there is no headset setup, so the provider falls back to the
                // system device name set just above.
                Assert.True(provider.TryInitializeExternal(null));
                Assert.True(_app.Session.TickUntil(() => changed != null, 10));
                Assert.Equal(DeviceModel.OculusQuest, changed.ActiveXRDevice.XRDeviceModel);
                Assert.Equal(DisplayType.HeadMounted3DOpaque, XRDevice.GetDisplayTypeFromDeviceModel(changed.ActiveXRDevice.XRDeviceModel));

                changed = null;
                // A second, stationary device name must switch the model and display type again.
                SystemInfo.deviceModel = "PC";
                provider.TryInitializeExternal(null);
                Assert.True(_app.Session.TickUntil(() => changed != null, 10));
                Assert.Equal(DeviceModel.WindowsPC, changed.ActiveXRDevice.XRDeviceModel);
                Assert.Equal(DisplayType.Stationary, XRDevice.GetDisplayTypeFromDeviceModel(changed.ActiveXRDevice.XRDeviceModel));
            }
            finally
            {
                // Back to the head-set set-up 035's ISAR preparation handed over at start (HoloLens 2).
                SystemInfo.deviceModel = previousModel;
                changed = null;
                provider.TryInitializeExternal(_app.Session.IsarPreparationMediator.PreconfiguredContainers
                    .First(c => c.Setup.DeviceName == "HoloLens 2").Setup);
                // The result is not asserted here, so a slow change cannot skip the unsubscribe
                // below. The assertion after the finally block checks the restored device instead.
                _app.Session.TickUntil(() => changed != null, 10);
                provider.XrPlatformChanged -= OnChanged;
            }
            Assert.Equal(DeviceModel.HoloLens_2, provider.MixedRealityPlatform.ActiveXRDevice.XRDeviceModel);
        }
    }
}
