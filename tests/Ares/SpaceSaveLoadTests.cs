using System.Linq;
using System.Threading.Tasks;
using CalriNia.ARES.OdinSerializer;
using CalriNia.ARES.Systems.Hierarchy;
using CalriNia.ARES.Systems.ObjectInteraction.CrossSection;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.ARES.Systems.Tools.HandCapture;
using Cysharp.Threading.Tasks;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;
using Zenject;

namespace Tests.Ares
{
    /// <summary>
    /// A space as the scene exporter writes it into its `.hls` file and the space importer reads it back: the serializer and
    /// deserializer bound as the ARES scene installer binds them, with the scene's hand-capture, cross-section and metadata
    /// mediators injected. Name, version, time and the models with their source path come back, and the cross sections and
    /// hand snapshots stored with the space reach the cross-section and hand-capture mediators again.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class SpaceSaveLoadTests
    {
        private readonly AresAppFixture _app;
        public SpaceSaveLoadTests(AresAppFixture app) => _app = app;

        [Fact]
        public void SavedSpaceBytesLoadBackWithNameVersionTimeModelsAndCrossSections()
        {
            Assert.True(_app.AllServicesInitialized);
            var mediators = new GameObject("Scene mediators");
            mediators.SetActive(false);
            var crossSections = mediators.AddComponent<CrossSectionWidgetMediator>();
            var container = _app.Session.Container.CreateSubContainer();
            // The scene's mediators, as they stand in the scene (their own scene references are not needed to save a space).
            var handCapture = mediators.AddComponent<HandCapturePanelGUIMediator>();
            var metadata = mediators.AddComponent<MetadataManager>();
            container.Bind<HandCapturePanelGUIMediator>().FromMethod(_ => handCapture).AsSingle();
            container.Bind<CrossSectionWidgetMediator>().FromMethod(_ => crossSections).AsSingle();
            container.Bind<MetadataManager>().FromMethod(_ => metadata).AsSingle();
            container.Bind<SceneSerializer>().FromNew().AsSingle();
            container.Bind<SceneDeserializer>().FromNew().AsSingle();

            var space = new GameObject("Hall").AddComponent<AresSpace>();
            var model = new GameObject("Pump").AddComponent<AresModel>();
            model.transform.SetParent(space.transform, false);
            new GameObject("Cover").transform.SetParent(model.transform, false);
            model.FullDisplayPath = "Site\\Parts/Pump.fbx";
            model.ImportId = 7;
            try
            {
                var description = new SpaceItemDescription(space);
                description.AddModelItem(new ModelDataItem(model));
                var sceneItem = new AresSceneItem();
                sceneItem.AddSpaceItem(new AresSpaceItem(description));
                sceneItem.UpdateSpaceName("Hall");
                sceneItem.UpdateVersionAndTime("4.2.0", "12/14/2026 02:30:00");
                crossSections.CrossSectionDataContainer = new CrossSectionDataContainer();
                int savedCrossSections = crossSections.CrossSectionDataContainer.CrossSectionDataList?.Count ?? 0;
                // A frozen right hand of the space (what the hand capture panel keeps for it): its mesh, colour and pose.
                var handMesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.right, Vector3.up }, triangles = new[] { 0, 1, 2 } };
                var handPose = new GameObject("Hand snapshot").transform;
                handPose.localPosition = new Vector3(0.1f, 1.2f, 0.4f);
                handCapture.HandCaptureDataContainer = new HandCaptureDataContainer();
                handCapture.HandCaptureDataContainer.AddData(new HandCaptureData(handPose, Color.cyan, new UtilityBox.MeshData(handMesh), "hand-1",
                    Microsoft.MixedReality.Toolkit.Utilities.Handedness.Right));
                Object.Destroy(handPose.gameObject);

                // Driven by the app's frame loop (an awaited continuation would leave the test thread on the engine's context).
                var save = container.Resolve<SceneSerializer>().SerializeBaseItemAsync(sceneItem);
                Assert.True(_app.Session.TickUntil(() => save.IsCompleted, 10));
                byte[] hls = save.Result;
                crossSections.CrossSectionDataContainer = null;
                handCapture.HandCaptureDataContainer = null;
                var load = container.Resolve<SceneDeserializer>().DeserializeSceneAsync(hls).AsTask();
                Assert.True(_app.Session.TickUntil(() => load.IsCompleted, 10));
                AresSceneItem loaded = load.Result;

                Assert.Equal("Hall", loaded.Name);
                Assert.Equal("4.2.0", loaded.Version);
                Assert.Equal("12/14/2026 02:30:00", loaded.SavedTime);
                AresSpaceItem loadedSpace = loaded.GetSpaceItemCollection();
                Assert.Equal("Hall", loadedSpace.Name);
                ModelDataItem loadedModel = Assert.Single(loadedSpace.GetModelItems());
                Assert.Equal("Pump.fbx", loadedModel.Name);
                Assert.Equal("Site\\Parts/Pump.fbx", loadedModel.GetItemDisplayPath());
                Assert.NotNull(crossSections.CrossSectionDataContainer);
                Assert.Equal(savedCrossSections, crossSections.CrossSectionDataContainer.CrossSectionDataList?.Count ?? 0);
                HandCaptureData hand = Assert.Single(handCapture.HandCaptureDataContainer.GetList);
                Assert.Equal(("hand-1", (int)Microsoft.MixedReality.Toolkit.Utilities.Handedness.Right, Color.cyan), (hand.Id, hand.Handedness, hand.HandColor));
                Assert.Equal(handMesh.vertices, hand.MeshData.MeshVertices);
                Assert.Equal(new Vector3(0.1f, 1.2f, 0.4f), hand.TransformInfo.LocalPosition);
            }
            finally
            {
                Object.Destroy(space.gameObject);
                Object.Destroy(mediators);
                _app.Session.Tick(1);
            }
        }
    }
}
