using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.PlatformProvider;
using Xunit;

namespace Tests.CalriNiaServices
{
    [Collection(AresAppCollection.Name)]
    public class CalnoDexStartupTests
    {
        private readonly AresAppFixture _app;
        public CalnoDexStartupTests(AresAppFixture app) => _app = app;

        [Fact]
        public void StartCreatesConfiguredServicesAndSubServicesAndFinishesUnderIsarWithTheHeadsetSetup()
        {
            Assert.True(_app.AllServicesInitialized, _app.Session.PendingServices());
            Assert.True(CalnoDex.IsInitialized);

            // Mandatory services come from their configuration's SystemType; sub-services from their parents' constructors.
            Assert.Equal("CalriNiaPlatformProvider", CalnoDex.PlatformProvider.GetType().Name);
            Assert.Equal("CalnoDexSettingsProvider", CalnoDex.ApplicationSettingsProvider.GetType().Name);
            Assert.Equal("CalriNiaUserManagementService", CalnoDex.UserManagementService.GetType().Name);
            Assert.Equal("VeldeLinWorldService", CalnoDex.AppWorldService.GetType().Name);
            Assert.Equal("CalriNiaInputService", CalnoDex.InputService.GetType().Name);
            Assert.Equal("CalriNiaSpatialAwarenessService", CalnoDex.SpatialAwarenessService.GetType().Name);
            Assert.Equal("CalriNiaNotificationService", CalnoDex.NotificationService.GetType().Name);
            Assert.NotNull(CalnoDex.GetService<ICalriNiaInputHandlerProvider>());
            Assert.NotNull(CalnoDex.GetService<ICalriNiaBarCodeService>());
            Assert.NotNull(CalnoDex.GetService<ICalriNiaImageTrackingService>());
            // Optional services injected by Zenject and switched on in the configuration.
            Assert.NotNull(CalnoDex.GetService<ICalriNiaUserActionsHistoryService>());
            Assert.NotNull(CalnoDex.GetService<IHierarchyService>());

            // The registry read of the ISAR detection fails off Windows and the code falls back to OnPremise, so the platform
            // provider finished only through the external head-set set-up.
            Assert.True(CalnoDex.IsIsar);
            Assert.Equal(DeviceModel.HoloLens_2, CalnoDex.PlatformProvider.MixedRealityPlatform.ActiveXRDevice.XRDeviceModel);

            // The app world service built its roots under CalnoDex.
            Assert.Equal(CalnoDex.Transform, CalnoDex.AppWorldService.AppWorld.transform.parent);
            Assert.NotNull(CalnoDex.AppWorldService.ModelRoot);
        }
    }
}
