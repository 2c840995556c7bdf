/*
 * Unity panel that turns FlexiblePartGenerationState values into which generation controls are
 * enabled and which of three status panels is visible. Initialize fixes the selected element and
 * applies its first state. Later updates arrive as state-and-target pairs and are filtered against
 * that element. IsFeatureSupported overrides all of this with the not-supported view. The two
 * slider handlers copy remapped slider values into their text fields.
 */
using System;
using System.Globalization;
using CalriNia.ARES.GlobalGUI.Slider;
using CalriNia.ARES.Runtime.Systems.FlexibleParts.Scripts;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.VeldeLin.Definitions.UserInterface;
using CalriNia.Services.HierarchyService;
using Microsoft.MixedReality.Toolkit.Utilities;
using TMPro;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Serialization;
using Zenject;
using Random = UnityEngine.Random;

namespace CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.UI
{
    public partial class FlexiblePartsGuiPanel : MonoBehaviour
    {
        private bool _isFeatureSupported = true;

        public bool IsFeatureSupported
        {
            get => _isFeatureSupported;

            // A repeated value is ignored. Switching to false shows the not-supported view at
            // once; switching back to true changes nothing visible until the next state update.
            // OnEnable registers events only while this is true.
            set
            {
                if (value == _isFeatureSupported)
                {
                    return;
                }

                _isFeatureSupported = value;

                if (!IsFeatureSupported)
                {
                    UpdateGui(FlexiblePartGenerationState.UnsupportedCAD);
                }
            }
        }

        [Inject]
        private FlexiblePartsManager _flexiblePartsManager;
        public event Action GuiDisabled;

        [Header("General Section")]
        [SerializeField]
        private GridObjectCollection _clipCollection = null;

        [Header("Generation Section")]
        [SerializeField]
        private CalriNiaAction _elasticityToggleAction = null;
        [SerializeField]
        private CalriNiaSlider _thicknessFactorSlider = null;
        [SerializeField]
        private TMP_InputField _thicknessSliderValueMirroringField = null;
        [SerializeField]
        private CalriNiaSlider _smoothnessFactorSlider = null;
        [SerializeField]
        private TMP_InputField _smoothnessSliderValueMirroringField = null;
        [SerializeField]
        private CalriNiaAction _generateButtonAction = null;
        [SerializeField]
        private CalriNiaAction _resetButtonAction = null;

        [Header("Info Panels")]
        [SerializeField]
        [FormerlySerializedAs("_flexiblePartsNotSupportedPanel")]
        private GameObject _flexiblePartsNotApplicablePanel = null;
        [SerializeField]
        private SceneSavingPendingPanelHandler _flexiblePartsGeneratingInfoPanel = null;
        [SerializeField]
        private GameObject _flexiblePartsNotSupportedPanel = null;

        private bool _isWireTypeDropdownInitialized;
        /// <summary>
        /// Element whose state this panel shows; it is set only through Initialize and compared by
        /// reference.
        /// </summary>
        private HierarchyTreeElement _currentlySelected;

        /// <summary>
        /// The target is stored before the state is applied because the tuple overload of UpdateGui
        /// filters later updates against it.
        /// </summary>
        public void Initialize(FlexiblePartGenerationState flexibility, HierarchyTreeElement currentlySelected)
        {
            _currentlySelected = currentlySelected;
            UpdateGui(flexibility);
        }

        public void UpdateGui((FlexiblePartGenerationState flexibility, HierarchyTreeElement target) flexibilityAndTarget)
        {
            var (flexibility, target) = flexibilityAndTarget;

            // Updates for other elements are dropped. Generating and NonUniformScale are the
            // exceptions and apply whatever their target.
            if (ReferenceEquals(target, _currentlySelected)
                || flexibility == FlexiblePartGenerationState.Generating
                || flexibility == FlexiblePartGenerationState.NonUniformScale)
            {
                UpdateGui(flexibility);
            }
        }

        private void UpdateGui(FlexiblePartGenerationState flexibility)
        {
            switch (flexibility)
            {
                // Both states leave every control usable except reset; Generated is the reverse,
                // as SetFlexibleStateUIEnabled shows.
                case FlexiblePartGenerationState.NotGenerated:
                case FlexiblePartGenerationState.NotApplicable:
                    SetFlexibleStateUIEnabled(false);
                    break;

                case FlexiblePartGenerationState.Generating:
                    SetUIEnabled(false);
                    ShowGeneratingInfoPanel();
                    break;

                case FlexiblePartGenerationState.Generated:
                    SetFlexibleStateUIEnabled(true);
                    break;

                // HideAllStatusPanels is not called here, so any status panel already visible
                // stays.
                case FlexiblePartGenerationState.NonUniformScale:
                case FlexiblePartGenerationState.ResetInProgress:
                    SetUIEnabled(false);
                    break;

                // Only this state and UnsupportedCAD show a warning panel. NonUniformScale and a
                // reset awaiting its confirmation disable the controls without showing one.
                case FlexiblePartGenerationState.UnsupportedModel:
                    SetUIEnabled(false);
                    // ShowNotApplicableWarningPanel hides the other panels before showing
                    // _flexiblePartsNotApplicablePanel.
                    ShowNotApplicableWarningPanel();
                    break;

                case FlexiblePartGenerationState.UnsupportedCAD:
                    ShowNotSupportedUI();
                    break;

                // Any other value only logs an error and leaves the controls and panels as they
                // were.
                default:
                    Debug.LogError("Not supported Flexible Panel UI state!", this);
                    break;
            }
        }

        private void OnEnable()
        {
            if (IsFeatureSupported)
            {
                RegisterEvents();
            }
            else
            {
                ShowNotSupportedUI();
            }
        }

        private void OnDisable()
        {
            // GuiDisabled is raised and events are unregistered on every disable, even when
            // OnEnable skipped registration because the feature was unsupported.
            InvokeGuiDisabled();
            UnregisterEvents();
        }

        private void ShowNotSupportedUI()
        {
            HideAllStatusPanels();
            SetUIEnabled(false);
            _flexiblePartsNotSupportedPanel.SetActive(true);
        }

        private void ShowNotApplicableWarningPanel()
        {
            HideAllStatusPanels();
            _flexiblePartsNotApplicablePanel.SetActive(true);
        }

        private void ShowGeneratingInfoPanel()
        {
            HideAllStatusPanels();

            _flexiblePartsGeneratingInfoPanel.gameObject.SetActive(true);
            // The generating panel is a SceneSavingPendingPanelHandler, so it is put in its
            // Pending state while generation runs.
            _flexiblePartsGeneratingInfoPanel.UpdateSceneItemSaveState(SceneSavingState.Pending);
        }

        private void SetFlexibleStateUIEnabled(bool isFlexible)
        {
            HideAllStatusPanels();

            // SetUIEnabled also sets the reset button, so the reset state has to be written after
            // it to stick. A generated part gets only the reset button; a part not yet generated
            // gets every control except reset.
            if (isFlexible)
            {
                SetUIEnabled(false);
                _resetButtonAction.IsEnable = true;
            }
            else
            {
                SetUIEnabled(true);
                _resetButtonAction.IsEnable = false;
            }
        }

        private void HideAllStatusPanels()
        {
            _flexiblePartsNotApplicablePanel.SetActive(false);
            _flexiblePartsGeneratingInfoPanel.gameObject.SetActive(false);
            _flexiblePartsNotSupportedPanel.SetActive(false);
        }

        private void SetUIEnabled(bool isEnabled)
        {
            _elasticityToggleAction.IsEnable = isEnabled;

            _thicknessFactorSlider.SetEnableState(isEnabled);
            _smoothnessFactorSlider.SetEnableState(isEnabled);

            _generateButtonAction.IsEnable = isEnabled;
            _resetButtonAction.IsEnable = isEnabled;
        }

        protected virtual void InvokeGuiDisabled()
        {
            GuiDisabled?.Invoke();
        }

        private void Gui_OnSmoothnessValueUpdated(float newValue)
        {
            // Maps the 0..1 slider value to a whole number from 0 to 5. Mathf.RoundToInt sends
            // halves to the even number, so 0.5 becomes 2.5 and shows 2, while 1 shows 5.
            int newSmoothValue = Mathf.RoundToInt(math.remap(0f, 1f, 0, 5, newValue));

            _smoothnessSliderValueMirroringField.text = newSmoothValue.ToString(CultureInfo.CurrentCulture);
        }

        private void Gui_OnThicknessValueUpdated(float newValue)
        {
            // Maps the slider linearly onto 0.1..2 and shows one decimal in the current culture,
            // so 0 gives 0.1 and 1 gives 2.
            float newThicknessValue = math.remap(0f, 1f, 0.1f, 2f, newValue);

            _thicknessSliderValueMirroringField.text = newThicknessValue.ToString("F1");
        }
    }
}
