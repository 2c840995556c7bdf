/*
 * Reports when this collider starts or stops overlapping a same-named collider under a same-named
 * parent, meaning the matching piece of another copy of the part. It passes this component and its
 * index to the handlers on the CollisionDetector given to Init. Separately, IsColliding follows
 * ordinary physics contacts.
 */
using UnityEngine;

namespace CalriNia.Assembly.Attachments
{
    public class AttachableCollider : MonoBehaviour
    {
        private int _index;
        private CollisionDetector _collisionDetector;
        public bool IsColliding;

        private GameObject ParentGo => transform.parent.gameObject;

        private string ParentName => transform.parent.name;

        /// <summary>
        /// Must run before any trigger event arrives, because both trigger handlers read the
        /// detector stored here.
        /// </summary>
        public void Init(CollisionDetector collisionDetector, int index)
        {
            _collisionDetector = collisionDetector;
            _index = index;
        }

        private void OnTriggerEnter(Collider other)
        {
            Transform otherParent = other.transform.parent;

            if (otherParent == null)
            {
                return;
            }

            // Both names must match, and the parent object must differ from this one's, so sibling
            // colliders within the same part never count.
            if (otherParent.name == ParentName && otherParent.gameObject != ParentGo && other.name == gameObject.name)
            {
                _collisionDetector.OnCubeCollidedHandler?.Invoke(this, _index);
            }
        }

        private void OnTriggerExit(Collider other)
        {
            Transform otherParent = other.transform.parent;

            if (otherParent == null)
            {
                return;
            }

            // Exit skips the check for a different parent, so it also fires for same-named
            // colliders under this collider's own parent.
            if (otherParent.name == ParentName && other.name == gameObject.name)
            {
                _collisionDetector.OnCubeExitedHandler?.Invoke(this, _index);
            }
        }

        /// <summary>
        /// Set by non-trigger contacts only; any single exit clears it, even while other contacts
        /// remain.
        /// </summary>
        private void OnCollisionEnter(Collision collision)
        {
            IsColliding = true;
        }

        private void OnCollisionExit(Collision collision)
        {
            IsColliding = false;
        }
    }
}
