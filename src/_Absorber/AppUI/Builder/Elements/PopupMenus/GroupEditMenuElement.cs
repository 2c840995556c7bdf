/*
 * Lays out a group editing form inside an OK/Cancel popup. It holds name, description and
 * coordinate fields, then a labelled list view for the group's items, a symbol composite, and a
 * yes/no dropdown for showing affiliation. Each input is a public read-only field, so outside code
 * fills and reads them. This class only builds, styles and labels the inputs. Two dividers mark
 * off the list and symbol block from the fields around it.
 */
using _Absorber.AppUI.Builder.Elements.CompoundComponents;
using _Absorber.AppUI.Builder.Elements.CompoundComponents.Header;
using _Absorber.AppUI.Builder.Elements.Fields;
using _Absorber.AppUI.Builder.Elements.Locale;
using _Absorber.AppUI.Builder.Elements.Visual;
using _Absorber.AppUI.Components.Feedbacks.Label;
using _Absorber.AppUI.Utility.Element;
using _Absorber.AppUI.Components.Field.CompositeFields.SymbolComposite;
using _Absorber.AppUI.Components.Field.PresetFields;
using _Absorber.AppUI.Components.Field.Control.Text.DropdownInput;
using UnityEngine.Localization;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.PopupMenus
{
    [UxmlElement]
    public partial class GroupEditMenuElement: GenericOkCancelPopupMenu<GenericHeader>
    {
        public readonly LocalizedTextField NameField;
        public readonly MediumTextField DescriptionField;
        public readonly CoordinateElement CoordinateField;
        public readonly ListView LocatableList;
        public readonly SymbolComposite SymbolComposite;
        public readonly GenericDropdown<bool> ShowAffinityDropdown;

        public GroupEditMenuElement() : base(Locale_Titles.Group)
        {
            this.AddClass(Style_GroupEdit.GroupEditRoot);
            // NameField is the only field here marked as the default focus target.
            NameField = new LocalizedTextField().AddClass(Style_Field.Row).IsDefaultFocus();
            DescriptionField = new MediumTextField().AddClass(Style_Field.Row);
            CoordinateField = new CoordinateElement().AddClass(Style_Field.Row);
            var divider = new DividerElement();
            // The label and list share one container that carries the field-root and row classes,
            // so the pair is styled like the single-control fields above it.
            var fieldContainer = new VisualElement()
                .SetName("group-list-container")
                .AddClass(
                    Style_GroupEdit.ListField,
                    Style_Field.FieldRoot,
                    Style_Field.Row);
            var listFieldLabel = new StyledLabelH4().AddClass(Style_Field.Label);
            // FixedHeight virtualization needs every row to be the same height, and
            // fixedItemHeight supplies that as 20 pixels.
            LocatableList = new ListView
            {
                fixedItemHeight = 20,
                virtualizationMethod = CollectionVirtualizationMethod.FixedHeight
            }.AddClass(Style_Field.Control, Style_Control.ControlRoot, Style_Text.TextControlRoot, Style_ItemList.ItemListRoot);
            SymbolComposite = new SymbolComposite();
            var divider2 = new DividerElement();
            ShowAffinityDropdown = LocalizedDropdownPresets.YesNoDropdown(Locale_Labels.ShowAffiliation).AddClass(Style_Field.Row);
            fieldContainer.AddChildren(listFieldLabel, LocatableList);
            // The order of this list sets the top-to-bottom order in the body: name, description,
            // location, divider, item list, symbol, divider, affiliation dropdown.
            Body.AddChildren(NameField, DescriptionField, CoordinateField, divider, fieldContainer, SymbolComposite, divider2, ShowAffinityDropdown);
            NameField.LocalizedText = Locale_Labels.CallSign;
            DescriptionField.LocalizedText = Locale_Labels.Description;
            CoordinateField.LocalizedText = Locale_Labels.Location;
            listFieldLabel.LocalizedText = Locale_Labels.GroupItems;
        }
    }
}
