/*
 * One row of a scrollable session list. Setting Value casts the object to SessionInfo, stores it
 * and refreshes the row: the label shows the session's display name, and the select button is
 * bound to fire the container's SessionSelected callback with that info. ShowItem toggles the
 * row's child objects. IsEnabled pushes its flag to every MRTK Interactable found under the row.
 * Destroy only marks the item for its owner to check.
 */
using Cysharp.Threading.Tasks;
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.UserInterface;
using CalriNia.Services.MultiUser;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CalriNia.ARES.Systems.MultiUser.SessionHandler
{
    [RequireComponent(typeof(RectTransform))]
    public class SessionListItem : CalriNiaGUIElement, IListItem
    {
        [SerializeField] private List<GameObject> _itemGameObjects = new List<GameObject>();
        [SerializeField] private Transform _sessionListBackground;
        [SerializeField] private TMP_Text _sessionLabel;
        [SerializeField] private CalriNiaAction _sessionSelectButton;
        [SerializeField] private Transform _buttonScaleBase;

        private bool _isEnabled;
        private bool _isEmpty;

        /// <summary>
        /// Filled lazily on first use by AllInteractables and reused after that.
        /// </summary>
        private Microsoft.MixedReality.Toolkit.UI.Interactable[] _interactables = null;
        private SessionListActionsContainer _actions;

        private SessionInfo _sessionInfo;

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { SetEnabled(value); }
        }

        public bool IsEmpty { get => _isEmpty; set => _isEmpty = value; }
        /// <summary>
        /// Reads the RectTransform size; the RequireComponent attribute keeps the cast from
        /// yielding null.
        /// </summary>
        public Vector2 Scale => (transform as RectTransform).sizeDelta;
        public object Value { get => _sessionInfo; set => SetSessionInfo(value); }
        public bool IsDestroyed { get; private set; }
        public bool IsMergeButtonActive { get; set; }

        GameObject IListItem.gameObject => base.gameObject;

        /// <summary>
        /// A container of any other type is stored as null.
        /// </summary>
        public CalriNiaScrollableListActionsContainer ListItemActionContainer { get => _actions; set => _actions = value as SessionListActionsContainer; }

        private void SetEnabled(bool value)
        {
            // Setting the same value again returns early without touching the interactables.
            if (value == _isEnabled) { return; }

            _isEnabled = value;

            foreach (var interactable in AllInteractables())
            {
                interactable.IsEnabled = value;
            }
        }

        private void SetSessionInfo(object value)
        {
            // Throws InvalidCastException when the value is neither null nor a SessionInfo.
            _sessionInfo = (SessionInfo)value;

            UpdateItem();
        }

        private Microsoft.MixedReality.Toolkit.UI.Interactable[] AllInteractables()
        {
            if (_interactables == null)
            {
                // Children added after the first call are not picked up, because the array is
                // cached.
                _interactables = GetComponentsInChildren<Microsoft.MixedReality.Toolkit.UI.Interactable>();
            }

            return _interactables;
        }

        private void SessionSelected()
        {
            _actions.SessionSelected?.Invoke(_sessionInfo);
        }

        public void ShowItem(bool value)
        {
            foreach (var item in _itemGameObjects)
            {
                if (item) { item.SetActive(value); } // as these could have been disabled by the object pooling before, setting the active state of the gameobject doesnt suffice
            }

            UpdateItem();
        }

        /// <summary>
        /// Only raises the flag; the GameObject itself stays alive.
        /// </summary>
        public void Destroy()
        {
            IsDestroyed = true;
        }

        public void RefreshScale()
        {
        }

        public void UpdateItem()
        {
            // Without an assigned session, the row is left as it is.
            if (_sessionInfo == null) { return; }

            var ipAddress = _sessionInfo.Addresses.FirstOrDefault(a => a.IsValid);

            _sessionLabel.text = _sessionInfo.DisplayName ?? "";

            // Rebinding on each update keeps the button on the same handler, which reads the
            // current _sessionInfo when the button is clicked.
            _sessionSelectButton.SetAction(SessionSelected);
        }

    }
}
