/*
 * Builds one context menu entry as an icon followed by a localized label, both styled for the
 * context menu. Its public properties are write-only and push values straight into those children:
 * Icon sets the image, and LocalizedText or the obsolete Text sets the label. Checked swaps a
 * style entry applied to the item through a StyleEntryProperty bound to it. Index is only stored
 * here.
 */
using _Absorber.AppUI.Builder.Elements.Locale;
using _Absorber.AppUI.Builder.Elements.Toggle;
using _Absorber.AppUI.Components.Feedbacks.Label;
using _Absorber.AppUI.Utility;
using _Absorber.AppUI.Utility.Element;
using _Absorber.AppUI.Utility.Style;
using UnityEngine;
using UnityEngine.UIElements;
using ImageElement = _Absorber.AppUI.Builder.Elements.Toggle.ImageElement;

namespace _Absorber.AppUI.Components.Popup.Context
{
    public class ContextMenuItem : VisualElement
    {
        private readonly StyleEntryProperty _checkedClass;
        private readonly ImageElement _icon;
        private readonly LocalizedLabel _label;
        
        public int Index { get; set; }
        
        public StyleEntry Checked
        {
            set => _checkedClass.StyleEntry = value;
        }
        
        public Sprite Icon
        {
            set => _icon.SetImage(value);
        }

        public UnityEngine.Localization.LocalizedString LocalizedText
        {
            set => _label.LocalizedText = value;
        }
        
        [System.Obsolete]
        public string Text
        {
            set => _label.text = value;
        }
        
        public ContextMenuItem()
        {
            this.AddClass(Style_ContextMenu.ContextItem);

            _icon = new ImageElement().AddClass(Style_Icon.IconRoot, Style_ContextMenu.Icon);

            _label = new StyledLabelPlain().AddClass(Style_ContextMenu.Label);
            
            this.AddChildren(_icon, _label);

            _checkedClass = new StyleEntryProperty(this);
        }
    }
}
