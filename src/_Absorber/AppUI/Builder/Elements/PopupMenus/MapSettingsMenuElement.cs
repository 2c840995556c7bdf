/*
 * Builds a map settings panel with five localized dropdowns (raster, elevation, coordinate system,
 * geographic units, unit system) and a close icon button. Each is a public read-only field for
 * outside code to fill with options and handle. A divider separates the raster and elevation pair
 * from the three coordinate and unit dropdowns. A static logger is created lazily and reset at
 * subsystem registration. The nested serialized-data class lets UXML instantiate the element.
 */
using _Absorber.AppUI.Builder.Elements.Buttons;
using _Absorber.AppUI.Builder.Elements.Locale;
using _Absorber.AppUI.Builder.Elements.Visual;
using _Absorber.AppUI.Utility.Element;
using _Absorber.Core.Extensions.Logging;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using System;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.PopupMenus
{
    [UxmlElement, AbsLog]
    public class MapSettingsMenuElement : VisualElement
    {
        private static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// Lazy defers creating the logger until Logger is first read.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<MapSettingsMenuElement>);

        /// <summary>
        /// Runs at the start of each play session. Static fields keep their values between sessions
        /// when domain reload is off, so a logger that was already created is replaced by a fresh
        /// Lazy.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated) _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<MapSettingsMenuElement>);
        }

        public readonly IconButton CloseButton;
        public readonly LocalizedDropdownField RasterDropdown;
        public readonly LocalizedDropdownField ElevationDropdown;
        public readonly LocalizedDropdownField CoordinateSystemDropdown;
        public readonly LocalizedDropdownField GeographicUnitsDropdown;
        public readonly LocalizedDropdownField UnitSystemDropdown;
        
        public MapSettingsMenuElement()
        {
            this.AddClass(Style_MapSettingsMenu.MapSettingsMenuRoot);
            CloseButton = new IconButton().AddClass(Style_MapSettingsMenu.CloseButton);
            RasterDropdown = new LocalizedDropdownField().AddClass(Style_Field.Column);
            ElevationDropdown = new LocalizedDropdownField().AddClass(Style_Field.Column);
            CoordinateSystemDropdown = new LocalizedDropdownField().AddClass(Style_Field.Column);
            GeographicUnitsDropdown = new LocalizedDropdownField().AddClass(Style_Field.Column);
            UnitSystemDropdown = new LocalizedDropdownField().AddClass(Style_Field.Column);
            RasterDropdown.LocalizedText = Locale_Labels.Raster;
            ElevationDropdown.LocalizedText = Locale_Labels.Elevation;
            CoordinateSystemDropdown.LocalizedText = Locale_Labels.CoordinateSystem;
            GeographicUnitsDropdown.LocalizedText = Locale_Labels.GeographicUnits;
            UnitSystemDropdown.LocalizedText = Locale_Labels.UnitSystem;
            // Children appear in this order, so the close button comes after all the dropdowns.
            this.AddChildren(RasterDropdown, ElevationDropdown, new DividerElement(), CoordinateSystemDropdown, GeographicUnitsDropdown, UnitSystemDropdown, CloseButton);
        }

        [Serializable, AbsLog]
        public new class UxmlSerializedData : VisualElement.UxmlSerializedData
        {
            public override object CreateInstance() => new MapSettingsMenuElement();
        }
    }
}
