using System;
using Microsoft.MixedReality.Toolkit.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace CalriNia.ARES.Systems.FileBrowser
{
    /// <summary>
    /// Part of a file paths component, button text with interactable.
    /// </summary>
    public class  FilePathTextPart : MonoBehaviour
    {
        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        public string Text
        {
            get => TextObject.text;
            set => SetText(value);
        }

        /// <summary>
        /// Gets or sets the on click.
        /// </summary>
        public UnityEvent OnClick
        {
            get => GetOnClick();
            set => SetOnClick(value);
        }

        /// <summary>
        /// Gets or sets the action. The integer is the number of parents that has to be looped through for the result.
        /// </summary>
        public Action<int> Action
        {
            get => _action;

            // Assigning an Action adds a listener to the Interactable's OnClick that calls it with
            // PathDepth.
            set => SetOnClick(value);
        }

        public int PathDepth = -1;


        private Action<int>  _action;
        public TextMeshProUGUI TextObject;
        private RectTransform _rect;
        private BoxCollider _boxCollider;
        private Interactable _interactable;

        /// <summary>
        /// Sets the on click.
        /// </summary>
        /// <param name="action">The action.</param>
        private void SetOnClick(Action<int> action)
        {
            _action = action;
            // _action and PathDepth are read when the click fires, not when the listener is added.
            OnClick.AddListener(() => { _action(PathDepth); });
        }

        /// <summary>
        /// Sets the on click.
        /// </summary>
        /// <param name="onclick">The onclick.</param>
        private void SetOnClick(UnityEvent onclick)
        {
            // The Interactable is looked up once in the children and then cached. If none is
            // found, the next line throws.
            if (!_interactable) _interactable = GetComponentInChildren<Interactable>();
            
            _interactable.OnClick = onclick;
        }

        /// <summary>
        /// Gets the on click.
        /// </summary>
        private UnityEvent GetOnClick()
        {
            if (!_interactable) _interactable = GetComponentInChildren<Interactable>();
            
            return _interactable.OnClick;
        }

        /// <summary>
        /// Sets the text.
        /// </summary>
        /// <param name="value">The value.</param>
        private void SetText(string value)
        {
            // Get the rect if it doesn't exist.
            if (!_rect) _rect = GetComponent<RectTransform>();
            // Requires a RectTransform on this object and a BoxCollider in its children. The width
            // is measured for the new value before the value is assigned.
            if (!_boxCollider) _boxCollider = GetComponentInChildren<BoxCollider>();
            // Calculate the size of the new text.
            float width = TextObject.GetPreferredValues(value).x;
            
            // Change the width of the text rect.
            _rect.sizeDelta = new Vector2(width, _rect.sizeDelta.y);
            // The collider width follows the text width so the clickable area matches the visible
            // text. Only x changes; height and depth keep their values.
            var colliderSize = _boxCollider.size;
            colliderSize.x = width;
            _boxCollider.size = colliderSize;
            // Set the text.
            TextObject.text = value;
        }

        /// <summary>
        /// Invokes the given onclick unity event.
        /// </summary>
        /// <param name="onClick">The on click.</param>
        public void Invoke(UnityEvent onClick)
        {
            onClick.Invoke();
        }

        /// <summary>
        /// Invokes the button behaviour onclick event.
        /// </summary>
        public void Invoke()
        {
            // The null check covers only a missing event. The getter still needs an Interactable
            // in the children.
            OnClick?.Invoke();
        }

        /// <summary>
        /// Adds a new listener to the file path text.
        /// </summary>
        public void AddListener(Action action)
        {
            OnClick.AddListener(() =>
            {
                action();
            });
            SetOnClick(OnClick);
        }
    }
}
