/*
 * Drives the point-feature menu: a label scale slider from 0.5 to 3.0, a color picker and a
 * coordinate field for the feature's first position. Scale changes set the base Scale and rebuild
 * the name property, color changes build a property with both colors equal, and coordinate edits
 * move position 0 and raise GeometryUpdated. Scale and color are saved as user preferences.
 */
using System.Collections.Generic;
using _Absorber.AppUI.Builder.Elements.Geojson;
using _Absorber.AppUI.Components.Property.UserPreference;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Core.Maps.GeoJson.Core;
using _Absorber.Core.Network.Primatives;
using _Absorber.Infrastructure.Maps.GeoJson.Utilities.Tools;
using Microsoft.Extensions.Logging;
using UnityEngine;
using UnityEngine.UIElements;
using ZLinq;

namespace _Absorber.AppUI.Controllers.Geojson {
    public class PointCreationMenuController : FeatureCreationMenuBaseController<PointCreationMenuElement>
    {
        public static readonly Color DefaultColor = new Color32(26, 0, 255, 255);
        /// <summary>
        /// These bounds set the slider range, and MinLabelScale is also the fallback when the tool
        /// has no name property.
        /// </summary>
        private const float MinLabelScale = 0.5f;
        private const float MaxLabelScale = 3.0f;
        public const float DefaultLabelScale = 1.0f;
        
        public PointCreationMenuController(BaseFeatureObjectEditTool editTool, List<string> layerOptions) : base(editTool, layerOptions) {
            
        }
        
        protected override void InitializeInternal() {
            if (MenuElement == null) return;
            
            MenuElement.LabelScaleSlider.lowValue = MinLabelScale;
            MenuElement.LabelScaleSlider.highValue = MaxLabelScale;
        }
        
        protected override void UnbindInternal() {
            if (MenuElement == null) return;
            MenuElement.LabelScaleSlider.UnregisterValueChangedCallback(OnScaleChanged);
            MenuElement.CoordinateInput.UnregisterValueChangedCallback(OnLocationChanged);
            MenuElement.ColorSliders.ColorChanged -= OnColorChanged;
        }
        
        protected override void LoadFeatureProperties() {
            if (MenuElement == null) return;
            
            // A null name property shows 0.5; a stored negative scale is passed to the slider
            // unchanged.
            var scale = EditTool.NameProperty?.Scale ?? MinLabelScale;
            MenuElement.LabelScaleSlider.value = scale;
            MenuElement.LabelScaleSlider.MarkDirtyRepaint();
            MenuElement.LabelScaleSlider.RegisterValueChangedCallback(OnScaleChanged);
            
            // Load Color
            DynamicFeatureColorProperty colorProp = EditTool.ColorProperty ?? default;
            // Color is only loaded and subscribed when the first color is in use.
            if (colorProp.Color1Used) {
                MenuElement.ColorSliders.Color = colorProp.Color1;
                MenuElement.ColorSliders.ColorChanged += OnColorChanged;
            }

            if (EditTool.CurrentFeature != null) {
                // Only a feature with at least one position fills the coordinate field, and only
                // position 0 is shown.
                if (EditTool.CurrentFeature.Geometry.Positions.Length > 0) {
                    NetworkLocation location = EditTool.CurrentFeature.Geometry.Positions[0];
                    // Set without notify so loading a value does not fire OnLocationChanged and
                    // write it back into the feature.
                    MenuElement.CoordinateInput.SetValueWithoutNotify(location);
                    MenuElement.CoordinateInput.MarkDirtyRepaint();
                    MenuElement.CoordinateInput.RegisterValueChangedCallback(OnLocationChanged);
                }
            }
        }

        private void OnScaleChanged(ChangeEvent<float> changeEvent) {
            UserPreferenceFloats.Instance.SetPreference(UserPreferenceFloatKey.PointLabelScale, changeEvent.newValue);
            // Scale must be set first because OnNamePropertyUpdated reads it to build the name
            // property.
            Scale = changeEvent.newValue;
            OnNamePropertyUpdated();
        }

        private void OnColorChanged(Color color) {
            UserPreferenceColors.Instance.SetPreference(UserPreferenceColorKey.PointColor, color);
            // Both color slots get the same color.
            DynamicFeatureColorProperty prop = new(color, color);
            OnColorPropertyUpdated(prop);
        }

        private void OnLocationChanged(ChangeEvent<NetworkLocation> evt) {
            // Index 0 targets the same position the coordinate field displays.
            EditTool.CurrentIndex = 0;
            EditTool.EditCoordinateInFeature(evt.newValue);
            OnGeometryUpdate();
        }
    }
}
