/*
 * Builds one marker per transform, placed and sized from a temporary BoxCollider, so a single
 * enter attaches and a single exit detaches. The local copy keeps AttachableCollider with index 0,
 * while the target copy loses it and its Rigidbody.
 */
using System.Collections.Generic;

using UnityEngine;

namespace CalriNia.Assembly.Attachments
{
    public class SimpleCollisionDetector : CollisionDetector
    {
        protected override List<Transform> GenerateColliders(Transform transformOfParent, GameObject prefabCollider, bool generateCubeCollider)
        {
            List<Transform> colliders = new();

            // The temporary collider is only read for its center and size, then destroyed below.
            BoxCollider originalBoxCollider = transformOfParent.gameObject.AddComponent<BoxCollider>();

            GameObject colliderObject1 = UnityEngine.Object.Instantiate(prefabCollider, transformOfParent);
            colliderObject1.transform.localPosition = originalBoxCollider.center;
            // Replaces the prefab's scale, so the marker takes the collider's size in the parent's
            // local space.
            colliderObject1.transform.localScale = originalBoxCollider.size;

            UnityEngine.Object.Destroy(originalBoxCollider);

            if (generateCubeCollider)
            {
                if (colliderObject1.TryGetComponent(out AttachableCollider attachableCollider1))
                {
                    attachableCollider1.Init(this, 0);
                }
            }
            else
            {
                // TryGetComponent lets a prefab without these components pass on either side.
                if (colliderObject1.TryGetComponent(out AttachableCollider attachableCollider))
                {
                    UnityEngine.Object.Destroy(attachableCollider);
                }
                if (colliderObject1.TryGetComponent(out Rigidbody rigidbody))
                {
                    UnityEngine.Object.Destroy(rigidbody);
                }
            }

            colliders.Add(colliderObject1.transform);

            _collidersHit = new bool[colliders.Count];
            for (int i = 0; i < colliders.Count; i++)
            {
                colliders[i].gameObject.name = string.Format("Collider{0}", i);
                _collidersHit[i] = false;
            }

            return colliders;
        }
    }
}
