/*
 * A single row of a scrollable dropdown list: it holds one DropDownItemContainer as its value and
 * a DropDownActions set, shows the value's text and icon, and reports a click back through those
 * actions. Awake wires the serialized button to SelectDropDownListItem, which passes the stored
 * value to DropDownElementSelected. The list that owns the row must assign Value and
 * ListItemActionContainer before calling UpdateItem or before the row is clicked.
 */
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.UserInterface;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CalriNia.ARES.GlobalGUI.DropDowns
{
    [RequireComponent(typeof(RectTransform))]
    public class CanvasDropdownListItem : CalriNiaGUIElement, IListItem
    {
        private DropDownItemContainer _value;
        private DropDownActions _actions;

        [SerializeField]
        protected Image _iconImage;

        [SerializeField]
        private TextMeshProUGUI _textMesh;

        [SerializeField]
        private CalriNiaAction _buttonAction;

        /// <summary>
        /// The IListItem setters take object and cast it, so a value of any other type throws
        /// InvalidCastException.
        /// </summary>
        public object Value { get => _value; set => _value = (DropDownItemContainer)value; }
        public CalriNiaScrollableListActionsContainer ListItemActionContainer { get => _actions; set => _actions = (DropDownActions)value; }
        public bool IsEnabled { get => _buttonAction.IsEnable; set => _buttonAction.SetEnable(value); }
        public Vector2 Scale => ((RectTransform)transform).sizeDelta;
        public bool IsMergeButtonActive { get; set; }
        public bool IsDestroyed { get; private set; }
        public bool IsEmpty { get; set ; }

        private void Awake()
        {
            _buttonAction.SetAction(SelectDropDownListItem);
        }

        public virtual void RefreshScale()
        {
        }

        public void ShowItem(bool value)
        {
            gameObject.SetActive(value);
        }

        public void UpdateItem()
        {
            // A localization ID takes precedence over plain text, and when neither flag is set the
            // text is left as it was.
            if (_value.UseLocaID)
            {
                AddLocaIDToLocalizedContent(_textMesh.gameObject, _value.LocalizedString);
            }
            else if (_value.UseText)
            {
                _textMesh.text = _value.Text;
            }

            if (_value.UseIcon)
            {
                // A ready sprite is preferred. Otherwise Icon is cast to Texture2D and wrapped in
                // a new sprite that covers the whole texture with a centered pivot, so a 64x64
                // texture gives Rect(0,0,64,64).
                if (_value.IconSprite != null)
                {
                    _iconImage.sprite = _value.IconSprite;
                }
                else if (_value.Icon != null)
                {
                    var tmpIcon = (Texture2D)_value.Icon;
                    _iconImage.sprite = Sprite.Create(tmpIcon, new Rect(0, 0, tmpIcon.width, tmpIcon.height), new Vector2(0.5f, 0.5f));
                }

            }
        }

        public void SelectDropDownListItem()
        {
            if (_actions == null)
            {
                Debug.LogError($"_actions is null.");
            }
            else if (_actions.DropDownElementSelected == null)
            {
                Debug.LogError($"DropDownElementSelected is null.");
            }
            else
            {
                _actions.DropDownElementSelected?.Invoke(_value);
            }
        }

        public void Destroy()
        {
            // Unity destroys the object only at the end of the frame, so the flag lets callers see
            // that the row is going away before then.
            IsDestroyed = true;
            Destroy(gameObject);
        }
    }
}
