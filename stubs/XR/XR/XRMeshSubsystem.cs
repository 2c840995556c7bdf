// Stand-in for Unity's UnityEngine.XR.XRMeshSubsystem: the meshing subsystem; with no sensor it observes no mesh, and a request for an
// unknown mesh fails with InvalidMeshId.
using System;
using System.Collections.Generic;

namespace UnityEngine.XR
{
    public class XRMeshSubsystem
    {
        public bool running { get; private set; }

        public float meshDensity { get; set; } = 1f;

        public Vector3 BoundingVolumeOrigin { get; private set; }

        public Vector3 BoundingVolumeExtents { get; private set; }

        public void Start() => running = true;

        public void Stop() => running = false;

        public void Destroy() => running = false;

        public bool SetBoundingVolume(Vector3 origin, Vector3 extents)
        {
            BoundingVolumeOrigin = origin;
            BoundingVolumeExtents = extents;
            return running;
        }

        public bool TryGetMeshInfos(List<MeshInfo> meshInfosOut)
        {
            if (meshInfosOut == null)
            {
                throw new ArgumentNullException(nameof(meshInfosOut));
            }

            // Always leaves the list empty here; Unity's fills it with the provider's mesh infos.
            meshInfosOut.Clear();
            return running;
        }

        public void GenerateMeshAsync(MeshId meshId, Mesh mesh, MeshCollider meshCollider, MeshVertexAttributes attributes, Action<MeshGenerationResult> onMeshGenerationComplete)
        {
            // Calls back at once, always with InvalidMeshId; Unity's calls back after generating
            // the mesh.
            onMeshGenerationComplete?.Invoke(new MeshGenerationResult(meshId, mesh, meshCollider, MeshGenerationStatus.InvalidMeshId, attributes));
        }
    }
}
