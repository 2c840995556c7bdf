/*
 * Places three small copies of the collider prefab on a mesh, in the mesh's local space: at the
 * bounds minimum, at a point below the centre and at the bounds maximum. Copies under the local
 * transform keep their AttachableCollider, initialised with indices 0 to 2, so the object attaches
 * once all three report hits. Copies under the target lose AttachableCollider and Rigidbody and
 * serve only as counterparts.
 */
using System.Collections.Generic;

using UnityEngine;

namespace CalriNia.Assembly.Attachments
{
    public class RealCollisionDetector : CollisionDetector
    {
        protected override List<Transform> GenerateColliders(Transform transformOfParent, GameObject prefabCollider, bool generateCubeCollider)
        {
            // Needs a MeshFilter with a shared mesh on the parent; the bounds are in mesh space,
            // matching the localPosition values set below.
            Bounds bounds = transformOfParent.GetComponent<MeshFilter>().sharedMesh.bounds;
            List<Transform> colliders = new();

            GameObject cornerObject1 = UnityEngine.Object.Instantiate(prefabCollider, transformOfParent);
            // Each copy keeps the prefab's scale reduced to a tenth.
            cornerObject1.transform.localScale *= 0.1f;
            cornerObject1.transform.localPosition = bounds.min;
            GameObject cornerObject2 = UnityEngine.Object.Instantiate(prefabCollider, transformOfParent);
            cornerObject2.transform.localScale *= 0.1f;
            // Halfway between centre and bottom on y. For centre (0,1,0) and min y 0, this gives
            // (0,1,0) + up * ((0 - 1) * 0.5) = (0, 0.5, 0).
            cornerObject2.transform.localPosition = bounds.center + (Vector3.up * ((bounds.min.y - bounds.center.y) * 0.5f));
            GameObject cornerObject3 = UnityEngine.Object.Instantiate(prefabCollider, transformOfParent);
            cornerObject3.transform.localScale *= 0.1f;
            cornerObject3.transform.localPosition = bounds.max;
            if (generateCubeCollider)
            {
                cornerObject1.GetComponent<AttachableCollider>().Init(this, 0);
                cornerObject2.GetComponent<AttachableCollider>().Init(this, 1);
                cornerObject3.GetComponent<AttachableCollider>().Init(this, 2);
            }
            else
            {
                UnityEngine.Object.Destroy(cornerObject1.GetComponent<AttachableCollider>());
                UnityEngine.Object.Destroy(cornerObject2.GetComponent<AttachableCollider>());
                UnityEngine.Object.Destroy(cornerObject3.GetComponent<AttachableCollider>());
                UnityEngine.Object.Destroy(cornerObject1.GetComponent<Rigidbody>());
                UnityEngine.Object.Destroy(cornerObject2.GetComponent<Rigidbody>());
                UnityEngine.Object.Destroy(cornerObject3.GetComponent<Rigidbody>());
            }
            colliders.Add(cornerObject1.transform);
            colliders.Add(cornerObject2.transform);
            colliders.Add(cornerObject3.transform);

            // A new flag array replaces any earlier one, sized to the three markers and all false.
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
