/*
 * Builds the popup for saving a favorite place: a name text field and a coordinate input in the
 * body, a header titled with the favorite menu title, and an OK/Cancel footer whose buttons read
 * Apply and Cancel. Both inputs are public readonly fields, and other code reads the entered
 * values from them.
 */
using _Absorber.AppUI.Builder.Elements.CompoundComponents;
using _Absorber.AppUI.Builder.Elements.CompoundComponents.Footer;
using _Absorber.AppUI.Builder.Elements.CompoundComponents.Header;
using _Absorber.AppUI.Builder.Elements.Locale;
using _Absorber.AppUI.Builder.Elements.Visual;
using _Absorber.AppUI.Utility.Element;
using _Absorber.Core.Extensions.Logging;
using Microsoft.Extensions.Logging;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.PopupMenus
{
    [AbsLog]
    [UxmlElement]
    public partial class AddFavoriteMenuElement : GenericPopupMenu<GenericHeader, OkCancelButtonGroupElement>
    {
        public readonly LocalizedTextField LocationName;
        public readonly CoordinateElement CoordinateInput;

        public AddFavoriteMenuElement()
        {
            this.AddClass(Style_FavoriteEdit.FavoriteEditRoot);

            LocationName = new LocalizedTextField().AddClass(Style_Field.Row).IsDefaultFocus();
            CoordinateInput = new CoordinateElement().AddClass(Style_Field.Row);

            Header.LocalizedText = Locale_MenuTitles.Favorite;
            LocationName.LocalizedText = Locale_Labels.Name;

            // Children are laid out in this order, so the name sits above the coordinates.
            Body.AddChildren(LocationName, CoordinateInput);

            Footer.OkButtonLocalizedText = Locale_Buttons.Apply;
            Footer.CancelButtonLocalizedText = Locale_Buttons.Cancel;
        }
    }
}
