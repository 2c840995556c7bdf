using System.IO;
using System.Linq;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.Services.FileIOService;
using Cysharp.Threading.Tasks;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.Ares
{
    /// <summary>
    /// A space with an imported model saved as the save button does once the licence allows it (the scene mediator's save; demo
    /// mode refuses it before): the space's folder is made under "Saved Spaces" with its .hls file and the model kept as a
    /// .peldevik file named after it; the load path reads the space back into a new space with the roots where they were saved and the model from its file.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class SpaceSaveTests
    {
        private readonly AresAppFixture _app;
        public SpaceSaveTests(AresAppFixture app) => _app = app;

        [Fact]
        public void SavedSpace_IsWrittenIntoItsFolder_AndLoadsBackWithItsRoots()
        {
            Assert.True(_app.AllServicesInitialized);
            var scene = Object.FindObjectOfType<SceneManagementMediator>();
            Assert.True(_app.Session.TickUntil(() => scene.SceneStartDirectory != null, 10));
            ImportedModel.Import(_app, "hall-pump");
            scene.UpdateSpaceName("Hall");
            scene.ActiveSpace.SpaceToolsRoot.localPosition = new Vector3(0, 0.5f, 2);
            var folder = Path.Combine(scene.SceneStartDirectory.FullSystemPath, "Hall");
            var hls = Path.Combine(folder, "Hall.hls");
            // Models kept as .peldevik files (the import setting), each named after its model's file.
            var settings = CalriNia.VeldeLin.Core.Application.CalnoDex.ApplicationSettingsProvider;
            Assert.True(settings.TrySetValueToSettings("Import", "HLCADExport", true, true));
            try
            {
                scene.SaveSceneAsync("Hall");
                Assert.True(_app.Session.TickUntil(() => File.Exists(hls) && Directory.GetFiles(folder, "hall-pump.peldevik", SearchOption.AllDirectories).Length > 0, 20));
            }
            finally
            {
                settings.TrySetValueToSettings("Import", "HLCADExport", false, true);
            }

            var saved = scene.ActiveSpace;
            scene.UpdateSpaceName("Workshop");
            var load = scene.SceneImporter.ImportSceneAsync(new CalriNiaFile(hls, false)).AsTask();
            Assert.True(_app.Session.TickUntil(() => load.IsCompleted, 20));
            Assert.Null(load.Exception);
            Assert.Equal("Hall", scene.SerializationData.ActiveSceneItem.Name);
            Assert.NotSame(saved, scene.ActiveSpace);
            // The space's model comes back from its .peldevik file; deleted again, the space is left empty for the other tests.
            var registry = scene.SceneObjectRegistry;
            Assert.True(_app.Session.TickUntil(() => registry.GetFinishedLocalModels().Any(m => m.LocalModelData.Roots[0].name.EndsWith("hall-pump")), 20));
            foreach (var model in registry.GetFinishedLocalModels())
            {
                _app.Session.SceneComponent<SceneViewManager>().DeleteModel(model);
                Assert.True(_app.Session.TickUntil(() => model.LocalModelData.Roots[0] == null, 10));
            }
            Assert.Equal(new Vector3(0, 0.5f, 2), scene.ActiveSpace.SpaceToolsRoot.localPosition);
        }
    }
}
