using CalriNia.ARES.Systems.LicenseManagement;
using CalriNia.ARES.Systems.ModelTracking;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking.Licensing;
using CalriNia.Services.ApplicationSettingsProvider;
using CalriNia.Services.HierarchyService;
using CalriNia.Space.Licensing.Reprise;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using Tests.AresShell;
using Tests.CalriNiaServices;
using UnityEngine;
using UnityEngine.Animations;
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
            var container = _app.Session.Container.CreateSubContainer();
            // As SceneMonoInstaller binds them.
            container.Bind<SettingsIOMediator>().FromInstance(_app.Session.SettingsIOMediator).AsSingle();
            container.Bind<VisionLibLicenseProvider>().AsSingle();
            container.Bind<RepriseLicenseManager>().FromNew().AsSingle();
            container.Bind<LicensingModel>().FromNew().AsSingle();
            container.Bind<RlmHostIdProvider>().FromNew().AsSingle();
            var licensingObject = new GameObject("Licensing");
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
                licensing.InitializationFinished += () => validated = true;
                container.InjectGameObject(licensingObject);
                container.InjectGameObject(initializerObject);
                licensingObject.SetActive(true);
                initializerObject.SetActive(true);
                Assert.True(_app.Session.TickUntil(() => validated, 20));
                _app.Session.Tick(2);

                Assert.False(licensing.IsVisionLibLicensed());
                Assert.True(licensing.IsDemoMode);
                Assert.False(trackingModel.TrackingLicenseAvailable);
                Assert.Equal("", tracker.licenseFile.content);

                var provider = container.Resolve<VisionLibLicenseProvider>();
                Assert.False(provider.IsInternalLicenseAvailable);
                Assert.Equal("", provider.GetLicenseContent());
            }
            finally
            {
                Object.Destroy(initializerObject);
                Object.Destroy(licensingObject);
                Object.Destroy(tracker.gameObject);
                _app.Session.Tick(1);
            }
        }

        /// <summary>
        /// Model tracking of all models, with a model's empty marker node tracked beside its housing: the init pose takes the housing's
        /// mesh as tracking mesh and ties the other imported model to the tracked model's anchor. Unlicensed, tracking does not run, so
        /// the init pose is offered again; pressed again, the other model keeps one constraint source, to that anchor.
        /// </summary>
        [Fact]
        public void InitPoseOfAllModelsWithATrackedEmptyNode_TiesTheOtherModelToTheAnchorAgainWhenPressedTwice()
        {
            Assert.True(_app.AllServicesInitialized);
            var pump = ImportedModel.Pump(_app);
            var gltf = Newtonsoft.Json.Linq.JObject.Parse(ImportedModel.Gltf());
            ((Newtonsoft.Json.Linq.JArray)gltf["nodes"][0]["children"]).Add(3);
            ((Newtonsoft.Json.Linq.JArray)gltf["nodes"]).Add(Newtonsoft.Json.Linq.JObject.Parse(@"{ ""name"": ""Marker"" }"));
            var tracked = ImportedModel.Import(_app, "tracked", gltf.ToString());
            HierarchyTreeElement marker = tracked.Part("Marker"), housing = tracked.Part("Housing");
            var controller = _app.Session.Container.Resolve<VisionLibTrackingController>();
            var viewModel = Object.FindObjectOfType<VisionLibTrackerInstaller>().ModelTrackingViewModel;
            try
            {
                _app.Session.WithoutExceptions(() =>
                {
                    marker.GetProperty<ElementTrackingProperty>().Value = true;
                    housing.GetProperty<ElementTrackingProperty>().Value = true;
                    viewModel.TrackAllModels = true;
                    _app.Session.InFrame(viewModel.SetInitPose.Execute);
                    _app.Session.InFrame(viewModel.SetInitPose.Execute);
                });
                Assert.True(housing.ModelNode.GetComponent<TrackingMesh>().enabled);
                var constraint = pump.Tree.Roots[0].ModelNode.GetComponent<ParentConstraint>();
                Assert.Equal(1, constraint.sourceCount);
                Assert.Equal(tracked.Tree.Roots[0].ModelNode, constraint.GetSource(0).sourceTransform);
            }
            finally
            {
                viewModel.TrackAllModels = false;
                marker.GetProperty<ElementTrackingProperty>().Value = false;
                housing.GetProperty<ElementTrackingProperty>().Value = false;
                foreach (var constraint in controller.AllParentContraints) Object.Destroy(constraint);
                _app.Session.InFrame(() => _app.Session.SceneComponent<SceneViewManager>().DeleteModel(tracked));
                _app.Session.Tick(1);
            }
        }
    }
}
