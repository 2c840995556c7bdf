/*
 * A scrollable-list entry that shows a GameObject's name and hides itself on delete. Assigning
 * Value casts the object to GameObject and refreshes the label. The list supplies a
 * CaptureHandListItemActionContainer through ListItemActionContainer. When the action registered
 * in Awake runs, the item hides and passes itself to OnDeleteListItem. Awake stores the background
 * height as a fraction of the item height so that RefreshScale can keep that ratio after a resize.
 */
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.UserInterface;
using TMPro;
using UnityEngine;

namespace CalriNia.ARES.Systems.Tools.HandCapture
{
    public class HandCaptureListItem : CalriNiaGUIElement, IListItem
    {
        [SerializeField]
        private Transform _background;

        [SerializeField]
        private TMP_Text _listItemName;

        [SerializeField]
        private Transform _deleteButton;

        [SerializeField]
        private CalriNiaAction _onDeletedAction;

        private CaptureHandListItemActionContainer _actions;

        private bool _isEnabled;

        private bool _isEmpty;

        /// <summary>
        /// Background height divided by item height, taken once in Awake; it stays 0 if the item
        /// height was zero then.
        /// </summary>
        private float _relativeBackgroundHeight;

        private GameObject _value;

        public bool IsMergeButtonActive { get; set; }

        public object Value
        {
            get { return _value; }
            set
            {
                // A value that is not a GameObject throws InvalidCastException. A null value is
                // stored, and UpdateItem then leaves the label as it was.
                _value = (GameObject)value;
                UpdateItem();
            }
        }


        public CalriNiaScrollableListActionsContainer ListItemActionContainer
        {
            get { return _actions; }
            // Assigning a container of any other type throws InvalidCastException.
            set { _actions = (CaptureHandListItemActionContainer)value; }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                _onDeletedAction.SetEnabledState(value);
            }
        }

        public bool IsEmpty
        {
            get { return _isEmpty; }
            set
            {
                SetIsEmpty(value);
            }
        }

        public Vector2 Scale => ((RectTransform)transform).sizeDelta;

        public bool IsDestroyed { get; private set; }
        GameObject IListItem.gameObject => base.gameObject;

        /// <summary>
        /// The flag is set first because Unity only destroys the object at the end of the frame, so
        /// callers can check IsDestroyed right away.
        /// </summary>
        public void Destroy()
        {
            IsDestroyed = true;
            Destroy(gameObject);
        }

        public void RefreshScale()
        {
            Vector3 scale = _background.localScale;
            scale.x = Scale.x;

            // For example, an item 200 high with a background 100 high gives a ratio of 0.5;
            // resized to 300, the background becomes 150.
            scale.y = Scale.y * _relativeBackgroundHeight;

            _background.localScale = scale;

            // Places the delete button 30 units in from the right edge and 20 units toward
            // negative z.
            _deleteButton.localPosition = new Vector3(Scale.x / 2f - 30f, 0, -20);
        }

        public void ShowItem(bool value)
        {
            gameObject.SetActive(value);
        }

        public void UpdateItem()
        {
            if (_value == null)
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
            // Skipping a zero height avoids dividing by zero; the ratio then remains 0 and
            // RefreshScale flattens the background.
            if (Scale.y != 0f)
            {
                if (_background)
                {
                    _relativeBackgroundHeight = _background.localScale.y / Scale.y;
                }
            }

            if (_onDeletedAction)
            {
                _onDeletedAction.SetAction(OnCaptureHandDelete);
            }
        }

        private void OnCaptureHandDelete()
        {
            ShowItem(false);
            // _actions must be assigned before a delete fires. The item is only hidden here, not
            // destroyed.
            _actions.OnDeleteListItem?.Invoke(this);

            print("HandCaptureListItem -> OnCaptureHandDelete");
        }

        private void SetIsEmpty(bool value)
        {
            _isEmpty = value;
        }
    }
}
