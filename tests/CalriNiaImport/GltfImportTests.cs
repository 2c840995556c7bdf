using System.Linq;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.GeneralImportService;
using DynamicRaycastJobs;
using Tests.Ares;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.CalriNiaImport
{
    /// <summary>
    /// A .gltf model loaded through the app's load path (what a pick in the file browser calls; the licence stays refused) and
    /// confirmed on its loading cube: it is placed under the space's model root, its tree joins the
    /// space tree, and its parts are prepared for selection on the dynamic raycast system.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class GltfImportTests
    {
        private readonly AresAppFixture _app;
        public GltfImportTests(AresAppFixture app) => _app = app;

        [Fact]
        public void LoadedGltfModel_IsConfirmedFromItsCubeIntoTheSpaceTree_AndSelectable()
        {
            Assert.True(_app.AllServicesInitialized, _app.Session.PendingServices());
            var model = ImportedModel.Pump(_app);

            Assert.Equal(ContainerState.Completed, model.CurrentState);
            var root = Assert.Single(model.LocalModelData.Roots);
            Assert.EndsWith("pump", root.name);
            var space = _app.Session.SceneComponent<SceneManagementMediator>().SceneObjectRegistry.ActiveSpace;
            Assert.Same(space.ImportedObjectsRoot, root.parent);
            Assert.Same(CalnoDex.AppWorldService.ModelRoot.transform, root.parent);
            Assert.Contains(model.Tree, CalnoDex.GetService<IHierarchyService>().AllModelInSpace);
            var cover = model.Part("Cover").ModelNode;
            // glTF's right-handed x = 1 is Unity's x = -1.
            Assert.Equal(new Vector3(-1, 0, 0), cover.localPosition);
            Assert.Equal(new[] { "Cover", "Housing" }, root.GetComponentsInChildren<SRCMesh>().Select(m => m.name).OrderBy(n => n));
        }
    }
}
