// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Experimental.SpatialAwareness.SpatialAwarenessSceneObject: an observed scene object with quads and meshes.
using System.Collections.Generic;
using Microsoft.MixedReality.Toolkit.SpatialAwareness;
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Experimental.SpatialAwareness
{
    public class SpatialAwarenessSceneObject : BaseSpatialAwarenessObject
    {
        public class QuadData
        {
            public int Id { get; set; }

            public Vector2 Extents { get; set; }

            public byte[] OcclusionMask { get; set; }

            public GameObject GameObject { get; set; }
        }

        public class MeshData
        {
            public int Id { get; set; }

            public int[] Indices { get; set; }

            public Vector3[] Vertices { get; set; }

            public Vector2[] UVs { get; set; }

            public GameObject GameObject { get; set; }
        }

        public SpatialAwarenessSurfaceTypes SurfaceType { get; set; }

        public Vector3 Position { get; set; }

        public Quaternion Rotation { get; set; }

        public List<QuadData> Quads { get; set; }

        public List<MeshData> Meshes { get; set; }

        public static SpatialAwarenessSceneObject Create(int id, SpatialAwarenessSurfaceTypes surfaceType, Vector3 position, Quaternion rotation, List<QuadData> quads, List<MeshData> meshDatas)
        {
            return new SpatialAwarenessSceneObject
            {
                Id = id,
                SurfaceType = surfaceType,
                Position = position,
                Rotation = rotation,
                Quads = quads,
                Meshes = meshDatas,
            };
        }
    }
}
