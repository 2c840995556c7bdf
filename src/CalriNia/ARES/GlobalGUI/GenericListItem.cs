/*
 * A list entry that holds a typed value, shows a name label and sizes its background to its
 * RectTransform. Assigning Value casts the object to T and refreshes the label through UpdateItem,
 * which subclasses can extend along with GetItemName. The action container arrives through
 * IListItem and is cast to the typed container, so ItemSelected hands the typed item back.
 */
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.UserInterface;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using Microsoft.MixedReality.Toolkit.Input;

namespace CalriNia.ARES.GlobalGUI
{
	/// <summary>
	/// Given Content list item.
	/// </summary>
	public class GenericListItem<T> : CalriNiaGUIElement, IListItem
	{
		private GenericListItemActionContainer<T> _actions;
        
        [SerializeField] protected Transform _background;
        
        [SerializeField] protected TMP_Text _listItemName;

        private bool _isEnabled;

        private bool _isEmpty;
        
        private void Awake()
        {
            // Stores the background height as a fraction of the rect height, which RefreshScale
            // keeps. A zero rect height or a missing background leaves the ratio at 0. Example: a
            // background y scale of 20 on a rect 40 high gives 0.5.
            if (Scale.y != 0f && _background)
            {
                _relativeBackgroundHeight = _background.localScale.y / Scale.y;
            }
        }

        public bool IsMergeButtonActive { get; set; }

        private float _relativeBackgroundHeight;

        private T _value;
        
        /// <summary>
        /// Given Content
        /// </summary>
        public object Value
        {
            get { return _value; }
            // The setter casts to T, so an object of another type throws an InvalidCastException.
            set
            {
                _value = (T)value;
                UpdateItem();
            }
        }

        protected virtual string GetItemName()
        {
            return gameObject.name;
        }

        /// <summary>
        /// Called when the list item is selected in an editor/debugging context
        /// </summary>
        public void ItemSelected()
        {
            _actions.ItemSelected?.Invoke(this);
        }


        public CalriNiaScrollableListActionsContainer ListItemActionContainer
        {
            get { return _actions; }
            // Only a GenericListItemActionContainer of the same T can be assigned; any other
            // container makes the cast throw.
            set { _actions = (GenericListItemActionContainer<T>)value; }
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

        private void SetIsEmpty(bool value)
        {
            _isEmpty = value;
        }

        public Vector2 Scale
        {
            get { return ((RectTransform)this.transform).sizeDelta; }
        }

        GameObject IListItem.gameObject
        {
            get { return gameObject; }
        }

        public bool IsDestroyed { get; private set; }

        public void Destroy()
        {
            // Unity defers the actual destruction to the end of the frame, so the flag lets
            // callers skip the item in the meantime.
            IsDestroyed = true;
            UnityEngine.Object.Destroy(gameObject);
        }
        
        
        public void RefreshScale()
        {
            // Width follows the rect width directly, while height keeps the ratio from Awake: a
            // 200 by 40 rect with ratio 0.5 gives a background scale of x 200, y 20, with z
            // unchanged.
            var localScale = _background.localScale;
            localScale.x = Scale.x;
            localScale.y = Scale.y * _relativeBackgroundHeight;
            _background.localScale = localScale;
        }

        public void ShowItem(bool value)
        {
            gameObject.SetActive(value);
        }
        
        public virtual void UpdateItem()
        {
            if (Value == null)
            {
                return;
            }

            if (_listItemName) _listItemName.text = GetItemName();
        }
    }

    public class GenericListItemActionContainer<T> : CalriNiaScrollableListActionsContainer
    {
        /// <summary>
        /// Called when the list item is selected in an editor/debugging context
        /// </summary>
        public Action<GenericListItem<T>> ItemSelected;
    }
}
