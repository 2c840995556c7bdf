using System.Collections.Generic;
using System.Linq;
using DynamicRaycastJobs;
using UnityEngine;
using Xunit;

namespace Tests.Utilities
{
    /// <summary>028: triangle-accurate queries against a model, prepared as the selection service's DRCS ray cast prepares it.</summary>
    [Collection(EngineCollection.Name)]
    public class DynamicRaycastTests : EngineTest
    {
        // A 2 x 2 quad in the plane z = 5, facing -z, made of two triangles.
        private static GameObject CreateModel()
        {
            var root = new GameObject("Model");
            var quad = new GameObject("Quad");
            quad.transform.SetParent(root.transform, false);
            var mesh = new Mesh
            {
                vertices = new[] { new Vector3(-1, -1, 0), new Vector3(-1, 1, 0), new Vector3(1, 1, 0), new Vector3(1, -1, 0) },
                triangles = new[] { 0, 1, 2, 0, 2, 3 },
            };
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            quad.AddComponent<MeshFilter>().sharedMesh = mesh;
            quad.AddComponent<MeshRenderer>();
            quad.transform.position = new Vector3(0, 0, 5);
            return root;
        }

        [Fact]
        public void RayAllHitsSphereCastAndOverlap_FindTheRightTriangle_PointNormalAndDistance()
        {
            new GameObject("DRCS").AddComponent<DRCS>();
            var model = CreateModel();
            // As 035 DRCSRaycast prepares a model (that file is not in the build yet: it passes out where DRCS takes ref).
            foreach (var renderer in model.GetComponentsInChildren<MeshRenderer>())
                renderer.gameObject.AddComponent<SRCMesh>().Initialize(renderer, model.transform.root);
            // Each mesh registers with DRCS in its Start.
            Frames(1);
            Assert.Equal(1, DRCS.GetRigidObjectsCount());
            var quad = model.transform.Find("Quad").GetComponent<MeshRenderer>();
            Assert.True(quad.GetComponent<SRCMesh>().Initialized);

            // Through the lower-right half: triangle 1 (0, 2, 3).
            DRCHitInfo hit = null;
            Assert.True(DRCS.RayCast(new DRCRay(new Vector3(0.5f, -0.25f, 0), Vector3.forward), 10f, ref hit, true));
            Assert.Equal(1, hit.triangleIndex);
            Assert.Equal(5f, hit.hitDistance, 3);
            Assert.Equal(new Vector3(0.5f, -0.25f, 5f), hit.hitPoint);
            Assert.Equal(-1f, Vector3.Dot(hit.hitNormal.normalized, Vector3.forward), 3);
            // The hit names the model (the root the mesh was prepared under) and the renderer hit.
            Assert.Same(model, hit.hitObject);
            Assert.Same(quad, hit.hitObjectRenderer);
            // Upper-left half: triangle 0; beside the quad or too short: no hit.
            Assert.True(DRCS.RayCast(new DRCRay(new Vector3(-0.5f, 0.25f, 0), Vector3.forward), 10f, ref hit, true));
            Assert.Equal(0, hit.triangleIndex);
            Assert.False(DRCS.RayCast(new DRCRay(new Vector3(2f, 0, 0), Vector3.forward), 10f, ref hit, true));
            Assert.False(DRCS.RayCast(new DRCRay(Vector3.zero, Vector3.forward), 4f, ref hit, true));

            var all = new DRCHitInfo[0];
            Assert.True(DRCS.RayCastAll(new DRCRay(new Vector3(0.1f, 0.2f, 0), Vector3.forward), 10f, ref all, true, default(LayerMask)));
            Assert.Same(quad, Assert.Single(all).hitObjectRenderer);

            // A sphere swept from z = 0 to z = 10 touches the quad.
            var swept = new DRCHitInfo[0];
            Assert.True(DRCS.SphereCast(0.5f, new Vector3(0, 0, 0), new Vector3(0, 0, 10), ref swept));
            Assert.Contains(swept, h => h.hitObjectRenderer == quad);

            DRCM[] touching = null;
            Assert.True(DRCS.OverlapSphere(new Vector3(0, 0, 5.5f), 1f, ref touching, false, true));
            Assert.Same(quad.gameObject, Assert.Single(touching).gameObject);
            Assert.False(DRCS.OverlapSphere(new Vector3(0, 0, 8f), 1f, ref touching, false, true));
        }

        [Fact]
        public void WithCachingOn_TheSameRayCastWithAnotherLayerMaskGroupOrColliderRuleInOneFrame_GetsItsOwnResult()
        {
            // Caching and the collider mask are inspector values, set before the system starts.
            var system = new GameObject("DRCS").AddComponent<DRCS>();
            system.cachingRays = true;
            system.mask = ~0;
            var model = CreateModel();
            foreach (var renderer in model.GetComponentsInChildren<MeshRenderer>())
                renderer.gameObject.AddComponent<SRCMesh>().Initialize(renderer, model.transform.root);
            // A 1 m wall in front of the quad, from z = 2.5 to 3.5.
            var wall = new GameObject("Wall");
            wall.AddComponent<BoxCollider>().size = Vector3.one;
            wall.transform.position = new Vector3(0, 0, 3);
            Frames(1);

            // The quad is in the "default" group, so a cast limited to another group finds nothing.
            var ray = new DRCRay(new Vector3(0.5f, -0.25f, 0), Vector3.forward);
            var hits = new DRCHitInfo[0];
            Assert.True(DRCS.RayCastAll(ray, 10f, ref hits, true, default(LayerMask)));
            Assert.False(DRCS.RayCastAll(ray, 10f, ref hits, true, new[] { "other" }));

            // The other order, with another ray: the group cast's miss is not the layer cast's answer.
            ray = new DRCRay(new Vector3(-0.5f, 0.25f, 0), Vector3.forward);
            Assert.False(DRCS.RayCastAll(ray, 10f, ref hits, true, new[] { "other" }));
            Assert.True(DRCS.RayCastAll(ray, 10f, ref hits, true, default(LayerMask)));
            Assert.Equal(0, Assert.Single(hits).triangleIndex);

            // The quad is on layer 0, so a cast limited to layer 8 misses it; a cast on every layer then hits it.
            ray = new DRCRay(new Vector3(0.25f, -0.25f, 0), Vector3.forward);
            Assert.False(DRCS.RayCastAll(ray, 10f, ref hits, true, (LayerMask)(1 << 8)));
            Assert.True(DRCS.RayCastAll(ray, 10f, ref hits, true, default(LayerMask)));
            Assert.Equal(1, Assert.Single(hits).triangleIndex);

            // The nearest-collider cast stops at the wall; the cast of every collider along the ray also reports the quad behind it.
            ray = new DRCRay(new Vector3(-0.25f, 0.25f, 0), Vector3.forward);
            Assert.True(DRCS.RayCastAll(ray, 10f, ref hits, false, default(LayerMask)));
            Assert.Same(wall, Assert.Single(hits).hitObject);
            Assert.True(DRCS.RayCastAll(ray, 10f, ref hits));
            Assert.Equal(new[] { wall, model }, hits.Select(h => h.hitObject));

            // Casts of every collider for the quad's group and for another group.
            ray = new DRCRay(new Vector3(0.25f, 0.1f, 0), Vector3.forward);
            Assert.True(DRCS.RayCastAll(ray, 10f, ref hits, new[] { "default" }));
            Assert.Equal(2, hits.Length);
            Assert.True(DRCS.RayCastAll(ray, 10f, ref hits, new[] { "other" }));
            Assert.Same(wall, Assert.Single(hits).hitObject);

            Frames(60);
            Assert.DoesNotContain(Log, l => l.type == LogType.Exception);
        }
    }
}
