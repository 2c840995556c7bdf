/*
 * Shows one BaseDrawObject annotation as a scrollable-list row with its name, and lets the user
 * delete it. Setting Value casts to BaseDrawObject and refreshes the label. Awake binds the delete
 * action, so firing it hides the row and reports it through the assigned action container's
 * DeletedListItem callback. That container must be assigned before any delete fires.
 */
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.UserInterface;
using TMPro;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Annotation
{
    public class AnnotationListItem : CalriNiaGUIElement, IListItem
    {
        [SerializeField]
        private Transform _background;
        [SerializeField]
        private TMP_Text _listItemName;
        [SerializeField]
        private Transform _deleteButton;

        [SerializeField]
        private CalriNiaAction _onDeletedAction;

        private AnnotationListItemActionContainer _actions;

        private bool _isEnabled;
        private bool _isEmpty;

        private float _relativeBackgroundHeight;

        private BaseDrawObject _value;
        public bool IsMergeButtonActive { get; set; }
        public object Value
        {
            get
            {
                return _value;
            }
            set
            {
                // Any non-null value that is not a BaseDrawObject throws InvalidCastException
                // here, while null passes and leaves the label as it was.
                _value = (BaseDrawObject)value;

                UpdateItem();
            }
        }

        public CalriNiaScrollableListActionsContainer ListItemActionContainer
        {
            get
            {
                return _actions;
            }
            set
            {
                // A container of any other type throws here, because the delete path reads its
                // DeletedListItem.
                _actions = (AnnotationListItemActionContainer)value;
            }
        }

        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                _isEnabled = value;

                // Enabling or disabling the row also enables or disables its delete action.
                _onDeletedAction.SetEnabledState(value);
            }
        }

        public bool IsEmpty
        {
            get
            {
                return _isEmpty;
            }
            set
            {
                SetIsEmpty(value);
            }
        }

        public Vector2 Scale
        {
            get
            {
                return (transform as RectTransform).sizeDelta;
            }
        }

        public bool IsDestroyed { get; private set; }

        public void Destroy()
        {
            // The flag is set first because GameObject.Destroy only takes effect at the end of the
            // frame, so callers can tell the row is gone in the meantime.
            IsDestroyed = true;

            GameObject.Destroy(gameObject);
        }

        public void RefreshScale()
        {
        }

        public void ShowItem(bool value) => gameObject.SetActive(value);

        public void UpdateItem()
        {
            if (Value == null)
            {
                return;
            }

            if (_listItemName)
            {
                _listItemName.text = _value.name;
            }
        }

        private void Awake()
        {
            if (_onDeletedAction)
            {
                _onDeletedAction.SetAction(OnAnnotationItemDeleted);
            }
        }

        private void OnAnnotationItemDeleted()
        {
            // The row is only hidden here, not destroyed.
            ShowItem(false);

            _actions.DeletedListItem?.Invoke(this);
        }

        private void SetIsEmpty(bool value)
        {
            _isEmpty = value;
        }
    }
}
