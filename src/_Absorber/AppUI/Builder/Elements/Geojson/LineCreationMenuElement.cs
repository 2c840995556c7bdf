/*
 * Line-creation popup. It keeps the inherited layer, name and description fields and sets the
 * header to the line sprite entry and the create-line title. It then appends a show-label toggle,
 * a divider, a flow-animation toggle, a width slider, color and opacity sliders, a second divider
 * and a length info field. Each of these gets the row style and a localized caption.
 */
using _Absorber.AppUI.Builder.Elements.CompoundComponents;
using _Absorber.AppUI.Builder.Elements.Toggle;
using _Absorber.AppUI.Builder.Elements.Visual;
using _Absorber.AppUI.Utility.Element;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.Geojson
{
    [UxmlElement]
    public partial class LineCreationMenuElement : FeatureCreationMenuBaseElement
    {
        public readonly TextToggle               ShowLabelToggle;
        public readonly TextToggle               FlowAnimationToggle;
        public readonly Locale.LocalizedSlider   WidthSlider;
        public readonly LocalizedColorSliders    ColorSliders;
        public readonly Locale.LocalizedInfoField LengthField;

        public LineCreationMenuElement()
        {
            this.AddClass(Style_Line.LineRoot);

            // The HeaderType setter moves the header icon's class from any earlier entry to the
            // line entry.
            Header.HeaderType    = Sprite_GeoJSON.GeojsonLine;
            Header.LocalizedText = Locale_Titles.CreateLine;

            ShowLabelToggle = new TextToggle
            {
                LocalizedText = Locale_Labels.ShowName
            }.AddClass(Style_Field.Row);

            // The dividers are kept in locals because nothing outside the constructor refers to
            // them.
            var separator1 = new DividerElement();

            FlowAnimationToggle = new TextToggle
            {
                name          = "FlowDropdown",
                LocalizedText = Locale_Labels.Flowanimation
            }.AddClass(Style_Field.Row);

            WidthSlider  = new Locale.LocalizedSlider().AddClass(Style_Field.Row);
            ColorSliders = new LocalizedColorSliders(Style_Field.Row);

            var separator2 = new DividerElement();

            LengthField = new Locale.LocalizedInfoField().AddClass(Style_Field.Row);

            WidthSlider.SetName("WidthSlider");
            ColorSliders.SetName("LineColor");

            // Children are appended in display order, so this argument order is the visual order
            // in the menu.
            Body.AddChildren(ShowLabelToggle, separator1, FlowAnimationToggle, WidthSlider, ColorSliders, separator2, LengthField);

            // Captions are assigned after the elements join Body, while the base class sets its
            // captions before adding its fields.
            WidthSlider.LocalizedText              = Locale_Labels.Linewidth;
            ColorSliders.ColorSliderLocalizedString = Locale_Labels.Color;
            ColorSliders.OpacitySliderLocalizedString = Locale_Labels.Opacity;
            LengthField.LocalizedLabel             = Locale_Units.LengthLabel;
        }
    }
}
