/*
 * Builds the menu for creating a GeoJSON polygon. The shared header gets the polygon icon and
 * title. The body holds a show-name toggle, a divider, a height field and color and opacity
 * sliders, a second divider, then perimeter and area info fields. The controls are readonly public
 * fields for other code to wire and fill, and, as in the point menu, a lazily created logger is
 * rebuilt at subsystem registration only if it was already used.
 */
using System;
using _Absorber.AppUI.Utility;
using _Absorber.AppUI.Builder.Elements.CompoundComponents;
using _Absorber.AppUI.Builder.Elements.Locale;
using _Absorber.AppUI.Builder.Elements.Toggle;
using _Absorber.AppUI.Builder.Elements.Visual;
using _Absorber.Core.Extensions.Logging;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
using UnityEngine.UIElements;
using JetBrains.Annotations;
using _Absorber.AppUI.Utility.Element;

namespace _Absorber.AppUI.Builder.Elements.Geojson
{
    [AbsLog]
    [UxmlElement]
    [UsedImplicitly]
    public class PolygonCreationMenuElement : FeatureCreationMenuBaseElement
    {
        /// <summary>
        /// Exposed so callers can read the toggle and height and put values into the perimeter and
        /// area fields, which carry the perimeter and area unit labels.
        /// </summary>
        public readonly TextToggle ShowLabelToggle;
        public readonly LocalizedFloatField HeightInputField;
        public readonly LocalizedColorSliders ColorSliders;
        public readonly LocalizedInfoField PerimeterField;
        public readonly LocalizedInfoField AreaField;

        public PolygonCreationMenuElement()
        {
            this.AddClass(Style_Polygon.PolygonRoot);
            Header.HeaderType = Sprite_GeoJSON.GeojsonPolygon;
            Header.LocalizedText = Locale_Titles.CreatePolygon;

            // The toggle's text is set in its initializer before it joins the body, whereas the
            // other controls get their text after being added.
            ShowLabelToggle = new TextToggle
            {
                LocalizedText = Locale_Labels.ShowName
            }.AddClass(Style_Field.Row);

            DividerElement divider = new DividerElement();

            HeightInputField = new LocalizedFloatField().AddClass(Style_Field.Row);
            ColorSliders = new LocalizedColorSliders(Style_Field.Row);

            DividerElement divider2 = new DividerElement();

            PerimeterField = new LocalizedInfoField().AddClass(Style_Field.Row);
            AreaField = new LocalizedInfoField().AddClass(Style_Field.Row);

            // Only the height field and color sliders are named; the toggle and info fields are
            // left unnamed, so name lookups find just these two.
            HeightInputField.SetName(nameof(HeightInputField));
            ColorSliders.SetName("PolygonColorSliders");

            Body.AddChildren(ShowLabelToggle, divider, HeightInputField, ColorSliders, divider2, PerimeterField, AreaField);

            HeightInputField.LocalizedText = Locale_Labels.Height;
            ColorSliders.ColorSliderLocalizedString = Locale_Labels.Color;
            ColorSliders.OpacitySliderLocalizedString = Locale_Labels.Opacity;
            PerimeterField.LocalizedLabel = Locale_Units.PerimeterLabel;
            AreaField.LocalizedLabel = Locale_Units.AreaLabel;
        }

        private static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// A logger already created is replaced by a fresh lazy, so a new play session fetches its
        /// own logger instead of keeping one from a previous run.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Only reload if the logger was used already
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<PolygonCreationMenuElement>());
            }
        }

        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<PolygonCreationMenuElement>());

        [Serializable]
        [AbsLog]
        [UsedImplicitly]
        public new class UxmlSerializedData : VisualElement.UxmlSerializedData
        {
            /// <summary>
            /// Supports creation from UXML only; no attributes are serialized for this element.
            /// </summary>
            public override object CreateInstance() => new PolygonCreationMenuElement();
        }
    }
}
