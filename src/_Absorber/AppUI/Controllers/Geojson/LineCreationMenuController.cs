/*
 * Drives the line-feature menu: the width slider runs from 0.25 to 3.0, and width, flow animation,
 * label visibility, color and geometry length are loaded from the edit tool. Each handler copies
 * the tool's struct property (or its default), changes one field, assigns it back and calls
 * UpdateFeatureProperties. Width, flow style and color are also stored as user preferences.
 */
using System;
using System.Collections.Generic;
using _Absorber.AppUI.Builder.Elements.Geojson;
using _Absorber.AppUI.Components.Property.UserPreference;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Core.Maps.GeoJson.Core;
using _Absorber.Infrastructure.Maps.GeoJson.Utilities.Tools;
using Microsoft.Extensions.Logging;
using UnityEngine;
using UnityEngine.UIElements;
using ZLinq;

namespace _Absorber.AppUI.Controllers.Geojson {
    [AbsLog("")]
    public partial class LineCreationMenuController : FeatureCreationMenuBaseController<LineCreationMenuElement> {
        public static readonly Color DefaultColor = new Color32(26, 0, 255, 255);
        /// <summary>
        /// These bounds set the slider range in InitializeInternal, and MinLineWidth is also the
        /// width shown when the tool has no stroke property.
        /// </summary>
        private const float MinLineWidth = 0.25f;
        private const float MaxLineWidth = 3.0f;
        
        public const int DefaultStrokeStyle = 1;
        public const float DefaultLineWidth = 1.0f;
        
        
        public LineCreationMenuController(BaseFeatureObjectEditTool editTool, List<string> layerChoices) : base(editTool, layerChoices) {
        }

        protected override void InitializeInternal() {
            if (MenuElement == null) return;

            MenuElement.WidthSlider.lowValue = MinLineWidth;
            MenuElement.WidthSlider.highValue = MaxLineWidth;
        }

        protected override void LoadFeatureProperties() {
            if (MenuElement == null) return;
            
            // No stroke property gives 0.25.
            var width = EditTool.StrokeProperty?.StrokeWidth ?? MinLineWidth;
            MenuElement.WidthSlider.value = width;
            MenuElement.WidthSlider.RegisterValueChangedCallback(OnWidthChanged);

            // Null does not match Solid, so the toggle is on both for non-solid styles and when
            // the tool has no stroke property.
            MenuElement.FlowAnimationToggle.value = EditTool.StrokeProperty?.StrokeStyle is not DynamicFillStyle.Solid;
            // A null name property compares false; a negative scale such as -1.5 marks a hidden
            // label, so the toggle reads off.
            MenuElement.ShowLabelToggle.value = EditTool.NameProperty?.Scale > 0;
            MenuElement.FlowAnimationToggle.RegisterValueChangedCallback(OnFlowTypeChanged);
            MenuElement.ShowLabelToggle.RegisterValueChangedCallback(OnShowNameChanged);

            DynamicFeatureColorProperty colorProp = EditTool.ColorProperty ?? default;
            // Sliders are only set and subscribed when the property has its first color in use.
            if (colorProp.Color1Used) {
                MenuElement.ColorSliders.Color = colorProp.Color1;
                MenuElement.ColorSliders.ColorChanged += OnColorChanged;
            }
            
            // Load Linear Length
            float? length = EditTool.CurrentFeature?.CalculateGeometryLength();
            // Length is null when there is no current feature and the Invalid label is shown;
            // otherwise two decimals are used, so 12.345 shows as 12.35.
            MenuElement.LengthField.LocalizedValue = length.HasValue ? 
                Locale_Units.LengthValue.WithArguments($"{length:F2}") : 
                Locale_Labels.Invalid;
        }

        private void OnFlowTypeChanged(ChangeEvent<bool> evt) {
            // Ignores change events bubbling up from child elements of the toggle.
            if (MenuElement == null || evt.target != evt.currentTarget) return;
            var type = evt.newValue ? DynamicFillStyle.LineFlow : DynamicFillStyle.Solid;
            
            // The fill style is stored as its int value in user preferences.
            UserPreferenceInts.Instance.SetPreference(UserPreferenceIntKey.LineFlowAnimationIndex, (int)type);
            // The property is a struct, so the edited copy must be assigned back to the tool for
            // the change to take effect.
            DynamicFeatureStrokeProperty stroke = EditTool.StrokeProperty ?? default;
            
            stroke.StrokeStyle = type;
            EditTool.StrokeProperty = stroke;
            
            EditTool.UpdateFeatureProperties();
        }
        
        private void OnShowNameChanged(ChangeEvent<bool> evt) {
            if (MenuElement == null || evt.target != evt.currentTarget) return;
            
            // Only the sign changes: 1.5 becomes -1.5 when hidden and 1.5 again when shown; a zero
            // scale stays zero and loads as hidden.
            var scale = evt.newValue ? 1 : -1;
            DynamicFeatureNameProperty nameProp = EditTool.NameProperty ?? default;
            nameProp.Scale = Math.Abs(nameProp.Scale) * scale;
            
            EditTool.NameProperty = nameProp;
            EditTool.UpdateFeatureProperties();
        }

        private void OnColorChanged(Color color) {
            UserPreferenceColors.Instance.SetPreference(UserPreferenceColorKey.LineColor, color);
            // Builds a single-color property from the chosen color.
            OnColorPropertyUpdated(new DynamicFeatureColorProperty(color));
        }

        private void OnWidthChanged(ChangeEvent<float> evt) {
            // The new width is stored as a preference before it is written to the stroke copy.
            UserPreferenceFloats.Instance.SetPreference(UserPreferenceFloatKey.LineWidth, evt.newValue);
            DynamicFeatureStrokeProperty stroke = EditTool.StrokeProperty ?? default;
            stroke.StrokeWidth = evt.newValue;
            EditTool.StrokeProperty = stroke;
            EditTool.UpdateFeatureProperties();
        }

        /// <summary>
        /// Detaches the width, flow and color handlers that LoadFeatureProperties attached.
        /// </summary>
        protected override void UnbindInternal() {
            if (MenuElement == null) return;
            MenuElement.WidthSlider.UnregisterValueChangedCallback(OnWidthChanged);
            MenuElement.FlowAnimationToggle.UnregisterValueChangedCallback(OnFlowTypeChanged);
            MenuElement.ColorSliders.ColorChanged -= OnColorChanged;
        }
    }
}
