/*
 * Holds a storage container in place until a user unlocks it with one of its lock buttons, and can
 * move it back to where it started. Awake records the starting parent and local pose for Reset.
 * Init builds two mirrored lock buttons from a prefab on its first call, and on later calls it
 * re-wires the buttons that already exist. Each button click flips the shared _isLocked flag. That
 * flag enables the ObjectManipulator only while unlocked and keeps every button's toggle state in
 * step.
 */
using CalriNia.Assembly.Utilities;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using System.Linq;
using UnityEngine;

namespace CalriNia.Assembly.Storage
{
    [RequireComponent(typeof(ObjectManipulator))]
    public class MovableStorageContainer : StorageContainerBase
    {
        /// <summary>
        /// Init creates exactly this many buttons: index 0 sits on the offset side and index 1 is
        /// mirrored onto the opposite side.
        /// </summary>
        private const int LOCK_BUTTON_AMOUNT = 2;
        /// <summary>
        /// Starts locked, so Init disables the ObjectManipulator until a button is clicked.
        /// </summary>
        internal bool _isLocked = true;
        Transform _originalParent;
        MixedRealityPose _originalPose;

        [SerializeField]
        private ObjectManipulator _objectManipulator;
        [SerializeField]
        protected Vector3 _localPositionOffset;
        [SerializeField]
        protected Interactable[] _lockButtons;

        [field: SerializeField]
        public GameObject LockPrefab { get; internal set; }
        [field: SerializeField] public bool IsInitialized { get; private set; }
        /// <summary>
        /// False both for a null array and for an empty one.
        /// </summary>
        public bool HasLocks => !(_lockButtons is null) && _lockButtons.Length > 0;

        protected override void Awake()
        {
            _objectManipulator = GetComponent<ObjectManipulator>();
            var parent = transform;
            // The parent and local pose are read before base.Awake, so Reset can put the container
            // back under its starting parent.
            _originalParent = parent.parent;
            _originalPose = new MixedRealityPose(parent.localPosition, parent.localRotation);
            base.Awake();
        }

        private void UpdateLockVisibility()
        {
            if (!HasLocks)
            {
                return;
            }
            foreach (var lockButton in _lockButtons)
            {
                // Buttons stay visible in the hierarchy only when the base-class prefab-mode flag
                // is set.
                lockButton.gameObject.hideFlags = _isInPrefabMode ? HideFlags.None : HideFlags.HideInHierarchy;
            }
        }

        internal void Init(GameObject lockPrefab)
        {
            _objectManipulator.enabled = !_isLocked;
            // On a repeated call the buttons already exist, so only the click listener and the
            // toggle state are restored and nothing is instantiated again.
            if (IsInitialized)
            {
                foreach (var lockButton in _lockButtons)
                {
                    lockButton.OnClick.AddListener(ToggleLockState);
                    lockButton.IsToggled = _isLocked;
                }

                return;
            }
            var parentTransform = _objectManipulator.transform;
            var parentRot = parentTransform.rotation;
            _lockButtons = new Interactable[LOCK_BUTTON_AMOUNT];
            for (var index = 0; index < _lockButtons.Length; index++)
            {
                var isPositiveSide = index == 0;
                // Each button is spawned under the manipulator's transform and then given that
                // transform's world rotation, the offset as its local position and unit local
                // scale.
                var lockButtonPrefab = Instantiate(lockPrefab, parentTransform, true);
                lockButtonPrefab.transform.rotation = parentRot;
                lockButtonPrefab.transform.localPosition = _localPositionOffset;
                lockButtonPrefab.transform.localScale = Vector3.one;

                // Index 1 is turned 180 degrees about Y and placed at the offset with x and z
                // negated, so an offset of (0.1, 0.2, 0.3) gives (-0.1, 0.2, -0.3).
                if (!isPositiveSide)
                {
                    lockButtonPrefab.transform.Rotate(new Vector3(0, 180, 0));
                    lockButtonPrefab.transform.localPosition =
                        new Vector3(-_localPositionOffset.x, _localPositionOffset.y,
                            -_localPositionOffset.z);
                }

                _lockButtons[index] = lockButtonPrefab.GetComponent<Interactable>();
                _lockButtons[index].IsToggled = _isLocked;
                _lockButtons[index].OnClick.AddListener(ToggleLockState);
            }

            IsInitialized = true;
        }

        internal void ToggleLockVisibility()
        {
            try
            {
                // Inverts the first button's active state and applies it to all buttons. With no
                // buttons the resulting exception is caught and logged as a warning.
                SetLockVisibility(!_lockButtons.FirstOrDefault().gameObject.activeInHierarchy);
            }
            catch (System.Exception e)
            {
                Debug.LogWarning($"Could not Toggle Lock visibility:\n{e.AggregateMessages()}", gameObject);
            }
        }

        internal void SetLockVisibility(bool doShow)
        {
            foreach (var lockButton in _lockButtons)
            {
                var btnObject = lockButton.gameObject;
                btnObject.SetActive(doShow);
                // Inactive buttons are also hidden from the hierarchy view.
                lockButton.gameObject.hideFlags = btnObject.activeInHierarchy ? HideFlags.None : HideFlags.HideInHierarchy;
            }
        }

        void ToggleLockState()
        {
            _isLocked = !_isLocked;
            SetLock(_isLocked);
        }

        void SetLock(bool isLocked)
        {
            _objectManipulator.enabled = !isLocked;
            foreach (var lockButton in _lockButtons)
            {
                lockButton.IsToggled = isLocked;
            }
        }

        internal void Reset()
        {
            // Undoes any reparenting and movement since Awake by restoring the recorded parent and
            // local pose.
            transform.SetParent(_originalParent);
            transform.localPosition = _originalPose.Position;
            transform.localRotation = _originalPose.Rotation;
        }
    }
}
