/*
 * Floating controls for one hand snapshot: a delete button and a lock toggle. They sit on top of
 * the parent's collider and turn about Y to face the main camera. They appear on hover and hide
 * 2.5 seconds after the hover ends, unless a new hover cancels the pending hide. Clicks go to the
 * panel mediator by hand id, and locking disables the delete button.
 */
using Microsoft.MixedReality.Toolkit.UI;
using System.Collections;
using UtilityBox;
using UtilityBox.MixedReality;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.Tools.HandCapture
{
    public class HandSnapshotUi : MonoBehaviour
    {
        [SerializeField] private Interactable _deleteButton;
        [SerializeField] private ToggleButton _lockUIToggleButton;

        [SerializeField] private Transform _uiParentObject;

        [SerializeField] private HandSnapshot _handSnapshot;

        [Inject] private HandCapturePanelGUIMediator _handCapturePanelGUIMediator = default;

        private ObjectManipulator _objectManipulator;
        private Camera _sceneCamera;

        private CoroutineHandler _coroutineHandler;
        private Collider _targetCollider;

        /// <summary>
        /// Must be called before use: it sets the camera, coroutine handler, listeners and target
        /// collider, then starts with the controls hidden.
        /// </summary>
        public void Initialize()
        {
            _sceneCamera = Camera.main;

            _coroutineHandler = new CoroutineHandler(this);

            _deleteButton.OnClick.AddListener(DeleteButton_OnClick);
            _lockUIToggleButton.ToggleButton_OnChange += LockUIToggleButtonChange;

            // The collider comes from the parent, the snapshot object; without one the controls
            // are not repositioned.
            _targetCollider = transform.parent.GetComponent<Collider>();

            SetEnableUIParentObject(false);
        }

        private void Update()
        {
            if (_sceneCamera != null && _uiParentObject != null)
            {
                _uiParentObject.LookAtY(_sceneCamera.transform.position);
            }

            KeepObjectOnColliderTop(_uiParentObject.gameObject, _targetCollider);
        }
        private void KeepObjectOnColliderTop(GameObject objectToKeepOnTop, Collider collider, float additionalHeight = 0)
        {
            if (collider != null && collider.enabled)
            {
                Bounds bounds = collider.bounds;
                // A point 10000 units above the center is clamped by ClosestPointOnBounds to the
                // top of the box, so y becomes bounds.max.y: center y 1 with extent 0.2 gives 1.2.
                Vector3 positionOffset = collider.bounds.center + new Vector3(0, 10000, 0);
                float destinationHeight = collider.ClosestPointOnBounds(positionOffset).y + additionalHeight;
                // x and z stay at the center of the bounds.
                objectToKeepOnTop.transform.position = new Vector3(bounds.center.x, destinationHeight, bounds.center.z);
            }
        }

        public void ObjectManipulator_HoverEntered(Microsoft.MixedReality.Toolkit.UI.ManipulationEventData eventData)
        {
            // Cancels a pending hide, so the controls stay visible while hovered.
            _coroutineHandler.Stop();
            SetEnableUIParentObject(true);
        }

        public void ObjectManipulator_HoverExited(Microsoft.MixedReality.Toolkit.UI.ManipulationEventData eventData)
        {
            // Starts the hide timer again on each exit.
            _coroutineHandler.Start(DisableUIParentDelayed(2.5f));
        }

        private IEnumerator DisableUIParentDelayed(float delay)
        {
            yield return new WaitForSeconds(delay);
            SetEnableUIParentObject(false);
        }

        private void SetEnableUIParentObject(bool enable)
        {
            _uiParentObject.gameObject.SetActive(enable);
        }


        /// <summary>
        /// Sends a message to delete the corresponding hand capture
        /// </summary>
        private void DeleteButton_OnClick()
        {
            _handCapturePanelGUIMediator.OnDeleteButtonClicked(_handSnapshot.HandId);
        }

        public void LockUIToggleButtonChange(bool lockUI)
        {
            LockUnlockHandSnapshot(lockUI);
            // The lock is applied locally first; then the mediator event receives the hand id and
            // state, and it is skipped when nothing listens.
            _handCapturePanelGUIMediator.LockButtonClicked?.Invoke(_handSnapshot.HandId, lockUI);
        }


        /// <summary>
        /// Locks/Unlocks corresponding hand capture
        /// </summary>
        /// <param name="isLockEnabled"></param>
        public void LockUnlockHandSnapshot(bool isLockEnabled)
        {
            // A locked snapshot cannot be deleted from its controls.
            _deleteButton.SetActiveButton(!isLockEnabled);
        }

        public ToggleButton GetLockUIToggleButton()
        {
            return _lockUIToggleButton;
        }
    }
}
