namespace CalriNia.ARES.Systems.Hierarchy
{
    using CalriNia.VeldeLin.Core.Application;
    using CalriNia.VeldeLin.Core.GUI;
    using CalriNia.VeldeLin.Definitions.UserInterface;
    using UnityEngine;
    using UnityEngine.Serialization;

    /// <summary>
    /// Panel that can hang off an anchor and follow it, or be left floating in the world.
    /// </summary>
    public class DetachablePanel : CalriNiaGUIElement
    {
        public Transform _attachAnchor;

        /// <summary>
        /// Button which detach gui
        /// </summary>
        [SerializeField] private CalriNiaAction _detachButton;

        /// <summary>
        /// Button which attach gui
        /// </summary>
        [SerializeField] private CalriNiaAction _attachButton;

        /// <summary>
        /// Button which close gui
        /// </summary>
        [SerializeField] private CalriNiaAction _closeButton;

        private Transform _worldAnchor => CalnoDex.AppWorldService.AppUi;

        /// <summary>
        /// Notify that the gui is closing
        /// </summary>
        public event System.Action CloseButtonClicked;

        public event System.Action AttachButtonClicked;

        public event System.Action DetachButtonClicked;

        private void Awake()
        {
            // Buttons are wired once, in Awake, so each click reaches one handler.
            _detachButton.SetAction(Detach);
            _attachButton.SetAction(Attach);
            _closeButton.SetAction(Close);
        }

        private void OnEnable()
        {
        }

        private void OnDisable()
        {
        }

        public void SetAnchor(Transform anchor)
        {
            _attachAnchor = anchor;
        }

        /// <summary>
        /// Attach gui to specific transform - gui will follow input methods
        /// </summary>
        public void Attach()
        {
            // Listeners are notified before the panel moves.
            OnAttachButtonClicked();
            transform.SetParent(_attachAnchor);
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;

            // Zero local position alone does not zero the anchored position when the anchors are
            // not centred, so a RectTransform is reset as well.
            var rect = GetComponent<RectTransform>();
            if (rect)
            {
                rect.anchoredPosition = Vector2.zero;
            }

            _attachButton.SetGameObjectActive(false);
            _detachButton.SetGameObjectActive(true);
        }

        private void OnAttachButtonClicked()
        {
            AttachButtonClicked?.Invoke();
        }

        /// <summary>
        /// Detach gui in space
        /// </summary>
        public void Detach()
        {
            OnDetachButtonClicked();

            _attachButton.SetGameObjectActive(true);
            _detachButton.SetGameObjectActive(false);

            // Reparenting keeps the current world pose by default, so the panel stays where it was
            // left.
            transform.SetParent(_worldAnchor);
        }

        private void OnDetachButtonClicked()
        {
            DetachButtonClicked?.Invoke();
        }

        /// <summary>
        /// Close gui and attach it to the main anchor
        /// </summary>
        public void Close()
        {
            OnCloseButtonClicked();
            transform.SetParent(_attachAnchor);
            // Attach also raises AttachButtonClicked, so closing fires both events and ends with
            // the panel attached.
            Attach();
        }

        private void OnCloseButtonClicked()
        {
            CloseButtonClicked?.Invoke();
        }
    }
}
