/*
 * Lets the user switch the selected hierarchy element between x-ray, edge-outline and off
 * visualization and edit the settings of each. Every control handler changes the current element's
 * HierarchyVisualizationData in place and then calls ChangeVisualizationMode, which gives each
 * child of that element its own copy and switches its x-ray property on or off.
 * ChangeVisualizationMode ends with UpdateGui, which sets the toggles, level markers, slider and
 * palette from the data again. So the UI always follows the stored data and not the other way
 * round. Start must run before any control is used, because it wires all the listeners.
 */
using System.Collections.Generic;
using CalriNia.ARES.GlobalGUI;
using CalriNia.ARES.GlobalGUI.Slider;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.VeldeLin.Definitions.UserInterface;
using CalriNia.Services.HierarchyService;
using VeldeLin.Definitions.HierarchyService;
using UnityEngine;
using UnityEngine.Events;

namespace CalriNia.ARES.Systems.Hierarchy
{
    /// <summary>
    /// Contains the Logic for the visualization and graphics settings (e.g. x-ray view or edge outlines)
    /// </summary>
    public class VisualizationPanel : CalriNiaGUIElement
    {
        /// <summary>
        /// Supplies the currently selected tree element. Every visualization read and write below
        /// goes through it.
        /// </summary>
        [SerializeField]
        private PropertyPanelGuiElement _propertyPanel;

        [SerializeField]
        private CalriNiaAction _xRayModeToggle;

        [SerializeField]
        private CalriNiaAction _edgeOutlineModeToggle;

        [SerializeField]
        private CalriNiaAction _xRayLowModeButton;

        [SerializeField]
        private CalriNiaAction _xRayMediumModeButton;

        [SerializeField]
        private CalriNiaAction _xRayHighModeButton;

        [SerializeField]
        private CalriNiaAction _xRayColorModeToggle;

        [SerializeField]
        private CalriNiaAction _xRayBAndWModeToggle;

        [SerializeField]
        private CalriNiaSlider _outlineThicknessSlider;

        [SerializeField]
        private ColorPaletteHandler _colorPaletteHandler;

        /// <summary>
        /// Marker objects that show which x-ray level is active. UpdateLowMediumHighButtons turns
        /// on at most one of them.
        /// </summary>
        [SerializeField]
        private GameObject _xRayLowModeSelected;
        [SerializeField]
        private GameObject _xRayMediumModeSelected;
        [SerializeField]
        private GameObject _xRayHighModeSelected;

        /// <summary>
        /// Null when no element is selected or the element has no ElementXRayProperty. Otherwise it
        /// returns the property's own data object, so assignments through this property change the
        /// current element's settings directly, before they are copied to the children.
        /// </summary>
        private HierarchyVisualizationData _visualizationData => _currentTreeElement != null && _currentTreeElement.TryGetProperty<ElementXRayProperty>(out var xrayProperty) ? xrayProperty.HierarchyVisualizationData : null;
        /// <summary>
        /// Read from the panel on every access, so all handlers act on whatever element is selected
        /// at that moment.
        /// </summary>
        private HierarchyTreeElement _currentTreeElement => _propertyPanel.CurrentTreeElement;

        private void Start()
        {
            _outlineThicknessSlider.OnValueChanged.AddListener(OutlineThicknessSlider_OnValueChanged);
            _colorPaletteHandler.Init();
            // The palette is initialized before its click event is subscribed, and the button
            // callbacks are added last.
            _colorPaletteHandler.ColorButtonClicked += ColorPaletteHandler_ColorButtonClicked;
            SetButtonActions();
        }

        private void ColorPaletteHandler_ColorButtonClicked(Color color)
        {
            // The picked color becomes the outline color and is then copied to every child.
            _visualizationData.EdgeOutlineColor = color;
            ChangeVisualizationMode(_visualizationData);
        }

        /// <summary>
        /// Adds all button callbacks.
        /// </summary>
        private void SetButtonActions()
        {
            // The two callbacks of each toggle pass true for the on state and false for the off
            // state into one shared handler.
            _xRayModeToggle.AddToggleListener(() => { Gui_XRayModeToggled(true); }, 
                () => { Gui_XRayModeToggled(false); });
            _xRayLowModeButton.SetAction(OnXRayLowModeClicked);
            _xRayMediumModeButton.SetAction(OnXRayMediumModeClicked);
            _xRayHighModeButton.SetAction(OnXRayHighModeClicked);
            _xRayColorModeToggle.AddToggleListener(() => { Gui_XRayColorModeToggled(true); }, 
                () => { Gui_XRayColorModeToggled(false); });
            _xRayBAndWModeToggle.AddToggleListener(() => { Gui_XRayBnWModeToggled(true); }, 
                () => { Gui_XRayBnWModeToggled(false); });
            _edgeOutlineModeToggle.AddToggleListener(() => { Gui_EdgeOutlineModeToggled(true); }, 
                () => { Gui_EdgeOutlineModeToggled(false); });
        }

        #region 外部方法
        /// <summary>
        /// Enables or disables all controls, then starts the element in XRayLow when turned on or
        /// Off when turned off. When enabling, EnableOrDisableGui still reads the previous mode,
        /// but ChangeVisualizationMode then refreshes everything through UpdateGui.
        /// </summary>
        public void PropertyButtonToggled(bool isToggle)
        {
            EnableOrDisableGui(isToggle);
            _visualizationData.HierarchyVisualizationModes = isToggle 
                ? HierarchyVisualizationModes.XRayLow 
                : HierarchyVisualizationModes.Off;

            ChangeVisualizationMode(_visualizationData);
        }

        public void Gui_XRayOffAll()
        {
            // The loop runs over a copy, so it does not rely on AllXRayModeOnElements staying the
            // same while each property is reset and switched off.
            var xRayOnHashSet = new HashSet<HierarchyTreeElement>(ElementXRayProperty.AllXRayModeOnElements);
            foreach (var element in xRayOnHashSet)
            {
                var xRayProperty = element.GetProperty<ElementXRayProperty>();
                xRayProperty.HierarchyVisualizationData.SetDefaultValue();
                xRayProperty.Value = false;
            }

            // The controls are refreshed once, after every element has been reset.
            UpdateGui();
        }
        #endregion

        /// <summary>
        /// Spreads one settings object over the whole subtree of the current element.
        /// </summary>
        private void ChangeVisualizationMode(HierarchyVisualizationData visualizationData)
        {
            foreach (var child in _currentTreeElement.AllChildren)
            {
                var associatedVisualizationMode = visualizationData.HierarchyVisualizationModes;
                var xrayProperty = child.GetProperty<ElementXRayProperty>();

                // Each child gets its own new instance built from the source, so later edits to
                // the current element's data reach the children only through another call of this
                // method.
                var newVisualizationData = new HierarchyVisualizationData(visualizationData);
                xrayProperty.HierarchyVisualizationData = newVisualizationData;

                //Allow XRayMode if visualization data is different from OFF
                xrayProperty.Value = associatedVisualizationMode != HierarchyVisualizationModes.Off;
            }

            UpdateGui();
        }

        #region Edge Outline Mode

        /// <summary>
        /// Turning edge outline off falls back to XRayLow. Together with Gui_XRayModeToggled, which
        /// falls back to EdgeDetection, the two toggles switch the element between the two modes.
        /// </summary>
        private void Gui_EdgeOutlineModeToggled(bool isToggled)
        {
            _visualizationData.HierarchyVisualizationModes = isToggled 
                ? HierarchyVisualizationModes.EdgeDetection 
                : HierarchyVisualizationModes.XRayLow;
            
            ChangeVisualizationMode(_visualizationData);
        }

        #endregion

        #region XRay Mode Methods

        /// <summary>
        /// The Color and black-and-white toggles act as a pair: turning one off selects the other
        /// mode. For example, unchecking Color stores BlackNWhite.
        /// </summary>
        private void Gui_XRayColorModeToggled(bool isToggled)
        {
            _visualizationData.XRayColorMode = isToggled ? XRayColorMode.Color : XRayColorMode.BlackNWhite;
            ChangeVisualizationMode(_visualizationData);
        }

        private void Gui_XRayBnWModeToggled(bool isToggled)
        {
            _visualizationData.XRayColorMode = isToggled ? XRayColorMode.BlackNWhite : XRayColorMode.Color;
            ChangeVisualizationMode(_visualizationData);
        }

        /// <summary>
        /// The three level buttons set the mode outright. Pressing any of them also turns x-ray on,
        /// because it replaces EdgeDetection or Off.
        /// </summary>
        private void OnXRayLowModeClicked()
        {
            _visualizationData.HierarchyVisualizationModes = HierarchyVisualizationModes.XRayLow;
            ChangeVisualizationMode(_visualizationData);
        }

        private void OnXRayMediumModeClicked()
        {
            _visualizationData.HierarchyVisualizationModes = HierarchyVisualizationModes.XRayMedium;
            ChangeVisualizationMode(_visualizationData);
        }

        private void OnXRayHighModeClicked()
        {
            _visualizationData.HierarchyVisualizationModes = HierarchyVisualizationModes.XRayHigh;
            ChangeVisualizationMode(_visualizationData);
        }

        /// <summary>
        /// Null hides all three markers. Off and EdgeDetection also hide them all, since neither
        /// matches a level.
        /// </summary>
        private void UpdateLowMediumHighButtons(HierarchyVisualizationModes? mode)
        {
            if (!mode.HasValue)
            {
                _xRayLowModeSelected.SetActive(false);
                _xRayMediumModeSelected.SetActive(false);
                _xRayHighModeSelected.SetActive(false);
                return;
            }
            _xRayLowModeSelected.SetActive(mode == HierarchyVisualizationModes.XRayLow);
            _xRayMediumModeSelected.SetActive(mode == HierarchyVisualizationModes.XRayMedium);
            _xRayHighModeSelected.SetActive(mode == HierarchyVisualizationModes.XRayHigh);
        }

        /// <summary>
        /// Turning x-ray off selects EdgeDetection, not Off.
        /// </summary>
        private void Gui_XRayModeToggled(bool isToggled)
        {
            _visualizationData.HierarchyVisualizationModes = isToggled 
                ? HierarchyVisualizationModes.XRayLow 
                : HierarchyVisualizationModes.EdgeDetection;
            ChangeVisualizationMode(_visualizationData);
        }

        #endregion

        #region Set GUI Methods

        /// <summary>
        /// Sets only whether the controls can be used. When enabling, the two helpers also set the
        /// toggled states from the current data.
        /// </summary>
        public void EnableOrDisableGui(bool isEnable)
        {
            _xRayModeToggle.SetEnable(isEnable);
            _edgeOutlineModeToggle.InteractableComponent.IsEnabled = isEnable;
            EnableXrayModeGui(isEnable);
            EnableEdgeOutlineModeGui(isEnable);
        }

        private void EnableXrayModeGui(bool isEnable)
        {
            _xRayLowModeButton.SetEnable(isEnable);
            _xRayMediumModeButton.SetEnable(isEnable);
            _xRayHighModeButton.SetEnable(isEnable);
            _xRayColorModeToggle.SetEnable(isEnable);
            _xRayBAndWModeToggle.SetEnable(isEnable);

            // Disabling leaves the toggled states and markers as they are and only locks the
            // controls.
            if (isEnable)
            {
                UpdateLowMediumHighButtons(_visualizationData.HierarchyVisualizationModes);

                switch (_visualizationData.HierarchyVisualizationModes)
                {
                    // All three x-ray levels count as x-ray on. Off and EdgeDetection both show
                    // the x-ray toggle as unchecked.
                    case HierarchyVisualizationModes.XRayLow or HierarchyVisualizationModes.XRayMedium or HierarchyVisualizationModes.XRayHigh:
                        _xRayModeToggle.SetToggledState(true);
                        break;
                    case HierarchyVisualizationModes.Off:
                    case HierarchyVisualizationModes.EdgeDetection:
                        _xRayModeToggle.SetToggledState(false);
                        break;
                    default:
                        Debug.LogError("Unexpected value for HierarchyVisualizationModes!");
                        break;
                }

                switch (_visualizationData.XRayColorMode)
                {
                    case XRayColorMode.BlackNWhite:
                        _xRayBAndWModeToggle.SetToggledState(true);
                        _xRayColorModeToggle.SetToggledState(false);
                        break;
                    case XRayColorMode.Color:
                        _xRayColorModeToggle.SetToggledState(true);
                        _xRayBAndWModeToggle.SetToggledState(false);
                        break;
                    default:
                        Debug.LogError("Unexpected value for XRayColorMode!", this);
                        break;
                }
            }
        }

        private void EnableEdgeOutlineModeGui(bool isEnable)
        {
            _outlineThicknessSlider.SetEnableState(isEnable);
            _colorPaletteHandler.SetEnableAllButtons(isEnable);

            if (isEnable)
            {
                switch (_visualizationData.HierarchyVisualizationModes)
                {
                    case HierarchyVisualizationModes.XRayLow or HierarchyVisualizationModes.XRayMedium or HierarchyVisualizationModes.XRayHigh:
                        _edgeOutlineModeToggle.SetToggledState(false);
                        break;
                    // Here Off counts like EdgeDetection and shows the outline toggle as checked.
                    // UpdateEdgeOutlineModeGui instead checks it only for EdgeDetection.
                    case HierarchyVisualizationModes.Off or HierarchyVisualizationModes.EdgeDetection:
                        _edgeOutlineModeToggle.SetToggledState(true);
                        break;
                    default:
                        Debug.LogError("Unexpected value for HierarchyVisualizationModes!");
                        break;
                }
                
                UpdateThicknessSliderUI(_visualizationData.EdgeOutlineThickness);
                _colorPaletteHandler.HighlightBackground(_visualizationData.EdgeOutlineColor);
            }
        }

        /// <summary>
        /// Does nothing when there is no current element or it has no x-ray data, so the controls
        /// keep their last state.
        /// </summary>
        private void UpdateGui()
        {
            if (_visualizationData == null)
                return;

            UpdateXrayModeGui(_visualizationData);
            UpdateEdgeOutlineModeGui(_visualizationData);
        }

        private void UpdateXrayModeGui(HierarchyVisualizationData visualizationData)
        {
            var visualizationModes = visualizationData.HierarchyVisualizationModes;
            var xRayColorMode = visualizationData.XRayColorMode;

            bool isXRayMode = visualizationModes is HierarchyVisualizationModes.XRayLow or HierarchyVisualizationModes.XRayMedium or HierarchyVisualizationModes.XRayHigh;
            bool isEdgeOutlineMode = visualizationModes == HierarchyVisualizationModes.EdgeDetection;
            // isOff is true for every mode except Off.
            bool isOff = visualizationModes != HierarchyVisualizationModes.Off;

            // The x-ray toggle is set before the branch below, so it stays correct even when the
            // x-ray controls are disabled.
            _xRayModeToggle.SetToggledState(isXRayMode);

            // This branch runs for EdgeDetection and for Off. It locks the level buttons and color
            // toggles. Only the three x-ray levels reach the code after it.
            if (isEdgeOutlineMode || !isOff)
            {
                EnableXrayModeGui(false);
                return;
            }

            // The level markers and the color pair are set again here, after
            // EnableXrayModeGui(true) has already set them from the same data.
            EnableXrayModeGui(true);
            UpdateLowMediumHighButtons(visualizationModes);
            _xRayColorModeToggle.SetToggledState(xRayColorMode == XRayColorMode.Color);
            _xRayBAndWModeToggle.SetToggledState(xRayColorMode == XRayColorMode.BlackNWhite);
        }

        private void UpdateEdgeOutlineModeGui(HierarchyVisualizationData visualizationData)
        {

            var visualizationModes = visualizationData.HierarchyVisualizationModes;
            var isXRayMode = visualizationModes is HierarchyVisualizationModes.XRayLow or HierarchyVisualizationModes.XRayMedium or HierarchyVisualizationModes.XRayHigh;
            bool isEdgeOutlineMode = visualizationModes == HierarchyVisualizationModes.EdgeDetection;
            bool isOff = visualizationModes != HierarchyVisualizationModes.Off;

            // The outline toggle is checked only for EdgeDetection. Off leaves it unchecked.
            _edgeOutlineModeToggle.SetToggledState(isEdgeOutlineMode);

            // This branch runs for the x-ray levels and for Off, and it locks the slider and
            // palette. Only EdgeDetection goes on to enable and fill them.
            if (isXRayMode || !isOff)
            {
                EnableEdgeOutlineModeGui(false);
                return;
            }

            EnableEdgeOutlineModeGui(true);
            UpdateThicknessSliderUI(visualizationData.EdgeOutlineThickness);
            _colorPaletteHandler.HighlightBackground(visualizationData.EdgeOutlineColor);
        }

        #endregion

        #region On Slider or Picker Value Changes

        /// <summary>
        /// Maps the slider linearly, with 0.0016 per slider unit added to a floor of 0.001. For
        /// example, 0 gives 0.001, 625 gives 1.001 and 2500 gives 4.001.
        /// </summary>
        private void OutlineThicknessSlider_OnValueChanged(float value)
        {
            // 0.001 is the minimum thickness (slider value 0)
            float thickness = 0.001f + value / 2500f * 4f;
            _visualizationData.EdgeOutlineThickness = thickness;
            ChangeVisualizationMode(_visualizationData);
        }

        private void UpdateThicknessSliderUI(float thickness)
        {
            // This is the exact inverse of the mapping in OutlineThicknessSlider_OnValueChanged.
            // For example, a thickness of 1.001 gives (1.001 - 0.001) * 2500 / 4 = 625.
            // SetValueWithoutNotify keeps this from firing the change handler and writing the
            // value back.
            float sliderValue = (thickness - 0.001f) * 2500f / 4f;
            _outlineThicknessSlider.SetValueWithoutNotify(sliderValue);
        }

        #endregion

        public override void OnDestroy()
        {
            // Removes the two subscriptions made in Start: the slider listener and the palette
            // event.
            _outlineThicknessSlider.OnValueChanged.RemoveListener(OutlineThicknessSlider_OnValueChanged);
            _colorPaletteHandler.ColorButtonClicked -= ColorPaletteHandler_ColorButtonClicked;
        }
    }
}
