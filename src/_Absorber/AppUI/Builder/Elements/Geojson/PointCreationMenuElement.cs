/*
 * Builds the menu for creating a GeoJSON point. The shared header gets the point icon and title,
 * and the body receives, in order, a coordinate input, a divider, a label-scale slider and color
 * and opacity sliders, each with a localized label. The inputs are exposed as readonly fields so
 * other code can read and wire them, and a lazily created logger is reset at subsystem
 * registration once it has been used.
 */
using System;
using _Absorber.AppUI.Utility;
using _Absorber.AppUI.Builder.Elements.CompoundComponents;
using _Absorber.AppUI.Builder.Elements.Locale;
using _Absorber.AppUI.Builder.Elements.Visual;
using _Absorber.Core.Extensions.Logging;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
using UnityEngine.UIElements;
using UnityEngine.Localization;
using JetBrains.Annotations;
using _Absorber.AppUI.Utility.Element;

namespace _Absorber.AppUI.Builder.Elements.Geojson
{
    [AbsLog]
    [UxmlElement]
    [UsedImplicitly]
    public class PointCreationMenuElement : FeatureCreationMenuBaseElement
    {
        /// <summary>
        /// Public readonly so callers can attach handlers and read values; the instances are fixed
        /// in the constructor.
        /// </summary>
        public readonly CoordinateElement CoordinateInput;
        public readonly LocalizedSlider  LabelScaleSlider;
        public readonly LocalizedColorSliders ColorSliders;

        public PointCreationMenuElement()
        {
            this.AddClass(Style_Point.PointRoot);
            Header.HeaderType = Sprite_GeoJSON.GeojsonPoint;
            Header.LocalizedText = Locale_Titles.CreatePoint;

            CoordinateInput = new CoordinateElement().AddClass(Style_Field.Row);

            DividerElement divider = new DividerElement();

            LabelScaleSlider = new LocalizedSlider().AddClass(Style_Field.Row);
            ColorSliders = new LocalizedColorSliders(Style_Field.Row);

            CoordinateInput.SetName(nameof(CoordinateInput));
            LabelScaleSlider.SetName(nameof(LabelScaleSlider));
            // The color sliders are named BackgroundColorSliders rather than after the field, so
            // lookups by name must use that string.
            ColorSliders.SetName("BackgroundColorSliders");

            Body.AddChildren(CoordinateInput, divider, LabelScaleSlider, ColorSliders);

            CoordinateInput.LocalizedText = Locale_Labels.Location;
            LabelScaleSlider.LocalizedText = Locale_Labels.Scale;
            ColorSliders.ColorSliderLocalizedString = Locale_Labels.Color;
            ColorSliders.OpacitySliderLocalizedString = Locale_Labels.Opacity;
        }

        private static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// Static fields can survive between play sessions when domain reload is off, so a logger
        /// that was already created is replaced by a fresh lazy that fetches a new one on first
        /// use.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Only reload if the logger was used already
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<PointCreationMenuElement>());
            }
        }

        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<PointCreationMenuElement>());

        [Serializable]
        [AbsLog]
        [UsedImplicitly]
        public new class UxmlSerializedData : VisualElement.UxmlSerializedData
        {
            /// <summary>
            /// Only supplies construction from UXML; the element declares no UXML attributes.
            /// </summary>
            public override object CreateInstance() => new PointCreationMenuElement();
        }
    }
}
