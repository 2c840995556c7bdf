/*
 * Localized label whose visual variant is one USS class kept in sync with a string attribute. The
 * subclasses below fix the starting variant (heading levels, plain, fine print) by passing a style
 * entry to the base constructor.
 */
namespace _Absorber.AppUI.Components.Feedbacks.Label
{
    using _Absorber.AppUI.Builder.Elements.Locale;
    using _Absorber.AppUI.Utility.Element;
    using UnityEngine.UIElements;

    [UxmlElement]
    public partial class StyledLabel : LocalizedLabel
    {
        private StyleEntry _labelType;
        
        /// <summary>
        /// The parameterless constructor is what UXML uses to create the element, and it defaults
        /// to the plain variant.
        /// </summary>
        public StyledLabel() : this(Style_Label.Plain) { }

        public StyledLabel(StyleEntry labelType)
        {
            this.AddClass(Style_Label.LabelRoot);
            // Assigns through the property setter so the variant class is added exactly as it
            // would be when set from UXML.
            LabelType = labelType.Class;
        }

        [UxmlAttribute]
        public string LabelType
        {
            get => _labelType?.Class ?? string.Empty;
            set
            {
                // Removes the previous variant class first, so switching variants never leaves two
                // variant classes on the element.
                if (_labelType != null)
                {
                    this.RemoveClass(_labelType);
                }

                // An empty string clears the variant: no class is added, and the getter then
                // returns an empty string.
                _labelType = value != string.Empty ? new StyleEntry { Class = value} : null;
                
                if (_labelType != null)
                {
                    this.AddClass(_labelType);
                }
            }
        }
    }

    public class StyledLabelH1 : StyledLabel
    {
        public StyledLabelH1() : base(Style_Label.H1) { }
    }

    public class StyledLabelH2 : StyledLabel
    {
        public StyledLabelH2() : base(Style_Label.H2) { }
    }

    public class StyledLabelH3 : StyledLabel
    {
        public StyledLabelH3() : base(Style_Label.H3) { }
    }

    public class StyledLabelH4 : StyledLabel
    {
        public StyledLabelH4() : base(Style_Label.H4) { }
    }

    public class StyledLabelPlain : StyledLabel
    {
        public StyledLabelPlain() : base(Style_Label.Plain) { }
    }

    public class StyledLabelFinePrint : StyledLabel
    {
        public StyledLabelFinePrint() : base(Style_Label.FinePrint) { }
    }
}
