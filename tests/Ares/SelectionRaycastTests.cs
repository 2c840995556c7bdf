/*
 * Builds a one-part model, a root with a child "Cover" holding a cube mesh, and has a DRCSRaycast
 * prepare it, ticking frames until its progress callback reports 1. Ray, ray-all, box and sphere
 * queries must then name Cover, and queries beside the cube must miss. After the model and the
 * added DRCS are destroyed, a further ray cast must throw nothing and miss.
 */
using System;
using System.Collections.Generic;
using CalriNia.ARES.Runtime.RaycastSystem.Scripts;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using CalriNia.VeldeLin.Definitions.Raycast;
using DynamicRaycastJobs;
using Tests.AresShell;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.Ares
{
    /// <summary>
    /// The selection tools' ray cast provider of ARES (DRCSRaycast), made as the selection service makes the configured one:
    /// it prepares the models' meshes over frames through CalnoDex's coroutine runner, then ray, box and sphere queries name
    /// the part that was hit.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class SelectionRaycastTests
    {
        private readonly AresAppFixture _app;
        public SelectionRaycastTests(AresAppFixture app) => _app = app;

        /// <summary>
        /// Returns the root, so destroying it also removes Cover and its mesh.
        /// </summary>
        private static GameObject CreateModel()
        {
            var root = new GameObject("Pump");
            var cover = new GameObject("Cover");
            cover.transform.SetParent(root.transform, false);
            // A 2 x 2 x 2 box: eight corners, two triangles per face.
            var mesh = new Mesh
            {
                vertices = new[]
                {
                    new Vector3(-1, -1, -1), new Vector3(1, -1, -1), new Vector3(1, 1, -1), new Vector3(-1, 1, -1),
                    new Vector3(-1, -1, 1), new Vector3(1, -1, 1), new Vector3(1, 1, 1), new Vector3(-1, 1, 1),
                },
                triangles = new[]
                {
                    0, 2, 1, 0, 3, 2, 4, 5, 6, 4, 6, 7, 0, 1, 5, 0, 5, 4,
                    3, 7, 6, 3, 6, 2, 0, 4, 7, 0, 7, 3, 1, 2, 6, 1, 6, 5,
                },
            };
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            cover.AddComponent<MeshFilter>().sharedMesh = mesh;
            cover.AddComponent<MeshRenderer>();
            // The cube spans ±1 around z 5, so its front face lies at z 4 and its back face at z
            // 6.
            cover.transform.position = new Vector3(0, 0, 5);
            return root;
        }

        [Fact]
        public void PreparedModelIsHitByRayBoxAndSphereQueriesOnItsPart()
        {
            Assert.True(_app.AllServicesInitialized);
            var drcs = new GameObject("DRCS").AddComponent<DRCS>();
            var model = CreateModel();
            var rayCast = (ICalriNiaRayCast)Activator.CreateInstance(typeof(DRCSRaycast));
            try
            {
                // Starting below zero keeps the wait below from passing before the first progress
                // report.
                float progress = -1;
                rayCast.InitializeColliders(new List<Transform> { model.transform }, (_, args) => progress = args.Progress);
                // The test fails if the preparation does not reach 1 within the limit of 10.
                Assert.True(_app.Session.TickUntil(() => progress >= 1f, 10));
                _app.Session.Tick(2);

                // From z 0 along +z the ray meets the front face at z 4, well within the 10 m
                // range.
                Assert.True(rayCast.RayCast(new Ray(new Vector3(0.5f, 0.2f, 0), Vector3.forward), 10f, out CalriNiaRayCastHit hit));
                Assert.Equal("Cover", hit.HitObject.name);
                Assert.Equal(4f, hit.HitPoint.z, 3);
                // x 3 lies outside the cube's x range of -1 to 1, so nothing is hit.
                Assert.False(rayCast.RayCast(new Ray(new Vector3(3f, 0, 0), Vector3.forward), 10f, out _));

                Assert.True(rayCast.RayCastAll(new Ray(new Vector3(-0.5f, 0.3f, 0), Vector3.forward), 10f, out Transform[] all));
                Assert.Contains(all, t => t.name == "Cover");

                // The box is centred on the front face at z 4, so it straddles that face.
                Assert.True(rayCast.OverlapBox(new Vector3(0.3f, 0.2f, 4), new Vector3(0.2f, 0.2f, 0.2f), Quaternion.identity, out Transform[] inBox));
                Assert.Contains(inBox, t => t.name == "Cover");
                // Centre z 3.8 plus radius 0.3 reaches z 4.1, past the front face.
                Assert.True(rayCast.OverlapSphere(new Vector3(0, 0, 3.8f), 0.3f, out Transform[] inSphere));
                Assert.Contains(inSphere, t => t.name == "Cover");
                // The sphere spans z 8 to 10, beyond the back face at z 6.
                Assert.False(rayCast.OverlapSphere(new Vector3(0, 0, 9f), 1f, out _));
            }
            finally
            {
                UnityEngine.Object.Destroy(model);
                UnityEngine.Object.Destroy(drcs.gameObject);
                // Unity's Destroy takes effect only at the end of a frame, so one tick is needed
                // before the objects are gone.
                _app.Session.Tick(1);
            }

            // The DRCS added here is not the one the app's hand rejection made first, so destroying it leaves the system casting.
            _app.Session.WithoutExceptions(() =>
                Assert.False(rayCast.RayCast(new Ray(new Vector3(0.5f, 0.2f, 0), Vector3.forward), 10f, out _)));
        }
    }
}
