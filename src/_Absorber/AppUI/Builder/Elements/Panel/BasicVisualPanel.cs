/*
 * Creates a section panel made of a localized header label and a body container, with the header
 * text exposed as a UXML attribute. Children added later through Add go into the body, because
 * contentContainer is redirected there at the end of the constructor.
 */
using _Absorber.AppUI.Builder.Elements.Locale;
using _Absorber.AppUI.Utility.Element;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.Panel
{
    /// <summary>
    ///     A VisualPanel that uses UXML to sets the contentContainer and update the localized header text.
    /// </summary>
    [AbsLog]
    [UxmlElement]
    [UsedImplicitly]
    public partial class BasicVisualPanel : VisualElement, ILocalizedStringVisualElement
    {
        private LocalizedLabel Header { get; }
        private VisualElement Body { get; }
        public override VisualElement contentContainer { get; }

        [UxmlAttribute]
        public LocalizedString LocalizedText
        {
            // LocalizedText has no backing field of its own; it reads and writes the header
            // label's string, so it relies on Header having been created in the constructor.
            get => Header.LocalizedText;
            set => Header.LocalizedText = value;
        }

        public BasicVisualPanel()
        {
            // contentContainer points at the panel itself first, so AddChildren attaches Header
            // and Body directly to the panel rather than nesting them inside Body.
            contentContainer = this;
            this.AddClass(Style_SectionView.SectionViewRoot);
            Header = new LocalizedLabel()
                .SetName("panel-header")
                .AddClass(Style_SectionView.Title)
                .AddClass(Style_Label.LabelRoot)
                .AddClass(Style_Label.H2);

            Body = new VisualElement()
                .SetName("panel-body")
                .AddClass(Style_SectionView.Content);

            Header.SetName("panel-header");
            Body.SetName("panel-body");
            
            this.AddChildren(Header, Body);
            // From here on, Add calls on the panel place children under panel-body.
            contentContainer = Body;
        }
    }
}
