/*
 * Shows a panel indicating the current fly mode, animated open and closed by the fly camera
 * mediator. While open, it reads the mediator's current mode each frame and activates only the
 * matching indicator object. A mode changed while the panel is showing therefore appears at once.
 */
using Microsoft.MixedReality.Toolkit.Utilities;

using UnityEngine;

using Zenject;

namespace CalriNia.ARES.Input
{
    public class FlyModeMessagePanel : MonoBehaviour
    {
        [SerializeField]
        private GameObject _teleportSelected;

        [SerializeField]
        private GameObject _freeFlySelected;

        [SerializeField]
        private GameObject _horizontalFlySelected;

        [SerializeField]
        private GameObject _noneSelected;

        [SerializeField]
        private Animator _animator;

        private bool _isOpen;

        [Inject]
        private FlyCameraNavigationMediator _flyCameraNavigationMediator;

        private VrFlyMode _vrFlyMode => _flyCameraNavigationMediator.CurrentFlyMode;

        private void Update()
        {
            // Indicators are only refreshed while open, so after closing they keep the last mode
            // shown until the next OpenGui.
            if (!_isOpen)
            {
                return;
            }

            var teleport = _vrFlyMode == VrFlyMode.Teleport;
            var freefly = _vrFlyMode == VrFlyMode.FreeFly;
            var horizontal = _vrFlyMode == VrFlyMode.HorizontalFly;
            var none = _vrFlyMode == VrFlyMode.None;

            _teleportSelected.SetActive(teleport);
            _freeFlySelected.SetActive(freefly);
            _horizontalFlySelected.SetActive(horizontal);
            _noneSelected.SetActive(none);
        }

        /// <summary>
        /// The trigger hashes are computed once, so each trigger call avoids a string lookup.
        /// </summary>
        private static readonly int OpenAnimationIndex = Animator.StringToHash("Open");
        private static readonly int CloseAnimationIndex = Animator.StringToHash("Close");

        private void OpenCloseAnimation(bool open)
        {
            // Both triggers are reset first so a trigger left pending from an earlier call cannot
            // fire after the new one.
            _animator.ResetTrigger(OpenAnimationIndex);
            _animator.ResetTrigger(CloseAnimationIndex);
            _animator.SetTrigger(open ? OpenAnimationIndex : CloseAnimationIndex);
        }

        public void OpenGui()
        {
            _isOpen = true;
            OpenCloseAnimation(true);
        }

        public void CloseGui()
        {
            _isOpen = false;
            OpenCloseAnimation(false);
        }
    }
}
