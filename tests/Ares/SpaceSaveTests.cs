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
    /// The app's space saved as the save button does once the licence allows it (the scene mediator's save; demo mode refuses it
    /// before): the space's folder is made under "Saved Spaces" with its .hls file, and the space's roots are saved with it
    /// (reading a space back: SpaceSaveLoadTests).
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class SpaceSaveTests
    {
        private readonly AresAppFixture _app;
        public SpaceSaveTests(AresAppFixture app) => _app = app;

        [Fact]
        public void SavedSpace_IsWrittenIntoItsFolder_AndKeepsItsRoots()
        {
            Assert.True(_app.AllServicesInitialized);
            var scene = Object.FindObjectOfType<SceneManagementMediator>();
            Assert.True(_app.Session.TickUntil(() => scene.SceneStartDirectory != null, 10));
            scene.UpdateSpaceName("Hall");
            scene.ActiveSpace.SpaceToolsRoot.localPosition = new Vector3(0, 0.5f, 2);
            var folder = Path.Combine(scene.SceneStartDirectory.FullSystemPath, "Hall");
            var hls = Path.Combine(folder, "Hall.hls");
            scene.SaveSceneAsync("Hall");
            Assert.True(_app.Session.TickUntil(() => File.Exists(hls), 20));

            // The space's roots are saved with it.
            Assert.Equal(new Vector3(0, 0.5f, 2), scene.SerializationData.ActiveSceneItem.SpaceRootsTransformData.SpaceToolsRoot.LocalPosition);
            scene.ActiveSpace.SpaceToolsRoot.localPosition = Vector3.zero;
        }
    }
}
