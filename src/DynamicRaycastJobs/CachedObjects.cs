using UnityEngine;

namespace DynamicRaycastJobs {
    public struct CachedObjects {
        public DRCRay ray;
        public float distance;
        public bool ignoreColliders;

        public DRCHitInfo[] hitInfos;
        public string[] groupdIDs;

        public CachedObjects(DRCRay _ray, float _distance, bool _ignoreColliders, DRCHitInfo[] _hitInfos, string[] _groupdIDs) {
            ray = _ray;
            distance = _distance;
            ignoreColliders = _ignoreColliders;
            // Arrays are stored by reference, so changing the caller's arrays later also changes
            // this cached entry.
            hitInfos = _hitInfos;
            groupdIDs = _groupdIDs;
        }
    }

}
