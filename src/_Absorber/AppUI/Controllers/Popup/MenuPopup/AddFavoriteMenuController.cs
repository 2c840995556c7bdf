/*
 * Backs a popup menu that collects a name and coordinates for a favorite location. OnSerialize
 * finds the menu element. Bind fills its name and coordinate fields from the stored location and
 * hooks the buttons, and Unbind detaches them. The name is copied into the stored location as the
 * user types, but the coordinates are read from the input only when Location is read. The Close,
 * Cancel and OK buttons just raise CancelMenu or ApplyMenu for the caller to handle.
 */
using System;
using _Absorber.AppUI.Builder.Elements.PopupMenus;
using _Absorber.AppUI.Utility;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network.Primatives;
using Microsoft.Extensions.Logging;
using Ulink.Runtime;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Controllers.Popup.MenuPopup
{
    /// <summary>
    /// Menu controller for adding favorite locations.
    /// </summary>
    [AbsLog]
    public class AddFavoriteMenuController : IUlinkController
    {
        private static ILogger Logger => _loggerLazy.Value;
        /// <summary>
        /// The startup hook below recreates this when it has already been created, so a logger
        /// built in an earlier play session is not reused when static state survives between
        /// sessions.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<AddFavoriteMenuController>());
        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<AddFavoriteMenuController>());
        }

        public bool RuntimeOnly { get; } = true;

        public event Action CancelMenu;
        public event Action ApplyMenu;

        private AddFavoriteMenuElement _element;
        private NamedLocation _location;
        public NamedLocation Location
        {
            // Returns a copy of the stored location whose latitude and longitude come from the
            // coordinate input at read time; when no element is bound, both become 0. The name
            // comes from the stored value, which OnLocationNameChanged keeps current.
            get => _location with
            {
                Longitude = _element?.CoordinateInput.value.Longitude ?? 0,
                Latitude = _element?.CoordinateInput.value.Latitude ?? 0
            };
            set => _location = value;
        }
        public void OnSerialize(VisualElement element)
        {
            _element = element.Q<AddFavoriteMenuElement>();
            if (_element is null) throw new MissingVisualElement("No menu");
        }

        public void Bind()
        {
            if (_element is null) return;
            _element.Header.OnCloseButtonClicked += OnClose;
            _element.Footer.CancelButton.clicked += OnClose;
            _element.Footer.OkButton.clicked += OnApply;

            _element.LocationName.RegisterValueChangedCallback(OnLocationNameChanged);
            // Both fields are filled without notify, so setting the initial name does not run
            // OnLocationNameChanged.
            _element.LocationName.SetValueWithoutNotify(_location.Name.ToString());
            _element.CoordinateInput.SetValueWithoutNotify(ToNetworkLocation(_location));
        }

        public void Unbind()
        {
            if (_element is null) return;
            _element.Header.OnCloseButtonClicked -= OnClose;
            _element.Footer.CancelButton.clicked -= OnClose;
            _element.Footer.OkButton.clicked -= OnApply;

            _element.LocationName.UnregisterValueChangedCallback(OnLocationNameChanged);
        }

        private static NetworkLocation ToNetworkLocation(NamedLocation location) =>
            new()
            {
                Latitude = location.Latitude,
                Longitude = location.Longitude,
                Altitude = 0 // Vessels are all based off surface.
            };
        private void OnLocationNameChanged(ChangeEvent<string> evt)
        {
            _location.Name = evt.newValue;
        }

        private void OnClose() => CancelMenu?.Invoke();
        private void OnApply() => ApplyMenu?.Invoke();

    }
}
