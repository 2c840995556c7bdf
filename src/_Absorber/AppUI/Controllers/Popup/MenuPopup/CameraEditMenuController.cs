/*
 * Drives a camera edit popup: OnSerialize finds the CameraEditMenuElement under the given root and
 * throws if it is absent. Bind then wires the header close and footer buttons to the CancelEdit
 * and FinalizeEdit events, and the camera settings and coordinate fields to EditUpdated. The
 * public properties read and write the element's fields directly, setting values without notify so
 * that filling the form from code raises no EditUpdated. Unbind detaches these handlers, drops
 * every subscriber and forgets the element, after which getters return empty or default values and
 * setters do nothing.
 */
using System;
using _Absorber.AppUI.Builder.Elements.PopupMenus;
using _Absorber.AppUI.Components.Field.CompositeFields.CameraSettingsComposite;
using _Absorber.AppUI.Components.Field.Utils;
using _Absorber.AppUI.Utility;
using _Absorber.Core.Network.Primatives;
using Ulink.Runtime;
using UnityEngine;
using UnityEngine.UIElements;
using ZLinq;

namespace _Absorber.AppUI.Controllers.Popup.MenuPopup
{

    public class CameraEditMenuController : IUlinkController
    {
        private CameraEditMenuElement _menu;

        public event Action CancelEdit;
        public event Action EditUpdated;
        public event Action FinalizeEdit;

        public string LocatableName
        {
            get => _menu?.NameField.value ?? string.Empty;
            set => _menu?.NameField.SetValueWithoutNotify(value);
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

        public string VideoUri
        {
            get => _menu?.VideoUriField.value ?? string.Empty;
            set => _menu?.VideoUriField.SetValueWithoutNotify(value);
        }

        public CameraSettingsCompositeData CameraSettings
        {
            get => _menu?.CameraSettingsComposite.value ?? default;
            set => _menu?.CameraSettingsComposite.SetValueWithoutNotify(value);
        }

        public float Heading
        {
            get => _menu?.CameraSettingsComposite.value.Heading ?? 0;
            // Heading is changed on the value read from the composite, and the whole value is
            // written back, so the other camera settings keep their current values.
            set
            {
                if (_menu is null)
                    return;
                var cameraSettings = _menu.CameraSettingsComposite.value;
                cameraSettings.Heading = value;
                _menu.CameraSettingsComposite.SetValueWithoutNotify(cameraSettings);
            }
        }

        public void OnSerialize(VisualElement element)
        {
            _menu = element.Q<CameraEditMenuElement>();
            if (_menu is null)
                throw new MissingVisualElement(typeof(CameraEditMenuElement));
        }

        /// <summary>
        /// Needs OnSerialize first, since _menu is used here without a null check; calling Bind
        /// twice without Unbind adds each handler twice.
        /// </summary>
        public void Bind()
        {
            _menu.Header.OnCloseButtonClicked += CancelEditAction;
            _menu.Footer.CancelButton.clicked += CancelEditAction;
            _menu.Footer.OkButton.clicked += FinalizeEditAction;

            // When a new settings widget is added to the UI, bind it here so that it can send out events that call the
            // EditUpdatedAction that will notify subscribers of changes with the updated value
            _menu.CameraSettingsComposite.OnSettingsToggleUpdated += _menu.CameraSettingsComposite.SetVisible;
            _menu.CameraSettingsComposite.OnValueChanged += EditUpdatedAction;
            // Coordinate edits reach EditUpdated through OnLocationChanged, which takes the UI
            // Toolkit ChangeEvent rather than the composite's own change type.
            _menu.CoordinateField.RegisterValueChangedCallback(OnLocationChanged);
        }

        public void Unbind()
        {
            if (_menu is null)
                return;
            _menu.Header.OnCloseButtonClicked -= CancelEditAction;
            _menu.Footer.CancelButton.clicked -= CancelEditAction;
            _menu.Footer.OkButton.clicked -= FinalizeEditAction;
            _menu.CameraSettingsComposite.OnSettingsToggleUpdated -= _menu.CameraSettingsComposite.SetVisible;
            _menu.CameraSettingsComposite.OnValueChanged -= EditUpdatedAction;
            _menu.CoordinateField.UnregisterValueChangedCallback(OnLocationChanged);

            // Clearing the events here means callers must subscribe again after the next Bind.
            CancelEdit = null;
            FinalizeEdit = null;
            EditUpdated = null;
            _menu = null;
        }

        /// <summary>
        /// Reported as false, the same for every instance.
        /// </summary>
        public bool RuntimeOnly { get; } = false;

        private void CancelEditAction()
        {
            CancelEdit?.Invoke();
        }

        private void EditUpdatedAction(AbsValueFieldChange<CameraSettingsCompositeData> changeEvent)
        {
            // A change whose old and new values compare equal raises nothing, so only real edits
            // reach EditUpdated subscribers.
            if (changeEvent.OldValue == changeEvent.NewValue)
                return;
            EditUpdated?.Invoke();
        }

        private void OnLocationChanged(ChangeEvent<NetworkLocation> evt)
        {
            if (evt.previousValue == evt.newValue)
                return;
            EditUpdated?.Invoke();
        }

        private void FinalizeEditAction()
        {
            FinalizeEdit?.Invoke();
        }
    }
}
