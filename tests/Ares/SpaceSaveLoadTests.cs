using System.Linq;
using CalriNia.ARES.OdinSerializer;
using CalriNia.ARES.Systems.ObjectInteraction.CrossSection;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.ARES.Systems.Tools.HandCapture;
using Cysharp.Threading.Tasks;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.Ares
{
    /// <summary>
    /// The app's space with the imported model as the scene's serializer writes it into its `.hls` bytes and its deserializer
    /// reads them back (both as SceneMonoInstaller binds them, with the scene's hand-capture, cross-section and metadata
    /// mediators): name and the model with its source path come back, and the cross sections and hand snapshots stored with
    /// the space reach the cross-section and hand-capture mediators again.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class SpaceSaveLoadTests
    {
        private readonly AresAppFixture _app;
        public SpaceSaveLoadTests(AresAppFixture app) => _app = app;

        [Fact]
        public void SavedSpaceBytesLoadBackWithNameModelsCrossSectionsAndHandSnapshots()
        {
            Assert.True(_app.AllServicesInitialized);
            var model = ImportedModel.Pump(_app);
            var session = _app.Session;
            var crossSections = session.SceneComponent<CrossSectionWidgetMediator>();
            var handCapture = session.SceneComponent<HandCapturePanelGUIMediator>();
            var sceneItem = session.SceneComponent<SceneManagementMediator>().SerializationData.ActiveSceneItem;
            var (savedCrossSections, savedHands) = (crossSections.CrossSectionDataContainer, handCapture.HandCaptureDataContainer);
            try
            {
                crossSections.CrossSectionDataContainer = new CrossSectionDataContainer();
                int crossSectionCount = crossSections.CrossSectionDataContainer.CrossSectionDataList?.Count ?? 0;
                // A frozen right hand of the space (what the hand capture panel keeps for it): its mesh, colour and pose.
                var handMesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.right, Vector3.up }, triangles = new[] { 0, 1, 2 } };
                var handPose = new GameObject("Hand snapshot").transform;
                handPose.localPosition = new Vector3(0.1f, 1.2f, 0.4f);
                handCapture.HandCaptureDataContainer = new HandCaptureDataContainer();
                handCapture.HandCaptureDataContainer.AddData(new HandCaptureData(handPose, Color.cyan, new UtilityBox.MeshData(handMesh), "hand-1",
                    Microsoft.MixedReality.Toolkit.Utilities.Handedness.Right));
                Object.Destroy(handPose.gameObject);

                // Driven by the app's frame loop (an awaited continuation would leave the test thread on the engine's context).
                var save = session.Container.Resolve<SceneSerializer>().SerializeBaseItemAsync(sceneItem);
                Assert.True(session.TickUntil(() => save.IsCompleted, 10));
                crossSections.CrossSectionDataContainer = null;
                handCapture.HandCaptureDataContainer = null;
                var load = session.Container.Resolve<SceneDeserializer>().DeserializeSceneAsync(save.Result).AsTask();
                Assert.True(session.TickUntil(() => load.IsCompleted, 10));
                AresSceneItem loaded = load.Result;

                Assert.Equal(sceneItem.Name, loaded.Name);
                ModelDataItem loadedModel = Assert.Single(loaded.GetSpaceItemCollection().GetModelItems(), m => m.Name == "pump.gltf");
                Assert.Equal(model.FullDisplayPath, loadedModel.GetItemDisplayPath());
                Assert.NotNull(crossSections.CrossSectionDataContainer);
                Assert.Equal(crossSectionCount, crossSections.CrossSectionDataContainer.CrossSectionDataList?.Count ?? 0);
                HandCaptureData hand = Assert.Single(handCapture.HandCaptureDataContainer.GetList);
                Assert.Equal(("hand-1", (int)Microsoft.MixedReality.Toolkit.Utilities.Handedness.Right, Color.cyan), (hand.Id, hand.Handedness, hand.HandColor));
                Assert.Equal(handMesh.vertices, hand.MeshData.MeshVertices);
                Assert.Equal(new Vector3(0.1f, 1.2f, 0.4f), hand.TransformInfo.LocalPosition);
            }
            finally
            {
                (crossSections.CrossSectionDataContainer, handCapture.HandCaptureDataContainer) = (savedCrossSections, savedHands);
            }
        }
    }
}
