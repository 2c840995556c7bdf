/*
 * Builds the popup for editing a camera: name, description, location and video URI fields, a
 * divider, then a camera settings composite, under a header titled with the camera title and above
 * an OK/Cancel footer from the base class. The fields are public readonly, so other code fills and
 * reads them.
 */
using _Absorber.AppUI.Builder.Elements.CompoundComponents;
using _Absorber.AppUI.Builder.Elements.CompoundComponents.Header;
using _Absorber.AppUI.Builder.Elements.Fields;
using _Absorber.AppUI.Builder.Elements.Locale;
using _Absorber.AppUI.Builder.Elements.Visual;
using _Absorber.AppUI.Components.Field.CompositeFields.CameraSettingsComposite;
using _Absorber.AppUI.Utility.Element;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.PopupMenus
{
    [UxmlElement]
    public partial class CameraEditMenuElement : GenericOkCancelPopupMenu<GenericHeader>
    {
        public readonly LocalizedTextField NameField;
        public readonly MediumTextField DescriptionField;
        public readonly CoordinateElement CoordinateField;
        public readonly LocalizedTextField VideoUriField;
        /// <summary>
        /// Holds the camera-specific settings; it is added to the body but receives no label here.
        /// </summary>
        public readonly CameraSettingsComposite CameraSettingsComposite;

        public CameraEditMenuElement() : base(Locale_Titles.Camera)
        {
            this.AddClass(Style_CameraEdit.CameraEditRoot);

            NameField = new LocalizedTextField()
                        .AddClass(Style_Field.Row)
                        .IsDefaultFocus();

            DescriptionField = new MediumTextField().AddClass(Style_Field.Row);
            CoordinateField = new CoordinateElement().AddClass(Style_Field.Row);
            VideoUriField = new LocalizedTextField().AddClass(Style_Field.Row);
            var divider = new DividerElement();
            CameraSettingsComposite = new CameraSettingsComposite();

            // Order sets the layout top to bottom, with the divider splitting the descriptive
            // fields from the camera settings.
            Body.AddChildren(NameField, DescriptionField, CoordinateField, VideoUriField, divider, CameraSettingsComposite);

            NameField.LocalizedText = Locale_Labels.Name;
            DescriptionField.LocalizedText = Locale_Labels.Description;
            CoordinateField.LocalizedText = Locale_Labels.Location;
            VideoUriField.LocalizedText = Locale_Labels.VideoURI;
        }
    }
}
