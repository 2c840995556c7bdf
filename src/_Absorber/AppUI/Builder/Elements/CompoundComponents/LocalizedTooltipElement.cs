/*
 * Wraps a localized label in a tooltip container whose LocalizedText is passed straight through to
 * that label, and turns off picking on the container so it does not catch pointer events itself.
 */
using _Absorber.AppUI.Builder.Elements.Locale;
using _Absorber.AppUI.Utility.Element;
using Sirenix.Utilities;
using UnityEngine.Localization;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.CompoundComponents;

[UxmlElement]
public partial class LocalizedTooltipElement : VisualElement, ILocalizedStringVisualElement {
    private readonly LocalizedLabel _label;

    [UxmlAttribute]
    public LocalizedString LocalizedText {
        get => _label.LocalizedText;
        set => _label.LocalizedText = value;
    }

    public LocalizedTooltipElement() {
        _label = new LocalizedLabel()
                .AddClass(Style_Tooltip.Content,
                          Style_Label.LabelRoot,
                          Style_Label.Plain);
        this.SetPickingMode(PickingMode.Ignore)
            .AddChildren(_label)
            .AddClass(Style_Tooltip.TooltipRoot);
    }

}
