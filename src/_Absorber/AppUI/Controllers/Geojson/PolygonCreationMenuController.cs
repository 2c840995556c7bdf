/*
 * Fills and wires the polygon editing menu for the feature held by the base class's edit tool.
 * LoadFeatureProperties copies height, colour, label visibility, perimeter and area into the menu
 * and registers change callbacks, and UnbindInternal removes the height and colour ones. Each edit
 * writes back to the tool's current feature or properties and calls UpdateFeatureProperties.
 * Height and colour edits are also stored as user preferences.
 */
using _Absorber.AppUI.Builder.Elements.Geojson;
using _Absorber.Core.Maps.Features.Network;
using UnityEngine;
using UnityEngine.UIElements;
using _Absorber.AppUI.Components.Property.UserPreference;
using _Absorber.Core.Maps.GeoJson.Core;
using _Absorber.Infrastructure.Maps.GeoJson.Utilities.Tools;
using System.Collections.Generic;
using System;

namespace _Absorber.AppUI.Controllers.Geojson
{
    /// <summary>
    /// Controller class used to manage polygon features through a <see cref="PolygonCreationMenuElement"/>
    /// </summary>
    public class PolygonCreationMenuController : FeatureCreationMenuBaseController<PolygonCreationMenuElement>
    {
        public const float DefaultHeightOffset = 0f;
        public static readonly Color DefaultColor = new Color32(26, 0, 255,255);
        
        public PolygonCreationMenuController(BaseFeatureObjectEditTool editTool, List<string> layerOptions) : base(editTool, layerOptions)
        {
        }
        

        protected override void InitializeInternal()
        {
            // The discard only evaluates the MenuElement getter; its value is not used here.
            _ = MenuElement;
        }

        protected override void LoadFeatureProperties()
        {
            if (MenuElement is null)
            {
                return;
            }
            // With no feature being edited, the height field starts at DefaultHeightOffset.
            MenuElement.HeightInputField.value = EditTool.CurrentFeature?.Geometry.SurfaceOffset ?? DefaultHeightOffset;
            MenuElement.HeightInputField.RegisterValueChangedCallback(OnHeightChanged);
            
            var colorProperty = EditTool.ColorProperty ?? default;
            // The sliders are filled and listened to only when the first colour is in use;
            // otherwise they keep their current colour.
            if (colorProperty.Color1Used)
            {
                MenuElement.ColorSliders.Color = colorProperty.Color1;
                MenuElement.ColorSliders.ColorChanged += OnPolyColorChanged;
            }

            // The sign of the name scale stores label visibility: the toggle is on only when a
            // name property exists and its scale is above zero.
            MenuElement.ShowLabelToggle.value = EditTool.NameProperty?.Scale > 0 == true;
            MenuElement.ShowLabelToggle.RegisterValueChangedCallback(OnShowNameChanged);

            var perimeter = EditTool.CurrentFeature?.CalculateGeometryLength();
            MenuElement.PerimeterField.LocalizedValue = perimeter == null
                ? Locale_Labels.Invalid 
                : Locale_Units.PerimeterValue.WithArguments($"{perimeter:F2}");
            var area = EditTool.CurrentFeature?.CalculateGeometryArea();
            // A missing feature or an area of -1 shows Invalid; otherwise the value prints with
            // two decimals, so 12.345 becomes 12.35.
            MenuElement.AreaField.LocalizedValue = area == null || area == -1 
                ? Locale_Labels.Invalid 
                : Locale_Units.AreaValue.WithArguments($"{area:F2}");;
        }

        private void OnScaleChanged(ChangeEvent<float> changeEvent)
        {
            Scale = changeEvent.newValue;
            OnNamePropertyUpdated();
        }

        private void OnHeightChanged(ChangeEvent<float> changeEvent)
        {
            // The preference is saved before the null check, so it is kept even when no feature is
            // being edited.
            UserPreferenceFloats.Instance.SetPreference(UserPreferenceFloatKey.PolygonHeight, changeEvent.newValue);
            if (EditTool.CurrentFeature == null)
            {
                return;
            }
            EditTool.CurrentFeature.SetSurfaceOffset(changeEvent.newValue);
            EditTool.UpdateFeatureProperties();
        }

        private void OnPolyColorChanged(Color color)
        {
            UserPreferenceColors.Instance.SetPreference(UserPreferenceColorKey.PolygonColor, color);
            OnColorPropertyUpdated(new DynamicFeatureColorProperty(color));
        }

        private void OnShowNameChanged(ChangeEvent<bool> evt)
        {
            // Events whose target differs from the current target come from child elements and are
            // ignored.
            if (MenuElement is null || evt.target != evt.currentTarget)
            {
                return;
            }

            var boolSign = evt.newValue ? 1 : -1;
            var nameProperty = EditTool.NameProperty.GetValueOrDefault();
            // The magnitude is kept and only the sign flips: 1.5 becomes -1.5 when the label is
            // hidden and 1.5 again when shown, while a scale of 0 stays 0.
            nameProperty.Scale = Math.Abs(nameProperty.Scale) * boolSign;
            EditTool.NameProperty = nameProperty;
            EditTool.UpdateFeatureProperties();
        }

        protected override void UnbindInternal()
        {
            if (MenuElement is null)
            {
                return;
            }
            MenuElement.HeightInputField.UnregisterValueChangedCallback(OnHeightChanged);
            MenuElement.ColorSliders.ColorChanged -= OnPolyColorChanged;
        }
    }
} 
