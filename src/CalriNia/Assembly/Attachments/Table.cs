/*
 * Puts two pin buttons on a table or shelf that toggle whether its ObjectManipulator may move it;
 * it starts locked. Init must be called with the manipulator and the pin prefab; it applies the
 * current lock, then builds the buttons and wires each click to the shared lock flag.
 */
using System;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.Assembly.Attachments
{
    [Obsolete(
        "As the new version has determined Storage Containers, this should no longer be used from version 2023.0.0.0 onwards!")]
    public class Table : MonoBehaviour
    {
        private const int LOCK_BUTTON_AMOUNT = 2;

        private MixedRealityTransform _originalTransform;

        private ObjectManipulator _objectManipulator;

        private Interactable[] _lockButtons;

        /// <summary>
        /// Returns early when a TablePinButton child already exists, leaving _lockButtons null.
        /// </summary>
        internal void Init(ObjectManipulator objectManipulator, GameObject pinPrefab)
        {
            _objectManipulator = objectManipulator;
            _objectManipulator.enabled = !_isLocked;
            _originalTransform = new MixedRealityTransform(transform);

            if (_objectManipulator.transform.Find("TablePinButton"))
                return;

            // The name check ignores case, so names containing "shelve" get their pins placed
            // higher and further out.
            var relativePosition = name.ToLower().Contains("shelve") ? new Vector3(0.55f, 1.4f, -0.42f) : new Vector3(0.6f, 0.1f, -0.3f);
            var applicationParent = _objectManipulator.transform;
            var applicationRotation = applicationParent.rotation;

            _lockButtons = new Interactable[LOCK_BUTTON_AMOUNT];
            for (var i = 0; i < _lockButtons.Length; i++)
            {
                var isFirstButton = i == 0;
                // Each pin is added under the manipulator object; its pose and scale are then set
                // in that parent's space.
                var lockButton = Instantiate(pinPrefab, applicationParent, true);
                lockButton.transform.rotation = applicationRotation;
                lockButton.transform.localPosition = relativePosition;
                lockButton.transform.localScale = Vector3.one;
                // The second pin faces the other way: it is rotated 180° about Y and its x and z
                // are negated, so (0.6, 0.1, -0.3) becomes (-0.6, 0.1, 0.3).
                if (!isFirstButton)
                {
                    lockButton.transform.Rotate(new Vector3(0f, 180f, 0f));
                    lockButton.transform.localPosition = new Vector3(-relativePosition.x, 
                        relativePosition.y,
                        -relativePosition.z);
                }

                _lockButtons[i] = lockButton.GetComponent<Interactable>();
                _lockButtons[i].IsToggled = _isLocked;
                _lockButtons[i].OnClick.AddListener(ToggleLockState);
            }
        }

        private void ToggleLockState()
        {
            _isLocked = !_isLocked;
            SetLock(_isLocked);
        }

        /// <summary>
        /// Keeps both pins' toggle states in step with the manipulator.
        /// </summary>
        private void SetLock(bool isLocked)
        {
            _objectManipulator.enabled = !isLocked;
            foreach (var pin in _lockButtons)
                pin.IsToggled = isLocked;
        }

        internal void Reset()
        {
        }

        private bool _isLocked = true;
    }
}
