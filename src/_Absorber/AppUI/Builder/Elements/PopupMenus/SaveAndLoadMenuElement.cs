/*
 * Builds a save/load popup with a dropdown of mission names, an info field for the last edit date,
 * and three footer buttons: save, load and delete. CurrentSave reads the dropdown's selected
 * value, and UpdateDate rewrites the date field's text. Click handling belongs to the code that
 * holds the public button fields.
 */
using JetBrains.Annotations;
using _Absorber.AppUI.Builder.Elements.CompoundComponents;
using _Absorber.AppUI.Builder.Elements.CompoundComponents.Header;
using _Absorber.AppUI.Builder.Elements.Locale;
using _Absorber.AppUI.Components.Popup.Footers.ActionsFooter;
using _Absorber.AppUI.Utility.Element;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.PopupMenus
{
    [UxmlElement]
    [UsedImplicitly]
    public partial class SaveAndLoadMenuElement : GenericPopupMenu<GenericHeader, DynamicButtonsFooter>
    {
        public readonly LocalizedDropdownField MissionsDropdown;
        public readonly LocalizedInfoField LastEditDateField;
        public readonly LocalizedButton SaveButton;
        public readonly LocalizedButton LoadButton;
        public readonly LocalizedButton DeleteButton;
        
        public string CurrentSave => MissionsDropdown.value;

        public SaveAndLoadMenuElement() : base(Locale_MenuTitles.SaveLoad)
        {
            this.AddClass(Style_SaveEdit.SaveEditRoot);
            MissionsDropdown = new LocalizedDropdownField().AddClass(Style_Field.Row);
            MissionsDropdown.LocalizedText = Locale_Labels.Name;
            LastEditDateField = new LocalizedInfoField().AddClass(Style_Field.Row);
            LastEditDateField.LocalizedLabel = Locale_Labels.Date;
            this.AddChildren(MissionsDropdown, LastEditDateField);
            // Buttons are inserted in the order save, load, delete. Delete uses the Cancel button
            // type, and the other two use Confirm.
            SaveButton = Footer.InsertButton("SaveButton", LocalizedButtonType.Confirm, Locale_Buttons.Save, Style_SaveEdit.Save);
            LoadButton = Footer.InsertButton("LoadButton", LocalizedButtonType.Confirm, Locale_Buttons.Load, Style_SaveEdit.Load);
            DeleteButton = Footer.InsertButton("DeleteButton", LocalizedButtonType.Cancel, Locale_Buttons.Delete, Style_SaveEdit.Delete);
        }
        
        public void UpdateDate(string newDate)
        {
            // The date string is passed unchanged as an argument to the localized dynamic label,
            // so any formatting must happen before this call.
            LastEditDateField.LocalizedValue = Locale_Labels.DynamicLabel.WithArguments(newDate);
        }
    }
}
