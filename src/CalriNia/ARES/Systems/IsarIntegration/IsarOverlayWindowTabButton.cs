/*
 * Initialize binds the inspector action to ObTabClicked and takes the icon, type and localized
 * label from the definition; before that, the stored callback is null and a click does nothing.
 */
using System;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.UserInterface;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    /// <summary>
    /// One tab button in the Isar overlay window's header. When clicked it reports its type through the action, and it
    /// colours its selection image.
    /// </summary>
    public class IsarOverlayWindowTabButton : CalriNiaGUIElement
    {
        [SerializeField]
        private Button _button;

        [SerializeField]
        private CalriNiaAction _tabClickedAction;

        [SerializeField]
        private TMP_Text _text;

        [SerializeField]
        private Image _image;

        [SerializeField]
        private Image _selectionImage;

        [SerializeField]
        private Color _selected = Color.white;

        [SerializeField]
        private Color _unselected = Color.white;

        private IsarOverlayTabType _type;

        private Action<IsarOverlayTabType> _action;

        public void Initialize(Action<IsarOverlayTabType> action,
            IsarOverlayTabDefinitionContainer container)
        {
            _action = action;
            _tabClickedAction.SetAction(ObTabClicked);

            _image.sprite = container.Icon;
            _type = container.Type;

            AddLocaIDToLocalizedContent(
                _text.gameObject,
                container.LocalizedString);
        }

        public void Select(IsarOverlayTabType type)
        {
            // The window passes the same selected type to every button, so exactly the button
            // whose type matches shows the selected colour.
            var color = type == _type
                ? _selected
                : _unselected;

            _selectionImage.color = color;
        }

        public void SetButtonActiveState(bool active)
        {
            // Blocks only user clicks; ObTabClicked can still be called from code, as the window
            // does when it falls back to ServerStatus.
            _button.interactable = active;
        }

        public void ObTabClicked()
        {
            _action?.Invoke(_type);
        }
    }
}
