/*
 * Every late frame, moves the render container either to the owner's position or to a fixed
 * midpoint. The midpoint is used when the object has left the map bounds and is not being
 * manipulated. Trigger callbacks from colliders on the "MapBounds" layer set the clamp flag.
 * OverrideClamp moves the owner to wherever the container was last drawn and removes the
 * container's local offset.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.Marker
{
    public class ClampToMapBounds : SerializedMonoBehaviour
    {
        [SerializeField] private Transform renderContainer;
        [SerializeField] public Transform renderOwner;
        [SerializeField] private Transform midpoint;
        [SerializeField] private bool _isManip;
        [SerializeField] private bool _isClamped;

        /// <summary>
        /// Static, so every instance shares the one mask, and each Awake sets it again.
        /// </summary>
        private static int _layerMask;

        private void Awake()
        {
            _layerMask = LayerMask.GetMask("MapBounds");
            if (renderContainer == null)
                renderContainer = transform;
        }

        private void LateUpdate()
        {
            renderContainer.transform.position = GetVisualLocation();
        }

        public void TriggerExit(Collider other)
        {
            // OR-ing in the collider's layer bit leaves the mask unchanged only when that layer is
            // already in MapBounds; any other layer adds a bit, so the method returns early.
            if (((1 << other.gameObject.layer) | _layerMask) != _layerMask) return;
            // Leaving the bounds turns clamping on, and entering them again turns it off.
            _isClamped = true;
        }

        public void TriggerEnter(Collider other)
        {
            if (((1 << other.gameObject.layer) | _layerMask) != _layerMask) return;
            _isClamped = false;
        }

        public void OverrideClamp(bool manipStatus)
        {
            _isManip = manipStatus;
            // Copies the container's last drawn position onto the owner before zeroing the offset,
            // so the object does not jump when the override changes.
            renderOwner.transform.position = renderContainer.transform.position;
            renderContainer.transform.localPosition = Vector3.zero;
        }

        private Vector3 GetVisualLocation()
        {
            if (_isClamped && !_isManip)
                return midpoint.transform.position;
            return renderOwner.transform.position;
        }

        private void OnDisable()
        {
            // Clears the manipulation flag and settles the owner at its drawn position.
            OverrideClamp(false);
        }
    }
}
