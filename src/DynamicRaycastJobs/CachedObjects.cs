using UnityEngine;

namespace DynamicRaycastJobs {
    public struct CachedObjects {
        public DRCRay ray;
        public float distance;
        public bool ignoreColliders;
        // Set by the casts that report every collider along the ray, not only the nearest one.
        public bool allColliders;
        // 0 for the group casts.
        public LayerMask layerMask;

        public DRCHitInfo[] hitInfos;
        public string[] groupdIDs;

        public CachedObjects(DRCRay _ray, float _distance, bool _ignoreColliders, DRCHitInfo[] _hitInfos, string[] _groupdIDs, LayerMask _layerMask = default, bool _allColliders = false) {
            ray = _ray;
            distance = _distance;
            ignoreColliders = _ignoreColliders;
            // Arrays are stored by reference, so changing the caller's arrays later also changes
            // this cached entry.
            hitInfos = _hitInfos;
            groupdIDs = _groupdIDs;
            layerMask = _layerMask;
            allColliders = _allColliders;
        }
    }

}
