/*
 * Drives a map-settings popup from an IconButton. OnSerialize captures the button, Bind finds the
 * enclosing PopupContainer and subscribes to clicks and to AttributionManager state changes, and
 * Unbind reverses those steps and disposes any open popup. Each click either closes the open menu
 * or builds a fresh MapSettingsMenuElement, with controllers for its layer dropdowns, and opens it
 * at the button. While a menu is open, its raster dropdown is enabled only when the attribution
 * state is false.
 */
using System;
using System.Collections.Generic;
using _Absorber.AppUI.Builder.Elements.Buttons;
using _Absorber.AppUI.Builder.Elements.PopupMenus;
using _Absorber.AppUI.Components.Popup.PopupContainer;
using _Absorber.AppUI.Controllers.Popup.MenuPopup.SubControllers;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.Network.Maps.Layers;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UIElements;
using Ulink.Runtime;
using ZLogger;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.AppUI.Components.Composite.MainView.MapView.Controllers
{
    [AbsLog]
    [UsedImplicitly]
    public class MapSettingsController : IUlinkController
    {
        #region Logging
        /// <summary>
        /// Static fields can outlive a play session when Unity skips domain reload. This runs at
        /// subsystem registration and, only if a logger was already created, swaps in a new Lazy so
        /// the next Logger access builds it again.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if(!_loggerLazy.IsValueCreated)
                return;
            _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<MapSettingsController>());
        }
        static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<MapSettingsController>());
        static ILogger Logger => _loggerLazy.Value;
        #endregion

        PopupContainer _popupContainer;
        IconButton _button;

        /// <summary>
        /// Null means no menu is open. It is set when a popup opens and cleared by the OnClosed
        /// handler or by Unbind.
        /// </summary>
        PopupHandle<MapSettingsMenuElement> _menuHandle;
        public bool RuntimeOnly => false;

        public void OnSerialize(VisualElement element)
        {
            if (element is IconButton iconButton)
            {
                _button = iconButton;
                return;
            }

             Logger.ZLogError($"Attempted to attach controller to a mismatched element - please make sure it is attached to an IconButton");
        }

       
        public void Bind()
        {
            // If OnSerialize received a non-IconButton, _button stays null and both Bind and
            // Unbind do nothing, so subscriptions stay paired.
            if (_button is null)
                return;

            _popupContainer = PopupContainer.GetParentPopupContainer(_button);
            _button.clicked += OnButtonClicked;
            AttributionManager.Instance.StateChanged += OnLayerStateChanged;
        }

        public void Unbind()
        {
            if (_button is null)
                return;
            
            _button.clicked -= OnButtonClicked;
            AttributionManager.Instance.StateChanged -= OnLayerStateChanged;
           
            _menuHandle?.Dispose();
            _menuHandle = null;
            _popupContainer = null;
            
        }
      
        void OnButtonClicked()
        {
            // A second click acts as a toggle. It only asks the popup to close and leaves clearing
            // _menuHandle to the OnClosed handler registered below.
            if (_menuHandle is not null)
            {
                _menuHandle.ClosePopup();
                return;
            }

            if (_popupContainer is null)
                return;
            
            var visual = InitializeMenu();
            _menuHandle = _popupContainer.CreateHandle(visual);
            if (_menuHandle is not null)
            {
                _menuHandle.OnClosed += (handle, _) =>
                {
                    // The identity check stops a close event from an earlier handle from clearing
                    // a newer one.
                    if (ReferenceEquals(_menuHandle, handle))
                        _menuHandle = null;
                };

                _menuHandle.OpenPopup(_button?.worldBound ?? default, true);
                // Applies the current coverage state right after opening, because
                // SetRasterDropdownState drops state changes that arrive while no menu exists.
                SetRasterDropdownState(!AttributionManager.Instance.IsWorldCoverageEnabled);
            }
        }

        void OnLayerStateChanged(bool state)
        {
            SetRasterDropdownState(!state);
        }

        void SetRasterDropdownState(bool isEnabled)
        {
            _menuHandle?.HandleVisual.RasterDropdown.SetEnabled(isEnabled);
        }


        MapSettingsMenuElement InitializeMenu()
        {
            var visual = new MapSettingsMenuElement();

            var rasterController = new TextureLayerDropdownController(AbsorberNetworkSingleton<TextureServicesNetworkManager>.Instance);
            rasterController.Initialize(visual.RasterDropdown);
            // userData keeps a reference from each dropdown element to its controller for as long
            // as the menu exists.
            visual.RasterDropdown.userData = rasterController;
            
            var elevationController = new ElevationLayerDropdownController(AbsorberNetworkSingleton<ElevationServicesNetworkManager>.Instance);
            elevationController.Initialize(visual.ElevationDropdown);
            visual.ElevationDropdown.userData = elevationController;
            
            // Each of the three display-setting dropdowns offers one fixed choice, preselected at
            // index 0.
            visual.CoordinateSystemDropdown.choices = new List<string>() { "ESPG:4326" };
            visual.CoordinateSystemDropdown.index = 0;
            visual.GeographicUnitsDropdown.choices = new List<string>() { "Decimal Degrees" };
            visual.GeographicUnitsDropdown.index = 0;
            visual.UnitSystemDropdown.choices = new List<string>() { "Metric" };
            visual.UnitSystemDropdown.index = 0; 
            
            visual.CloseButton.clicked += OnClose;
            return visual;
        }

        void OnClose()
        {
            _menuHandle?.ClosePopup();
        }
    }
}
