/*
 * Assembles the licensing and VisionLib initializer objects in a child container and starts them.
 * It then waits for the licensing service to finish validating before reading the licence state
 * from the service, the tracking data model, the tracker and the licence provider. The order
 * matters: the objects are created inactive, injected and only then activated, and the finish
 * handler is attached before activation.
 */
using CalriNia.ARES.Systems.LicenseManagement;
using CalriNia.ARES.Systems.ModelTracking;
using CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking.Licensing;
using CalriNia.Services.ApplicationSettingsProvider;
using CalriNia.Space.Licensing.Reprise;
using Tests.CalriNiaServices;
using UnityEngine;
using Visometry.VisionLib.SDK.Core;
using Xunit;
using Zenject;

namespace Tests.Ares
{
    /// <summary>
    /// VisionLib model tracking is licensed through the space licence. With the bindings of the ARES scene installer, the
    /// licensing service validates against the (refusing) licence server, the VisionLib licence provider has no licence,
    /// and the initializer leaves tracking unlicensed: no licence content reaches the tracker.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class VisionLibLicenceTests
    {
        private readonly AresAppFixture _app;
        public VisionLibLicenceTests(AresAppFixture app) => _app = app;

        [Fact]
        public void WithoutSpaceLicenceTrackingStaysUnlicensedAndNoLicenceContentIsApplied()
        {
            Assert.True(_app.AllServicesInitialized);
            // A sub-container keeps these bindings out of the session's container, so other tests
            // in the collection still resolve the app's own instances.
            var container = _app.Session.Container.CreateSubContainer();
            // As SceneMonoInstaller binds them.
            container.Bind<SettingsIOMediator>().FromInstance(_app.Session.SettingsIOMediator).AsSingle();
            container.Bind<VisionLibLicenseProvider>().AsSingle();
            container.Bind<RepriseLicenseManager>().FromNew().AsSingle();
            container.Bind<LicensingModel>().FromNew().AsSingle();
            container.Bind<RlmHostIdProvider>().FromNew().AsSingle();
            var licensingObject = new GameObject("Licensing");
            // Components added to an inactive object get no Awake until activation, so the
            // injection below happens before either component starts its work.
            licensingObject.SetActive(false);
            var licensing = licensingObject.AddComponent<LicensingService>();
            container.Bind<LicensingService>().FromInstance(licensing).AsSingle();
            var trackingModel = ScriptableObject.CreateInstance<VisionLibDTrackingDataModel>();
            container.Bind<VisionLibDTrackingDataModel>().FromInstance(trackingModel).AsSingle();

            var tracker = new GameObject("TrackingManager").AddComponent<TrackingManager>();
            var initializerObject = new GameObject("VisionLib");
            initializerObject.SetActive(false);
            initializerObject.AddComponent<VisionLibInitializer>();
            try
            {
                bool validated = false;
                // Attached before activation, so the finish event cannot fire unseen.
                licensing.InitializationFinished += () => validated = true;
                container.InjectGameObject(licensingObject);
                container.InjectGameObject(initializerObject);
                licensingObject.SetActive(true);
                initializerObject.SetActive(true);
                // Fails the test if validation has not finished within the limit of 20; two more
                // ticks follow before the state is read.
                Assert.True(_app.Session.TickUntil(() => validated, 20));
                _app.Session.Tick(2);

                Assert.False(licensing.IsVisionLibLicensed());
                Assert.True(licensing.IsDemoMode);
                Assert.False(trackingModel.TrackingLicenseAvailable);
                Assert.Equal("", tracker.licenseFile.content);

                // AsSingle makes this the container's one provider instance, the same one any
                // component injected from this container received.
                var provider = container.Resolve<VisionLibLicenseProvider>();
                Assert.False(provider.IsInternalLicenseAvailable);
                Assert.Equal("", provider.GetLicenseContent());
            }
            finally
            {
                Object.Destroy(initializerObject);
                Object.Destroy(licensingObject);
                Object.Destroy(tracker.gameObject);
                // Destroy is deferred, so this tick is what removes the objects before later tests
                // run.
                _app.Session.Tick(1);
            }
        }
    }
}
