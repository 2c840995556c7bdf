/*
 * A clickable row built on the toggle base: an icon element followed by a label, styled as both a
 * context-menu item and a list item. Callers fill it through the setters; clicks and state events
 * come from the base class.
 */
#region

using System;
using _Absorber.AppUI.Builder.Elements.Locale;
using _Absorber.AppUI.Components.Feedbacks.Label;
using _Absorber.AppUI.Utility.Element;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UIElements;

#endregion

namespace _Absorber.AppUI.Builder.Elements.Toggle
{
    [UxmlElement]
    [Obsolete]
    public partial class SimpleRowItemElement : StatefulElement
    {
        readonly ImageElement _icon;
        readonly LocalizedLabel _label;

        public SimpleRowItemElement()
        {
            this.AddClass(Style_ContextMenu.ContextItem, Style_ItemList.Item);

            // The icon is created empty and only gets an image when SetIcon is called.
            _icon = new ImageElement()
                   .AddClass(Style_Icon.IconRoot, Style_ContextMenu.Icon);
            _label = new StyledLabelPlain()
                    .AddClass(Style_ContextMenu.Label);
            // Inherit lets the label follow the surrounding layout's text direction.
            _label.languageDirection = LanguageDirection.Inherit;

            this.AddChildren(_icon, _label);
        }

        public void SetIcon(Sprite icon) { _icon.SetImage(icon); }

        /// <summary>
        /// Gives the label a localized string, while SetText writes plain text to it.
        /// </summary>
        public void SetLabel(LocalizedString label) { _label.LocalizedText = label; }

        public void SetText(string text) { _label.text = text; }
    }
}
