/*
 * Connects the panel's controls to the flexible-parts manager and disconnects them again. The
 * elasticity toggle, generate and reset actions call manager methods directly. The two sliders go
 * through handlers that first update the panel's own display of the value and then pass the same
 * value to the manager. RegisterEvents and UnregisterEvents must be paired against the same
 * _flexiblePartsManager instance, because removal only matches delegates that have the same target
 * and method as the ones that were added.
 */
using CalriNia.ARES.Runtime.Systems.FlexibleParts.Scripts;

namespace CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.UI
{
    /// <summary>
    /// The panel's control events: the elasticity toggle, the thickness and smoothness sliders
    /// (mirrored into their text fields and passed to the manager), generate, reset and add clip.
    /// </summary>
    public partial class FlexiblePartsGuiPanel
    {
        private void RegisterEvents()
        {
            _elasticityToggleAction.SetAction(_flexiblePartsManager.ToggleElasticitySetting);
            _thicknessFactorSlider.OnValueChanged.AddListener(ThicknessSlider_ValueChanged);
            _smoothnessFactorSlider.OnValueChanged.AddListener(SmoothnessSlider_ValueChanged);
            _generateButtonAction.SetAction(_flexiblePartsManager.GenerateAsync);
            _resetButtonAction.SetAction(_flexiblePartsManager.Reset);
        }

        /// <summary>
        /// Removes exactly the handlers that RegisterEvents added, in the same order.
        /// </summary>
        private void UnregisterEvents()
        {
            _elasticityToggleAction.RemoveAction(_flexiblePartsManager.ToggleElasticitySetting);
            _thicknessFactorSlider.OnValueChanged.RemoveListener(ThicknessSlider_ValueChanged);
            _smoothnessFactorSlider.OnValueChanged.RemoveListener(SmoothnessSlider_ValueChanged);
            _generateButtonAction.RemoveAction(_flexiblePartsManager.GenerateAsync);
            _resetButtonAction.RemoveAction(_flexiblePartsManager.Reset);
        }

        /// <summary>
        /// Updates the text field first and then the manager, so both get the same slider value.
        /// </summary>
        private void ThicknessSlider_ValueChanged(float newValue)
        {
            Gui_OnThicknessValueUpdated(newValue);
            _flexiblePartsManager.UpdateThicknessSetting(newValue);
        }

        private void SmoothnessSlider_ValueChanged(float newValue)
        {
            Gui_OnSmoothnessValueUpdated(newValue);
            _flexiblePartsManager.UpdateSmoothnessSetting(newValue);
        }
    }
}
