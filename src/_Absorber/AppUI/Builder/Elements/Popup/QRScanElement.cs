/*
 * Shows a dimmed backdrop that grows to fill its parent, with a centred logo, and runs a
 * caller-supplied action on any click inside it. The parameterless constructor lets UXML create
 * the element with no action, in which case clicks do nothing.
 */
using System;
using _Absorber.AppUI.Utility.Element;
using _Absorber.AppUI.Utility.Style;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.Popup
{
    /// <summary>
    ///     A full-screen VisualElement with a dark background and a logo that invokes an action when clicked.
    /// </summary>
    [UxmlElement]
    public partial class QRScanElement : VisualElement
    {
        private readonly Color _backgroundColor;
        private readonly VisualElement _iconElement;
        private readonly Action _onClickAction;

        [UsedImplicitly]
        public QRScanElement()
            : this(null)
        {
        }

        public QRScanElement(Action onClickAction)
        {
            // Background
            _backgroundColor = Color.black;
            // An alpha of 0.9 leaves the black backdrop slightly see-through over whatever lies
            // beneath it.
            _backgroundColor.a = 0.9f;
            // The callback is on the element itself, so a click on the logo child also reaches it
            // as the ClickEvent bubbles up.
            RegisterCallback<ClickEvent>(OnClicked);

            this
                .Background(_backgroundColor)
                .FlexGrow()
                .AlignItemsCenter();

            // Logo
            _iconElement = new VisualElement()
                .FlexGrow()
                .BackgroundImageSizeType(BackgroundSizeType.Contain)
                .AlignSelf(Align.Center).AddClass(Sprite_Logos.LogosOversight);
            Add(_iconElement);
            _onClickAction = onClickAction;
        }

        private void OnClicked(ClickEvent evt)
        {
            // The null-conditional call makes a click a no-op when the element was built with a
            // null action, as on the UXML path.
            _onClickAction?.Invoke();
        }
    }
}
