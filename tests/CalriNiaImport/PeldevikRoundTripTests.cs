/*
 * Drives PeldevikExporter through its Completed and Failed events, ticking the shared app session
 * frame by frame until one of them is raised, and then checks the result. The first test checks
 * only that a successful export leaves its args in the Finished state. The second builds a
 * textured, two-material, two-sub-mesh part under a positioned root, exports it, and loads the
 * written file back through the app's load and confirm helpers. It then compares the imported tree
 * with the source field by field, and cleans up the loaded model and the source objects so that
 * later tests in the collection start from an empty space.
 */
using System;
using System.Linq;
using CalriNia.ARES.Systems.Import.CADImport;
using CalriNia.Peldevik;
using CalriNia.Services.FileIOService;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.GeneralImportService;
using CalriNia.VeldeLin.Definitions.SceneManagement;
using Tests.AresShell;
using Tests.CalriNiaServices;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;

namespace Tests.CalriNiaImport
{
    /// <summary>
    /// A scene object tree exported to a zipped .peldevik file (as 035's PeldevikConverter starts the exporter) and loaded back
    /// through the app's load path (confirmed on its loading cube) comes back into the space with the same hierarchy, transforms,
    /// meshes, sub-meshes, materials and PNG texture.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class PeldevikRoundTripTests
    {
        /// <summary>
        /// The fixture is shared by every test in the collection, so the app, its services and its
        /// active space persist from one test to the next.
        /// </summary>
        private readonly AresAppFixture _app;
        public PeldevikRoundTripTests(AresAppFixture app) => _app = app;

        [Fact]
        public void AnExportThatSucceeds_LeavesItsArgsFinishedNotCancelled()
        {
            // PendingServices is the message shown if the assertion fails, naming the services
            // that never finished starting.
            Assert.True(_app.AllServicesInitialized, _app.Session.PendingServices());
            var root = new GameObject("Plate");
            var target = new CalriNiaDirectory(@"root\persistentpath\peldevik-export");
            // CreateDirectory does nothing when the folder already exists, so both tests can
            // export into the same folder in any order.
            System.IO.Directory.CreateDirectory(target.FullSystemPath);
            try
            {
                _app.Session.WithoutExceptions(() =>
                {
                    var exporter = new PeldevikExporter();
                    PeldevikExportArgs exported = null, failed = null;
                    // Both handlers are attached before StartProcessing, so an event raised during
                    // that call is not missed.
                    exporter.Completed += a => exported = a;
                    exporter.Failed += a => failed = a;
                    exporter.StartProcessing(new PeldevikExportArgs(new[] { root }, new PeldevikVersion { PeldevikCompressionVersion = 9 }, 1,
                        new SourceImportStates(Array.Empty<Transform>(), Array.Empty<Renderer>()), target, "plate"));
                    // TickUntil gives up after 20 frames and returns false, so a stalled export
                    // fails the test instead of hanging it.
                    Assert.True(_app.Session.TickUntil(() => exported != null || failed != null, 20));
                    Assert.Null(failed);
                    Assert.Equal(PeldevikProcessingState.Finished, exported.CurrentState);
                });
            }
            finally
            {
                // Destroying the source tree does not touch the file written to the export folder.
                UnityEngine.Object.Destroy(root);
            }
        }

        [Fact]
        public void ExportedTree_ImportsBackWithMeshesMaterialsTextureAndTransforms()
        {
            Assert.True(_app.AllServicesInitialized, _app.Session.PendingServices());

            // Four different pixel colours mean that a reordered or flipped texture would fail the
            // pixel comparison further down.
            var texture = new Texture2D(2, 2) { name = "Checker" };
            texture.SetPixels(new[] { Color.red, Color.green, Color.blue, Color.white });
            texture.Apply();
            var shader = Shader.Find("Standard");
            var painted = new Material(shader) { name = "Painted", color = new Color(1f, 0.5f, 0.25f, 1f), mainTexture = texture };
            var plain = new Material(shader) { name = "Plain", color = Color.gray };

            var mesh = new Mesh { name = "Bracket" };
            // Vertex 4 is used only by sub-mesh 1, so losing that sub-mesh would also show up as a
            // mismatch in the vertex count.
            mesh.vertices = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(1, 1, 0), new Vector3(0, 1, 0), new Vector3(0, 0, 1) };
            mesh.uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1), new Vector2(0.5f, 0.5f) };
            mesh.subMeshCount = 2;
            // Sub-mesh 0 is a quad made of the triangles (0,1,2) and (0,2,3); sub-mesh 1 is the
            // single triangle (0,4,1).
            mesh.SetTriangles(new[] { 0, 1, 2, 0, 2, 3 }, 0);
            mesh.SetTriangles(new[] { 0, 4, 1 }, 1);

            var root = new GameObject("Assembly");
            // The root's world position is set but never asserted after import; only the part's
            // local transform is compared.
            root.transform.position = new Vector3(1, 2, 3);
            var part = new GameObject("Bracket");
            part.transform.SetParent(root.transform, false);
            part.transform.localPosition = new Vector3(0, 0.5f, 0);
            part.transform.localRotation = Quaternion.Euler(0, 90, 0);
            part.transform.localScale = new Vector3(2, 2, 2);
            part.AddComponent<MeshFilter>().sharedMesh = mesh;
            // There is one material per sub-mesh: Painted carries the texture and Plain has none,
            // which the asserts on mainTexture depend on.
            part.AddComponent<MeshRenderer>().sharedMaterials = new[] { painted, plain };

            // Export, zipped at level 9, into a folder that exists.
            var target = new CalriNiaDirectory(@"root\persistentpath\peldevik-export");
            System.IO.Directory.CreateDirectory(target.FullSystemPath);
            var exporter = new PeldevikExporter();
            PeldevikExportArgs exported = null, exportFailed = null;
            exporter.Completed += a => exported = a;
            exporter.Failed += a => exportFailed = a;
            exporter.StartProcessing(new PeldevikExportArgs(new[] { root }, new PeldevikVersion { PeldevikCompressionVersion = 9 }, 0,
                new SourceImportStates(Array.Empty<Transform>(), Array.Empty<Renderer>()),
                target, "assembly"));
            Assert.True(_app.Session.TickUntil(() => exported != null || exportFailed != null, 20));
            Assert.Null(exportFailed);
            // The load below names the file by the export name given to the args ("assembly") plus
            // the .peldevik extension, inside the target folder.
            Assert.NotNull(exported.ResultFile);

            // Loaded as a user loads a file (the app's load path, what a pick in the file browser calls) and confirmed on its cube.
            var (loader, id) = Tests.Ares.ImportedModel.Load(_app, new CalriNiaFile(@"root\persistentpath\peldevik-export\assembly.peldevik"));
            var model = Tests.Ares.ImportedModel.Confirm(_app, loader, id);
            try
            {
                var importedRoot = Assert.Single(model.LocalModelData.Roots).gameObject;
                Assert.Equal("Assembly", importedRoot.name);
                Assert.NotNull(model.Tree.GetHierarchyNodeByName("Bracket"));
                var importedPart = Assert.Single(importedRoot.GetComponentsInChildren<MeshFilter>()).gameObject;
                Assert.Equal("Bracket", importedPart.name);
                Assert.Same(importedRoot.transform, importedPart.transform.parent);
                Assert.Equal(new Vector3(0, 0.5f, 0), importedPart.transform.localPosition);
                // The rotation is compared by angle, with a tolerance of 0.01 degrees, because it
                // may not survive the round trip bit for bit.
                Assert.True(Quaternion.Angle(Quaternion.Euler(0, 90, 0), importedPart.transform.localRotation) < 0.01f);
                Assert.Equal(new Vector3(2, 2, 2), importedPart.transform.localScale);

                var importedMesh = importedPart.GetComponent<MeshFilter>().sharedMesh;
                // Assert.Equal compares the arrays element by element using Equals, so the vertex
                // and UV values must match exactly.
                Assert.Equal(mesh.vertices, importedMesh.vertices);
                Assert.Equal(mesh.uv, importedMesh.uv);
                Assert.Equal(2, importedMesh.subMeshCount);
                Assert.Equal(new[] { 0, 1, 2, 0, 2, 3 }, importedMesh.GetTriangles(0));
                Assert.Equal(new[] { 0, 4, 1 }, importedMesh.GetTriangles(1));

                // The space's visualizer gives the part its base-mode copies of the materials.
                var materials = importedPart.GetComponent<MeshRenderer>().sharedMaterials;
                Assert.Equal(new[] { "Painted_BaseMode", "Plain_BaseMode" }, materials.Select(m => m.name));
                Assert.Equal(painted.color, materials[0].color);
                Assert.Equal(Color.gray, materials[1].color);
                var importedTexture = Assert.IsType<Texture2D>(materials[0].mainTexture);
                // The pixels come back exactly as set, which a lossless PNG round trip allows.
                Assert.Equal(texture.GetPixels(), importedTexture.GetPixels());
                Assert.Null(materials[1].mainTexture);
            }
            finally
            {
                // The app's space is shared by the tests of this app: the loaded model and the source tree go.
                _app.Session.InFrame(() => _app.Session.SceneComponent<CalriNia.ARES.Systems.SceneManagement.SceneViewManager>().DeleteModel(model));
                UnityEngine.Object.Destroy(root);
                // The result of TickUntil is ignored here; the loop only gives Unity up to 10
                // frames to destroy the model, after which its root compares equal to null.
                _app.Session.TickUntil(() => model.LocalModelData.Roots[0] == null, 10);
            }
        }
    }
}
