/*
 * A clickable row with a 12-by-12 icon followed by a light, extra-small localized label. The
 * constructor builds both children from optional arguments. SetText, SetIcon and AddCallback
 * return the item, so calls can be chained after construction.
 */
using System;
using _Absorber.Core.Extensions.Logging;
using _Absorber.AppUI.Builder.Elements.Toggle;
using _Absorber.AppUI.Utility.Element;
using _Absorber.AppUI.Utility.Style;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.Locale
{
    [AbsLog]
    public partial class LocalizedSimpleItem : VisualElement
    {
        private readonly ImageElement _icon;
        private readonly LocalizedLabel _label;


        public LocalizedSimpleItem(LocalizedString text = null, Sprite icon = null, Action callback = null)
        {
            _icon = new ImageElement(icon).Width(12.0f).Height(12.0f).Margin(0f, 5f, 0f, 5f);
            _label = new LocalizedLabel(text).AddClass(Style_AbsDesign.AbsFontLight, Style_AbsDesign.AbsFontSizeExtraSmall);

            // With a null callback no Clickable is added, so the row does not react to clicks
            // until AddCallback is used.
            if (callback != null) this.WithManipulator(new Clickable(callback));
            this.AddChildren(_icon, _label);
        }

        public LocalizedSimpleItem SetText(LocalizedString text)
        {
            // This goes through LocalizedLabel.LocalizedText, so the label's text binding is
            // replaced rather than its text being written directly.
            _label.LocalizedText = text;
            
            return this;
        }

        public LocalizedSimpleItem SetIcon(Sprite icon)
        {
            _icon.SetImage(icon);
            return this;
        }

        public LocalizedSimpleItem AddCallback(Action callback)
        {
            this.WithManipulator(new Clickable(callback));
            return this;
        }
        
    }
}
