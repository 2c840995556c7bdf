using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DynamicRaycastJobs;
using UnityEngine;

namespace CalriNia.ARES.Runtime.AresBasicHandVisualizer
{
    /// <summary>
    /// The hand rejection's collision queries on the dynamic raycast system (DRCS). A broad phase
    /// (CollisionAABBTestAsync, on a timer) collects the objects whose bounds are near the hand; the
    /// narrow phase (CollisionOverlapBoxAsync, per joint and frame) tests a joint's box against the
    /// triangles of those objects only.
    /// </summary>
    public class HandRejectionDrcSystem
    {
        private GameObject _drcsObject;

        private readonly HashSet<DRCM> _nearObjects = new HashSet<DRCM>();

        /// <summary>The objects the last broad phase found near the hand.</summary>
        public IReadOnlyCollection<DRCM> NearObjects => _nearObjects;

        /// <summary>
        /// DRCS only keeps the meshes that register while a DRCS component is in the scene, so one
        /// is added when the scene has none.
        /// </summary>
        public void Initialize()
        {
            if (Object.FindObjectOfType<DRCS>() != null)
                return;

            _drcsObject = new GameObject(nameof(HandRejectionDrcSystem));
            _drcsObject.AddComponent<DRCS>();
        }

        public void OnDestroy()
        {
            _nearObjects.Clear();
            if (_drcsObject != null)
            {
                Object.Destroy(_drcsObject);
                _drcsObject = null;
            }
        }

        /// <summary>
        /// Broad phase: the objects whose bounds overlap the box become the near objects.
        /// </summary>
        public Task CollisionAABBTestAsync(Vector3 center, Vector3 halfExtents, Quaternion rotation)
        {
            DRCM[] overlapped = null;
            _nearObjects.Clear();
            if (DRCS.OverlapBox(center, halfExtents, rotation, ref overlapped, false, false) && overlapped != null)
            {
                _nearObjects.UnionWith(overlapped);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Narrow phase: true when the box touches a triangle of a near object. The objects hit are
        /// added to overlappedObjects.
        /// </summary>
        public Task<bool> CollisionOverlapBoxAsync(Vector3 center, Vector3 halfExtents, Quaternion rotation,
            List<DRCM> overlappedObjects)
        {
            if (_nearObjects.Count == 0)
                return Task.FromResult(false);

            DRCM[] overlapped = null;
            if (!DRCS.OverlapBox(center, halfExtents, rotation, ref overlapped, false, true) || overlapped == null)
                return Task.FromResult(false);

            var hits = overlapped.Where(_nearObjects.Contains).ToList();
            overlappedObjects?.AddRange(hits);
            return Task.FromResult(hits.Count > 0);
        }
    }
}
