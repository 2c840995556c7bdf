using System.IO;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.Services.FileIOService;
using Cysharp.Threading.Tasks;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.Ares
{
    /// <summary>
    /// A space saved as the save button does once the licence allows it (the scene mediator's save; demo mode refuses it
    /// before): the space's folder is made under "Saved Spaces" with its .hls file, which the load path reads back into a new
    /// space with the roots where they were saved.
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
            scene.UpdateSpaceName("Hall");
            scene.ActiveSpace.SpaceToolsRoot.localPosition = new Vector3(0, 0.5f, 2);
            var hls = Path.Combine(scene.SceneStartDirectory.FullSystemPath, "Hall", "Hall.hls");
            scene.SaveSceneAsync("Hall");
            Assert.True(_app.Session.TickUntil(() => File.Exists(hls), 20));

            var saved = scene.ActiveSpace;
            scene.UpdateSpaceName("Workshop");
            var load = scene.SceneImporter.ImportSceneAsync(new CalriNiaFile(hls, false)).AsTask();
            Assert.True(_app.Session.TickUntil(() => load.IsCompleted, 20));
            Assert.Null(load.Exception);
            Assert.Equal("Hall", scene.SerializationData.ActiveSceneItem.Name);
            Assert.NotSame(saved, scene.ActiveSpace);
            Assert.Equal(new Vector3(0, 0.5f, 2), scene.ActiveSpace.SpaceToolsRoot.localPosition);
        }
    }
}
