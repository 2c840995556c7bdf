// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Experimental.SpatialAwareness.IMixedRealitySceneUnderstandingObserver: a scene-understanding observer.
using System.Collections.Generic;
using Microsoft.MixedReality.Toolkit.SpatialAwareness;
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Experimental.SpatialAwareness
{
    public interface IMixedRealitySceneUnderstandingObserver : IMixedRealitySpatialAwarenessObserver
    {
        SpatialAwarenessSurfaceTypes SurfaceTypes { get; set; }

        int InstantiationBatchRate { get; set; }

        bool RequestMeshData { get; set; }

        bool RequestPlaneData { get; set; }

        bool RequestOcclusionMask { get; set; }

        bool InferRegions { get; set; }

        bool CreateGameObjects { get; set; }

        bool UsePersistentObjects { get; set; }

        float QueryRadius { get; set; }

        SpatialAwarenessMeshLevelOfDetail WorldMeshLevelOfDetail { get; set; }

        IReadOnlyDictionary<int, SpatialAwarenessSceneObject> SceneObjects { get; }

        bool AutoUpdate { get; set; }

        bool UpdateOnceInitialized { get; set; }

        float FirstAutoUpdateDelay { get; set; }

        Material DefaultMaterial { get; set; }

        Material DefaultWorldMeshMaterial { get; set; }

        void UpdateOnDemand();

        void SaveScene(string filenamePrefix);

        bool TryFindCentermostPlacement(int quadId, Vector2 objExtents, out Vector3 placementPosOnQuad);
    }
}
