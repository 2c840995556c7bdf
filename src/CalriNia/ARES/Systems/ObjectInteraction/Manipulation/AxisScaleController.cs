/*
 * Each LateUpdate stretches a cylinder and a box collider from this object's origin to an axis
 * tip, in this object's local space, and hides the cylinder while the tip is within 0.2 units.
 */
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    internal class AxisScaleController : MonoBehaviour
    {
        [SerializeField]
        private BoxCollider _collider;

        [SerializeField]
        private Transform _axisTip;

        [SerializeField]
        private Transform _cylinderController;

        private void LateUpdate()
        {
            // get local tip position
            var tipPosition = transform.InverseTransformPoint(_axisTip.position);

            var direction = tipPosition.normalized;
            var magnitude = tipPosition.magnitude;

            if (magnitude <= 0.2f)
            {
                _cylinderController.gameObject.SetActive(false);
                return;
            }

            var dot = Vector3.Dot(Vector3.up, direction);

            _cylinderController.gameObject.SetActive(true);

            Vector3 cylinderPosition = direction * 0.1f;
            _cylinderController.localPosition = cylinderPosition;
            // Example: a tip at local (0,1,0) gives direction up, dot 1, cylinder at (0,0.1,0)
            // with y scale 0.8, collider centre (0,0.6,0) and size (0.2,1,0.2).
            _cylinderController.localScale = new Vector3(1, (magnitude - 0.2f) * dot, 1);

            _collider.center = cylinderPosition + tipPosition * 0.5f;
            _collider.size = new Vector3(0.2f, magnitude, 0.2f);
        }
    }
}
