/*
 * Abstract popup that feature-creation forms build on. Its constructor tags the root with the
 * GeoJSON style and creates a layer dropdown, a layer-name text field and a description field.
 * Each field gets the row style and a localized caption, and the three are appended to Body in
 * that order. The footer's OK and Cancel buttons get localized captions too. A subclass
 * constructor runs after this one, so anything it adds to Body follows these three fields.
 */
using _Absorber.AppUI.Builder.Elements.CompoundComponents;
using _Absorber.AppUI.Builder.Elements.CompoundComponents.Footer;
using _Absorber.AppUI.Builder.Elements.Fields;
using _Absorber.AppUI.Builder.Elements.Locale;
using _Absorber.AppUI.Utility.Element;
using _Absorber.Core.Extensions.Logging;
using Microsoft.Extensions.Logging;

namespace _Absorber.AppUI.Builder.Elements.Geojson
{
    [AbsLog("")]
    public abstract partial class FeatureCreationMenuBaseElement : GenericPopupMenu<FeatureCreationHeaderElement, OkCancelButtonGroupElement>
    {
        public readonly MediumTextField        DescriptionField;
        public readonly LocalizedDropdownField LayerDropdown;
        public readonly LocalizedTextField     LayerName;

        protected FeatureCreationMenuBaseElement()
        {
            this.AddClass(Style_Geojson.GeojsonRoot);

            LayerDropdown = new LocalizedDropdownField().AddClass(Style_Field.Row);
            // The layer-name field is the one marked as the default focus target.
            LayerName     = new LocalizedTextField().AddClass(Style_Field.Row).IsDefaultFocus();
            DescriptionField    = new MediumTextField().AddClass(Style_Field.Row);

            LayerDropdown.LocalizedText   = Locale_Titles.Layers;
            LayerName.LocalizedText       = Locale_Titles.Name;
            DescriptionField.LocalizedText = Locale_Labels.Description;

            Footer.OkButtonLocalizedText     = Locale_Buttons.Ok;
            Footer.CancelButtonLocalizedText = Locale_Buttons.Cancel;

            // Only the dropdown, the name field and the footer get fixed element names here; the
            // description field is left unnamed.
            LayerDropdown.SetName("LayerDropdownField");
            LayerName.SetName("LayerNameInputField");

            Body.AddChildren(LayerDropdown, LayerName, DescriptionField);
            Footer.SetName("ApplyCancelButtonGroup");
        }
    }
}
