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
    /// mediators injected. Name, version, time and the models with their source path come back, and the cross sections
    /// stored with the space reach the cross-section mediator again.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class SpaceSaveLoadTests
    {
        private readonly AresAppFixture _app;
        public SpaceSaveLoadTests(AresAppFixture app) => _app = app;

        [Fact]
        public async Task SavedSpaceBytesLoadBackWithNameVersionTimeModelsAndCrossSections()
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

                byte[] hls = await container.Resolve<SceneSerializer>().SerializeBaseItemAsync(sceneItem);
                crossSections.CrossSectionDataContainer = null;
                AresSceneItem loaded = await container.Resolve<SceneDeserializer>().DeserializeSceneAsync(hls);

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
