/*
 * Drives a group edit popup that lists the locatables in a grouping. OnSerialize finds the
 * GroupEditMenuElement, throwing if it is absent, and installs the list's item factory and binder.
 * SetGrouping then points the list at the grouping's binding source, and each row shows a label
 * built from a locatable's name. Bind and Unbind attach and detach the header close and footer
 * buttons, which raise CancelEdit or FinalizeEdit. The properties read and write the form fields
 * without notify and fall back to empty or default values once Unbind has cleared the element.
 */
using System;
using _Absorber.AppUI.Builder.Elements.Locale;
using _Absorber.AppUI.Builder.Elements.PopupMenus;
using _Absorber.AppUI.Components.Feedbacks.Label;
using _Absorber.AppUI.Utility;
using _Absorber.AppUI.Utility.Element;
using _Absorber.Core.Network.MapLocatable;
using _Absorber.Core.Network.Primatives;
using _Absorber.Infrastructure.MapLocatables.Grouping;
using Ulink.Runtime;
using UnityEngine;
using UnityEngine.UIElements;
using ZLinq;

namespace _Absorber.AppUI.Controllers.Popup.MenuPopup
{

    public class GroupEditMenuController : IUlinkController
    {
        private GroupEditMenuElement _menu;
        private LocatableGrouping _grouping;

        public event Action CancelEdit;
        public event Action FinalizeEdit;

        public string LocatableName
        {
            get => _menu?.NameField.value ?? string.Empty;
            set => _menu?.NameField.SetValueWithoutNotify(value);
        }

        public Components.Field.CompositeFields.SymbolComposite.SymbolCompositeData Symbol
        {
            get => _menu?.SymbolComposite.value ?? default;
            set => _menu?.SymbolComposite.SetValueWithoutNotify(value);
        }

        public NetworkLocation Location
        {
            get => _menu?.CoordinateField.value ?? default;
            set => _menu?.CoordinateField.SetValueWithoutNotify(value);
        }

        public string Description
        {
            get => _menu?.DescriptionField.value ?? string.Empty;
            set => _menu?.DescriptionField.SetValueWithoutNotify(value);
        }

        public void OnSerialize(VisualElement element)
        {
            _menu = element.Q<GroupEditMenuElement>();
            if (_menu is null)
                throw new MissingVisualElement(typeof(GroupEditMenuElement));
            // Set here rather than in Bind, so rows are built and filled the same way on every
            // Bind until OnSerialize runs again.
            _menu.LocatableList.bindItem = BindLocatableItem;
            _menu.LocatableList.makeItem = MakeLocatableItem;
        }

        public void Bind()
        {
            _menu.Header.OnCloseButtonClicked += CancelEditAction;
            _menu.Footer.CancelButton.clicked += CancelEditAction;
            _menu.Footer.OkButton.clicked += FinalizeEditAction;
        }

        public void Unbind()
        {
            if (_menu is null)
                return;
            _menu.Header.OnCloseButtonClicked -= CancelEditAction;
            _menu.Footer.CancelButton.clicked -= CancelEditAction;
            _menu.Footer.OkButton.clicked -= FinalizeEditAction;
            _menu = null;
        }

        /// <summary>
        /// Does nothing before OnSerialize or after Unbind; otherwise the list shows the grouping's
        /// BindingSource, whose entries BindLocatableItem reads.
        /// </summary>
        public void SetGrouping(LocatableGrouping grouping)
        {
            if (_menu is null)
                return;
            _menu.LocatableList.itemsSource = grouping.GroupingBridge.BindingSource;
        }

        public bool RuntimeOnly { get; } = false;

        private void CancelEditAction()
        {
            CancelEdit?.Invoke();
        }

        private void FinalizeEditAction()
        {
            FinalizeEdit?.Invoke();
        }

        private VisualElement MakeLocatableItem()
        {
            var label = new StyledLabelPlain();
            //Unable to use label styling because the internal label element has a flex that cannot be overridden.
            label.AddClass(Style_GroupEdit.Item, Style_ItemList.Item);
            return label;
        }

        private void BindLocatableItem(VisualElement element, int index)
        {
            // Rows that are not LocalizedLabel elements, and calls made after Unbind has cleared
            // _menu, are left untouched.
            if (element is not LocalizedLabel label || _menu is null)
                return;
            // Entries are expected to be MapLocatableSaveState values with serialized properties;
            // a null properties value is handled by the check below.
            var locatable = (MapLocatableSaveState)_menu.LocatableList.itemsSource[index];
            var properties = (MapLocatablePropertiesSerialized)locatable.properties;
            // The name property wins when it is present with a non-null Name; otherwise, for
            // example when the properties carry no name property, locatableName is shown through
            // the same GroupItemName format.
            if (properties is not null && properties.TryGetValueOfProperty<MapLocatableNameProperty>(out var nameProperty) && nameProperty.Name is not null)
            {
                label.LocalizedText = Locale_Labels.GroupItemName.WithArguments(nameProperty.Name);
            }
            else
            {
                label.LocalizedText = Locale_Labels.GroupItemName.WithArguments(locatable.locatableName.ToString());
            }
        }
    }
}
