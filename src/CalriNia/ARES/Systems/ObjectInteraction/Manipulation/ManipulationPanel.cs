/*
 * Builds a Unity settings panel for object manipulation and keeps it in step with a manipulation
 * model in both directions. Initialize fills every toggle, dropdown and button from the localized
 * service configuration and wires each one to a callback in ManipulationGUIActions, so user input
 * leaves the panel only as those callbacks. The Update* methods work the other way: they take
 * values from a ManipulationModel, map them through the configuration's index dictionaries to
 * entries to select, and show, hide, enable or disable option groups according to the active tool
 * type. UpdateGui runs them in a fixed order in which later calls override earlier ones.
 * Initialize must run before any Update* method, and UpdateState re-enables the panel's child
 * colliders half a second after handing the panel to a state object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CalriNia.ARES.GlobalGUI.DropDowns;
using CalriNia.ARES.GlobalGUI.HeaderTabs;
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using CalriNia.ARES.GlobalGUI.Toggles;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using CalriNia.VeldeLin.Definitions.UserInterface;
using CalriNia.VeldeLin.Utilities;
using CalriNia.VeldeLin.Utilities.FloatUtilities;
using CalriNia.VeldeLin.Utilities.EnumUtils;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using UnityEngine.Animations;

#region LOCALIZATION
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
#endregion

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    public class ManipulationPanel : CalriNiaGUIElement
    {
        #region SERIALIZED_FIELDS

        [UnityEngine.Space]
        [SerializeField]
        [Tooltip("Visual bounding box settings Holder")]
        private PanelOptionsBundle _showBoundingSettings = default;

        [SerializeField]
        [Tooltip("Toggle to show the visual of the bounding box")]
        private Interactable _showBoundingToggle = default;

        [SerializeField]
        [Tooltip("The circularToggle for adjusting the MultipleObjectBehaviorType")]
        private LabeledCircularToggle _multipleObjectsBehaviorToggle;
        
        [SerializeField]
        [Tooltip("The circularToggle for adjusting the ReferenceSpace")]
        private LabeledCircularToggle _referenceSpaceToggle;
        
        [SerializeField]
        [Tooltip("The circularToggle for switching types of Bounds used in widget")]
        private LabeledCircularToggle _boundsTypeToggle;
        
        [SerializeField]
        [Tooltip("The circularToggle for adjusting the ReferencePosition")]
        private LabeledCircularToggle _referencePositionToggle;
        
        [SerializeField]
        [Tooltip("The tool header for change the ManipulationTool")]
        private FlatHeader _toolHeader;
        
        [SerializeField]
        private PanelOptionsBundle axisToggles;

        [SerializeField, UnityEngine.Space]
        [Tooltip("The toggle for (un)locking the X axis")]
        private Toggle _xButton = default;

        [SerializeField]
        [Tooltip("The toggle for (un)locking the Y axis")]
        private Toggle _yButton = default;

        [SerializeField]
        [Tooltip("The toggle for (un)locking the Z axis")]
        private Toggle _zButton = default;

        [SerializeField, UnityEngine.Space]
        [Tooltip("The circularToggle for adjusting the ManipulationConstraint")]
        private LabeledCircularToggle _constraintToggle;
        
        [SerializeField]
        [UnityEngine.Space]
        [Tooltip("Parent of options related to the snapping constraint in order to de(activate) the entire options")]
        private PanelOptionsBundle _snappingSettings;
        
        [SerializeField]
        [Tooltip("The circularToggle for adjusting the SnappingMode")]
        private CircularToggle _snappingModeToggle;
        
        [SerializeField]
        [Tooltip("The circularToggle for adjusting the SnappingReference")]
        private CircularToggle _snappingReferenceToggle;
        
        [SerializeField]
        [UnityEngine.Space]
        [Tooltip("Parent of options related to the stepwise constraint in order to de(activate) the entire options")]
        private PanelOptionsBundle _stepwiseSettings;
        
        [SerializeField]
        private LocalizedString _scaleStepString;
        
        [SerializeField]
        [Tooltip("The circularToggle for adjusting the MoveStep")]
        private LabeledCircularToggle _moveStepToggle;
        
        [SerializeField]
        [Tooltip("The circularToggle for adjusting the RotationStep")]
        private LabeledCircularToggle _rotationStepToggle;
        
        [SerializeField]
        [Tooltip("The circularToggle for adjusting the ScaleStep")]
        private LabeledCircularToggle _scaleStepToggle;
        
        [UnityEngine.Space]
        [SerializeField]
        private PanelOptionsBundle _fixedMoveSettings;

        [SerializeField]
        private AxisRadioToggleGroup _fixedMoveAxisRadioToggle;

        [SerializeField]
        private CanvasRegularDropDown _fixedMoveStepOptionsNonRetarded;
        
        [SerializeField]
        private CanvasRegularDropDown _fixedMoveStepOptionsImperiallyFuckedUp;

        [SerializeField]
        private CalriNiaAction _movePlusButton;
        
        [SerializeField]
        private CalriNiaAction _moveMinusButton;

        [UnityEngine.Space]
        [SerializeField]
        private PanelOptionsBundle _fixedRotateSettings;

        [SerializeField]
        private AxisRadioToggleGroup _fixedRotateAxisRadioToggle;
        
        [SerializeField]
        private CanvasRegularDropDown _fixedRotateStepOptions;
        
        [SerializeField]
        private CalriNiaAction _rotatePlusButton;

        [SerializeField]
        private CalriNiaAction _rotateMinusButton;

        [UnityEngine.Space]
        [SerializeField]
        private PanelOptionsBundle _fixedScaleSettings;

        [SerializeField]
        private CanvasRegularDropDown _fixedScaleStepOptions;

        [SerializeField]
        private CalriNiaAction _scaleUpButton;

        [SerializeField]
        private CalriNiaAction _scaleDownButton;

        [SerializeField]
        private CanvasRegularDropDown _applyScaleOptions;

        [SerializeField]
        private CalriNiaAction _applyButton;

        [SerializeField]
        [Tooltip("Reset button to reset all manipulation")]
        private CalriNiaAction _resetButton = default;

        [SerializeField, UnityEngine.Space]
        [Tooltip("The circularToggle for adjusting the TapToPlaceRotation type")]
        private LabeledCircularToggle _tapToPlaceRotationToggle;
        #endregion
        #region PRIVATE_FIELDS

        /// <summary>
        /// Format for step labels: at least one integer digit and at most three decimals with
        /// trailing zeros dropped, so 0.125 shows as "0.125", 2.5 as "2.5" and 1.0 as "1". It is
        /// applied with the current culture, so the decimal separator can be a comma.
        /// </summary>
        private const string DISTANCE_FORMAT = "##0.###";
        
        /// <summary>
        /// Taken from the same GameObject as _showBoundingToggle in Initialize; its toggle
        /// listeners report the bounding-visual switch to the GUI actions.
        /// </summary>
        private CalriNiaAction _showBoundingToggleAction;

        /// <summary>
        /// Set in Initialize and read by nearly every Update* method, so calling one of those first
        /// fails with a null reference.
        /// </summary>
        private LocalizedCalriNiaManipulationServiceConfiguration _serviceConfig;

        /// <summary>
        /// Holds the callbacks that user input is forwarded to; the panel only invokes them and
        /// does not keep state of its own about the choices.
        /// </summary>
        private ManipulationGUIActions _guiActions;

        /// <summary>
        /// Last system passed to UpdateUnitsSystem; UpdateFixedMoveStep uses it to choose which
        /// fixed-move dropdown and index dictionary to use.
        /// </summary>
        private FloatUtilities.System _currentUnitSystem;
        #endregion
        /// <summary>
        /// Handler for the X lock toggle: forwards the sender and the new state as
        /// LockAxesEventArgs with LockX. The Y and Z handlers below follow the same pattern with
        /// their own flag.
        /// </summary>
        private void OnChangeXLockState(object sender, bool setLocked)
        {
            _guiActions.OnLockAxes?.Invoke(sender, new LockAxesEventArgs(LockAxes.LockX, setLocked));
        }

        /// <summary>
        /// The toggle listeners added in Initialize call this with true when toggled on and false
        /// when toggled off.
        /// </summary>
        private void OnChangeBoundingVisual(bool isToggled)
        {
            _guiActions.OnShowBoundingVisual?.Invoke(isToggled);
        }

        private void OnChangeYLockState(object sender, bool setLocked)
        {
            _guiActions.OnLockAxes?.Invoke(sender, new LockAxesEventArgs(LockAxes.LockY, setLocked));
        }

        private void OnChangeZLockState(object sender, bool setLocked)
        {
            _guiActions.OnLockAxes?.Invoke(sender, new LockAxesEventArgs(LockAxes.LockZ, setLocked));
        }

        /// <summary>
        /// Fills and wires every control once. The third parameter is attached only to the
        /// apply-scale dropdown. Any Update* call depends on the configuration stored here.
        /// </summary>
        public void Initialize(LocalizedCalriNiaManipulationServiceConfiguration localizedManipulationServiceConfig, ManipulationGUIActions guiActions, EventHandler<ListItemInstantiatedEventArgs> onDropdownItemInstantiated)
        {
            _guiActions = guiActions;
            _serviceConfig = localizedManipulationServiceConfig;

            // Each circular toggle gets its labels in configuration order. The Update* methods
            // later select entries through the configuration's index dictionaries, so the list
            // order and those dictionaries must agree.
            _multipleObjectsBehaviorToggle.Initialize(_serviceConfig.LocalizedMultipleObjectBehaviors
                .Select(module => module.LocalizedString).ToList(), 
                guiActions.OnChangeMultipleObjectsBehavior);

            _referenceSpaceToggle.Initialize(_serviceConfig.LocalizedReferenceSpaces.Select(module => module.LocalizedString).ToList(),
                guiActions.OnChangeReferenceSpace);
            
            _boundsTypeToggle.Initialize(_serviceConfig.LocalizedBoundsTypes.Select(module => module.LocalizedString).ToList(),
                guiActions.OnChangeBoundsType);
            
            _tapToPlaceRotationToggle.Initialize(_serviceConfig.LocalizedTapToPlaceRotationOptions.Select(module => module.LocalizedString).ToList(), 
                guiActions.OnChangeTapToPlaceRotationMode);
            
            _referencePositionToggle.Initialize(_serviceConfig.LocalizedReferencePositions.Select(module => module.LocalizedString).ToList(),
                guiActions.OnChangeReferencePosition);

            // The axis lock toggles get the localization table entry keys rather than
            // LocalizedString objects.
            _xButton.Initialize(_serviceConfig.LocalizedXLockAxes.Select(option => option.LocalizedString.TableEntryReference.Key).ToArray(), OnChangeXLockState);
            _yButton.Initialize(_serviceConfig.LocalizedYLockAxes.Select(option => option.LocalizedString.TableEntryReference.Key).ToArray(), OnChangeYLockState);
            _zButton.Initialize(_serviceConfig.LocalizedZLockAxes.Select(option => option.LocalizedString.TableEntryReference.Key).ToArray(), OnChangeZLockState);

            _constraintToggle.Initialize(_serviceConfig.LocalizedConstraintConfigurations.Select(configuration => configuration.LocalizedString).ToList(), guiActions.OnChangeConstraintConfiguration);

            _snappingModeToggle.Initialize(
                _serviceConfig.LocalizedSnappingModes.Select(option => option.LocalizedString).ToList(),
                guiActions.OnChangeSnappingMode);
            
            _snappingReferenceToggle.Initialize(_serviceConfig.LocalizedSnappingReferences.Select(option => option.LocalizedString).ToList(),
                guiActions.OnChangeSnappingReference);

            // Step toggles get plain formatted numbers without localization, e.g. a move step of
            // 0.5 is labelled "0.5".
            _moveStepToggle.IntializeWithoutLoca(_serviceConfig.MoveStepOptions.Select(option => option.Value.ToString(DISTANCE_FORMAT)).ToList(),
                guiActions.OnChangeMoveStep);
            
            _rotationStepToggle.IntializeWithoutLoca(_serviceConfig.RotateStepOptions.Select(option => option.Value.ToString(DISTANCE_FORMAT)).ToList(),
                guiActions.OnChangeRotationStep);
            
            _scaleStepToggle.IntializeWithoutLoca(_serviceConfig.ScaleStepOptions.Select(option => option.Value.ToString(DISTANCE_FORMAT)).ToList(),
                guiActions.OnChangeScaleStep);

            // The Interactable's GameObject must carry a CalriNiaAction; otherwise this returns
            // null and the next line throws.
            _showBoundingToggleAction = _showBoundingToggle.GetComponent<CalriNiaAction>();

            _showBoundingToggleAction.AddToggleListener(() => OnChangeBoundingVisual(true), () => OnChangeBoundingVisual(false));
            
            // Metric and imperial fixed-move lists are built the same way and differ only in the
            // unit system passed to ToUnitString. Both dropdowns are filled with the same
            // callback; UpdateUnitsSystem later shows only one of them.
            var metricFixedMoveItems = _serviceConfig.FixedMoveStepsNonRetarded.Select(fixedMoveStep =>
                new DropDownItemContainer
                {
                    UseIcon = false,
                    UseLocaID = false,
                    UseText = true,
                    Text = fixedMoveStep.ToUnitString(DISTANCE_FORMAT, FloatUtilities.System.Metric)
                }).ToList();
            
            var imperialFixedMoveItems = _serviceConfig.FixedMoveStepsImperiallyFuckedUp.Select(fixedMoveStep =>
                new DropDownItemContainer
                {
                    UseIcon = false,
                    UseLocaID = false,
                    UseText = true,
                    Text = fixedMoveStep.ToUnitString(DISTANCE_FORMAT, FloatUtilities.System.Imperial)
                }).ToList();

            // Child colliders are gathered once here. The same list is given to every dropdown to
            // ignore while it is open, and is kept in _allColliders so LoadColliderStateRoutine
            // can re-enable them. Colliders added under this object later are not in it.
            var allColliders = GetComponentsInChildren<Collider>().ToList();
            _allColliders = allColliders;
            _fixedMoveStepOptionsImperiallyFuckedUp.IgnoreCollidersDuringDropDown = allColliders;
            _fixedMoveStepOptionsImperiallyFuckedUp.InitializeDropDownItems(imperialFixedMoveItems, _guiActions.OnChangeFixedMoveStep);
            
            _fixedMoveStepOptionsNonRetarded.IgnoreCollidersDuringDropDown = allColliders;
            _fixedMoveStepOptionsNonRetarded.InitializeDropDownItems(metricFixedMoveItems, _guiActions.OnChangeFixedMoveStep);
            
            _movePlusButton.SetAction(_guiActions.OnFixedMovePlus);
            _moveMinusButton.SetAction(_guiActions.OnFixedMoveMinus);
            
            _fixedMoveAxisRadioToggle.Initialize(_guiActions.OnChangeFixedMoveAxis);

            // Rotation labels are rounded to whole numbers with group separators, e.g. 90 becomes
            // "90 °".
            var fixedRotateStepItems = _serviceConfig.FixedRotationSteps.Select(step => new DropDownItemContainer
            {
                UseIcon = false,
                UseLocaID = false,
                UseText = true,
                Text = $"{step:N0} °"
            }).ToList();

            _fixedRotateStepOptions.IgnoreCollidersDuringDropDown = allColliders;
            
            _fixedRotateStepOptions.InitializeDropDownItems(fixedRotateStepItems, _guiActions.OnChangeFixedRotationStep);
            
            _rotatePlusButton.SetAction(_guiActions.OnFixedRotatePlus);
            _rotateMinusButton.SetAction(_guiActions.OnFixedRotateMinus);
            _fixedRotateAxisRadioToggle.Initialize(_guiActions.OnChangedFixedRotateAxis);

            // Scale labels use the current culture with no fixed format, so 1.5 shows as "1.5" or
            // "1,5" depending on the culture.
            var fixedScaleMenuItems = _serviceConfig.FixedScaleSteps.Select(step => new DropDownItemContainer
            {
                UseIcon = false,
                UseLocaID = false,
                UseText = true,
                Text = step.ToString(CultureInfo.CurrentCulture)
            }).ToList();

            _fixedScaleStepOptions.IgnoreCollidersDuringDropDown = allColliders;
            _fixedScaleStepOptions.InitializeDropDownItems(fixedScaleMenuItems, _guiActions.OnChangeFixedScaleStep);
            
            _scaleUpButton.SetAction(_guiActions.OnFixedScaleUp);
            _scaleDownButton.SetAction(_guiActions.OnFixedScaleDown);

            _applyButton.SetAction(_guiActions.OnApplyScale);

            var applyScaleMenuItems = new List<DropDownItemContainer>();

            // Each entry gets a ratio label from GetScaleString; its localize output is discarded
            // here.
            foreach (var applyScale in localizedManipulationServiceConfig.ApplyScales)
            {
                var scaleString = GetScaleString(applyScale, out _);

                DropDownItemContainer item = new DropDownItemContainer
                {
                    Text = scaleString,
                    UseIcon = false,
                    UseLocaID = false,
                    UseText = true
                };
                
                applyScaleMenuItems.Add(item);
            }

            // Attached before InitializeDropDownItems runs. No other dropdown in the panel
            // receives this handler.
            _applyScaleOptions.ScrollableList_ItemInstantiated += onDropdownItemInstantiated;
            _applyScaleOptions.IgnoreCollidersDuringDropDown = allColliders;
            _applyScaleOptions.InitializeDropDownItems(applyScaleMenuItems, _guiActions.OnChangeApplyScaleStep);
            
            _resetButton.SetAction(_guiActions.ResetAllManipulations);
        }

        public void InitializeHeader(ManipulationGUIActions guiActions)
        {
            // Gives each header tab an action that reports its own position to
            // OnToolConfigurationChanged.
            for (var iteration= 0; iteration < _toolHeader.HeaderProfile.HeaderTabs.Count; iteration++)
            {
                // Copy of the loop counter. Without it, every lambda would capture the one shared
                // iteration variable and every tab would report Count once the loop has finished.
                var index = iteration;
                _toolHeader.HeaderProfile.HeaderTabs[iteration].TabAction = () =>
                {
                    guiActions.OnToolConfigurationChanged(this, index);
                };
            }
            
            // Runs after all tab actions are assigned, so the header starts with the callbacks in
            // place.
            _toolHeader.Initialize();
        }

        /// <summary>
        /// Builds a ratio label. A scale above 1 gives "scale:1", anything else gives
        /// "1:(1/scale)". For example, 2 gives "2:1", 0.25 gives "1:4", 1 gives "1:1" and 0.3 gives
        /// "1:3.333". localize is true only when scale is approximately 1.
        /// </summary>
        private string GetScaleString(float scale, out bool localize)
        {
            localize = Mathf.Approximately(scale, 1f);
            
            return scale > 1 ? 
                $"{scale:###0.###}:1" : 
                $"1:{1 / scale:###0.###}";
        }

        /// <summary>
        /// Looks up the exact float key. A value missing from the dictionary throws
        /// KeyNotFoundException, because unlike UpdateFixedMoveStep there is no nearest-value
        /// fallback. The scale and apply-scale methods behave the same way.
        /// </summary>
        public void UpdateFixedRotateStep(float value)
        {
            var index = _serviceConfig.FixedRotationStepIndices[value];
            _fixedRotateStepOptions.UpdateTitleContent(index);
        }

        public void UpdateFixedMoveAxis(Axis axis)
        {
            _fixedMoveAxisRadioToggle.SelectedValue = axis;
        }
        
        public void UpdateFixedRotateAxis(Axis axis)
        {
            _fixedRotateAxisRadioToggle.SelectedValue = axis;
        }
        
        /// <summary>
        /// Writes IsToggled only when it differs from the requested state, and leaves the toggle
        /// alone otherwise.
        /// </summary>
        public void UpdateBoundingVisual(bool isShow)
        {
            if (_showBoundingToggle.IsToggled != isShow)
            {
                _showBoundingToggle.IsToggled = isShow;
            }
        }

        /// <summary>
        /// Activates the parent of the matching fixed-move dropdown and deactivates the other; for
        /// a system that is neither Metric nor Imperial both stay hidden. Call this before
        /// UpdateFixedMoveStep, which switches on the stored system.
        /// </summary>
        public void UpdateUnitsSystem(FloatUtilities.System system)
        {
            _currentUnitSystem = system;

            _fixedMoveStepOptionsNonRetarded.transform.parent.gameObject.SetActive(_currentUnitSystem == FloatUtilities.System.Metric);
            _fixedMoveStepOptionsImperiallyFuckedUp.transform.parent.gameObject.SetActive(_currentUnitSystem == FloatUtilities.System.Imperial);
            
        }

        /// <summary>
        /// Selects the fixed-move entry for the current unit system. If the exact value is not a
        /// key, the key with the smallest absolute difference is used. For example, with keys 0.01,
        /// 0.1 and 1 a value of 0.3 has distances 0.29, 0.2 and 0.7 and selects 0.1. Ties go to the
        /// key enumerated first, an empty dictionary makes First throw, and an unmatched unit
        /// system changes nothing.
        /// </summary>
        public void UpdateFixedMoveStep(float value)
        {
            switch (_currentUnitSystem)
            {
                case FloatUtilities.System.Metric:
                {
                    if (!_serviceConfig.FixedMoveStepNonRetardedIndices.TryGetValue(value, out var index))
                    {
                        value = _serviceConfig.FixedMoveStepNonRetardedIndices.Keys
                            .OrderBy(k => Mathf.Abs(k - value)).First();
                        
                        index = _serviceConfig.FixedMoveStepNonRetardedIndices[value];
                    }
                    
                    _fixedMoveStepOptionsNonRetarded.UpdateTitleContent(index);
                    break;
                }
                // Same nearest-key lookup as the metric case, against the imperial index
                // dictionary and dropdown.
                case FloatUtilities.System.Imperial:
                {
                    if (!_serviceConfig.FixedMoveStepImperiallyFuckedUpIndices.TryGetValue(value, out var index))
                    {
                        value = _serviceConfig.FixedMoveStepImperiallyFuckedUpIndices.Keys
                            .OrderBy(k => Mathf.Abs(k - value)).First();

                        index = _serviceConfig.FixedMoveStepImperiallyFuckedUpIndices[value];
                    }
                    
                    _fixedMoveStepOptionsImperiallyFuckedUp.UpdateTitleContent(index);

                    break;
                }
            }
        }

        public void UpdateFixedScaleStep(float value)
        {
            var index = _serviceConfig.FixedScaleStepIndices[value];
            _fixedScaleStepOptions.UpdateTitleContent(index);
        }

        public void UpdateApplyScaleStep(float value)
        {
            var index = _serviceConfig.ApplyScaleStepIndices[value];
            _applyScaleOptions.UpdateTitleContent(index);
        }

        /// <summary>
        /// Zero objects disables every step and apply button. Exactly one object hides the
        /// multiple-objects toggle and disables the reference space toggle. Two or more objects
        /// show and enable both. UpdateTool later sets the visibility of these two toggles again by
        /// tool type.
        /// </summary>
        public void UpdateObjectsToManipulate(List<ManipulationObjectInformation> objectsToManipulate)
        {
            bool canManipulate = objectsToManipulate.Count > 0;
            bool multipleObjects = objectsToManipulate.Count > 1;

            _multipleObjectsBehaviorToggle.SetActive(multipleObjects);
            _referenceSpaceToggle.SetEnabledState(multipleObjects);

            _movePlusButton.SetEnabledState(canManipulate);
            _moveMinusButton.SetEnabledState(canManipulate);
            _rotatePlusButton.SetEnabledState(canManipulate);
            _rotateMinusButton.SetEnabledState(canManipulate);
            _scaleUpButton.SetEnabledState(canManipulate);
            _scaleDownButton.SetEnabledState(canManipulate);
            _applyButton.SetEnabledState(canManipulate);
        }

        public void UpdateMultipleObjectsBehavior(MultipleObjectBehaviorType multipleObjectBehavior)
        {
            // Dictionary indexer: a behaviour missing from the configuration throws
            // KeyNotFoundException, as do the other index lookups below.
            _multipleObjectsBehaviorToggle.SelectedValue = _serviceConfig.MultipleObjectBehaviorTypeIndices[multipleObjectBehavior];
        }

        public void UpdateReferenceSpace(ReferenceSpace referenceSpace)
        {
            _referenceSpaceToggle.SelectedValue =
                _serviceConfig.ReferenceSpaceIndices[referenceSpace];
        }

        /// <summary>
        /// Selects the bounds type, then enables the reference space and position toggles only for
        /// AxisAligned and disables them for every other type. UpdateTool calls this for
        /// BoundingBoxTool after its own enabling, so this decision is the one that stays.
        /// </summary>
        public void UpdateBoundsType(BoundsType boundsType)
        {
            _boundsTypeToggle.SelectedValue = _serviceConfig.BoundsTypeIndices[boundsType];

            if (boundsType == BoundsType.AxisAligned)
            {
                _referenceSpaceToggle.SetEnabled();
                _referencePositionToggle.SetEnabled();
            }
            else
            {
                _referenceSpaceToggle.SetDisabled();
                _referencePositionToggle.SetDisabled();
            }
        }

        public void UpdateReferenceTransform(ReferencePosition referencePosition)
        {
            _referencePositionToggle.SelectedValue =
                _serviceConfig.ReferencePositionIndices[referencePosition];
        }
        
        /// <summary>
        /// Adjusts the panel for the active tool. Visibility is set first by tool type, then the
        /// bounding box prefab branch sets enabled states, then the reference values are pushed,
        /// and the GrabTool block runs last so it overrides the earlier choices for that tool.
        /// </summary>
        public void UpdateTool(ManipulationModel state)
        {
            var toolConfiguration = state.ToolConfiguration;
            int index = _serviceConfig.ToolConfigurationIndices[toolConfiguration];

            // This shows the bounding settings only for GrabTool; the GrabTool block below also
            // activates them.
            _showBoundingSettings.SetActive( toolConfiguration.ToolType == typeof(GrabTool));
            
            _toolHeader.SetTabSelected(index, false);

            _tapToPlaceRotationToggle.SetActive(toolConfiguration.ToolType == typeof(TapToPlaceTool));
            _multipleObjectsBehaviorToggle.SetActive(toolConfiguration.ToolType != typeof(TapToPlaceTool)); 
            _referenceSpaceToggle.SetActive(toolConfiguration.ToolType != typeof(TapToPlaceTool));
            _referencePositionToggle.SetActive(toolConfiguration.ToolType != typeof(GrabTool));

            _fixedMoveSettings.SetActive(toolConfiguration.ToolType == typeof(MoveTool));
            _fixedRotateSettings.SetActive(toolConfiguration.ToolType == typeof(RotateTool));
            _fixedScaleSettings.SetActive(toolConfiguration.ToolType == typeof(ScaleTool));
            
            // Prefab names are matched case-insensitively by substring. "inspection" is checked
            // first, so a name containing both words takes this branch.
            if (toolConfiguration.ToolType == typeof(BoundingBoxTool) && toolConfiguration.WidgetPrefab.name.ToLower().Contains("inspection"))
            {
                _referenceSpaceToggle.SetEnabled();
                _referencePositionToggle.SetEnabled();
                _boundsTypeToggle.SetActive(false);
            }
            else if (toolConfiguration.ToolType == typeof(BoundingBoxTool) && toolConfiguration.WidgetPrefab.name.ToLower().Contains("boundingbox"))
            {
                _boundsTypeToggle.SetActive(true);
            }
            else
            {
                _referenceSpaceToggle.SetDisabled();
                _referencePositionToggle.SetDisabled();
                _boundsTypeToggle.SetActive(false);
            }
            
            // For BoundingBoxTool, UpdateBoundsType runs after the branch above. With any bounds
            // type other than AxisAligned, the reference toggles end up disabled even in the
            // inspection case.
            if (state.ToolConfiguration.ToolType == typeof(BoundingBoxTool))
            {
                UpdateBoundsType(state.BoundsType);
                UpdateReferenceSpace(state.ReferenceSpace);
                UpdateReferenceTransform(state.ReferencePosition);
            }
            else
            {
                UpdateReferenceSpace(state.ReferenceSpace);
            }

            _resetButton.gameObject.SetActive(toolConfiguration.ToolType != typeof(GrabTool));

            // GrabTool is not TapToPlaceTool, so the earlier line activated the reference space
            // toggle. This block disables and hides both reference toggles again and applies the
            // bounding visual state.
            if (toolConfiguration.ToolType == typeof(GrabTool))
            {
                UpdateBoundingVisual(state.IsBoundingActive);
                _showBoundingSettings.SetActive(true);
                _referenceSpaceToggle.SetDisabled();
                _referencePositionToggle.SetDisabled();
                _referenceSpaceToggle.SetActive(false);
                _referencePositionToggle.SetActive(false);
            }
        }

        /// <summary>
        /// An axis toggle shows as locked when its single flag or either pair flag containing that
        /// axis is set. For example, LockXZ marks both X and Z.
        /// </summary>
        public void UpdateLockAxes(LockAxes lockAxes)
        {
            _xButton.SelectedValue = 
                lockAxes.IsFlagSet(LockAxes.LockX) || lockAxes.IsFlagSet(LockAxes.LockXZ) || lockAxes.IsFlagSet(LockAxes.LockXY);
            _yButton.SelectedValue = 
                lockAxes.IsFlagSet(LockAxes.LockY) || lockAxes.IsFlagSet(LockAxes.LockXY) || lockAxes.IsFlagSet(LockAxes.LockYZ);
            _zButton.SelectedValue = 
                lockAxes.IsFlagSet(LockAxes.LockZ) || lockAxes.IsFlagSet(LockAxes.LockYZ) || lockAxes.IsFlagSet(LockAxes.LockXZ);
            
            // && binds tighter than ||. Each toggle is disabled when the other two axes are locked
            // individually or by their pair flag, so the last free axis cannot be toggled.
            _xButton.SetDisabled(lockAxes.IsFlagSet(LockAxes.LockY) && lockAxes.IsFlagSet(LockAxes.LockZ) || lockAxes.IsFlagSet(LockAxes.LockYZ));
            _yButton.SetDisabled(lockAxes.IsFlagSet(LockAxes.LockX) && lockAxes.IsFlagSet(LockAxes.LockZ) || lockAxes.IsFlagSet(LockAxes.LockXZ));
            _zButton.SetDisabled(lockAxes.IsFlagSet(LockAxes.LockX) && lockAxes.IsFlagSet(LockAxes.LockY) || lockAxes.IsFlagSet(LockAxes.LockXY));
        }

        /// <summary>
        /// Only one of the snapping and stepwise option groups is active, chosen by the
        /// constraint's type; any other constraint type hides both.
        /// </summary>
        public void UpdateConstraints(BaseManipulationConstraintConfiguration constraintConfiguration)
        {
            _constraintToggle.SelectedValue = _serviceConfig.ConstraintConfigurationIndices[constraintConfiguration];
            _snappingSettings.SetActive(constraintConfiguration.Type == typeof(SnappingConstraint));
            _stepwiseSettings.SetActive(constraintConfiguration.Type == typeof(StepwiseConstraint));
        }

        public void UpdateSnappingType(SnappingMode snappingMode)
        {
            // Casts the enum straight to an index instead of using a dictionary, so the snapping
            // mode options must be listed in the enum's numeric order. The snapping reference
            // method below relies on the same ordering.
            _snappingModeToggle.SelectedValue = (int) snappingMode;
        }

        public void UpdateSnappingReference(SnappingReference snappingReference)
        {
            _snappingReferenceToggle.SelectedValue = (int) snappingReference;
        }

        public void UpdateMoveStep(float moveStep)
        {
            // Needs the exact float key. A step value that was computed rather than taken from the
            // configuration may not match and will throw.
            _moveStepToggle.SelectedValue = _serviceConfig.MoveStepIndices[moveStep];
        }

        public void UpdateRotationStep(float rotationStep)
        {
            _rotationStepToggle.SelectedValue = _serviceConfig.RotationStepIndices[rotationStep];
        }

        public void UpdateScaleStep(float scaleStep)
        {
            _scaleStepToggle.SelectedValue = _serviceConfig.ScaleStepIndices[scaleStep];
        }
        
        public void UpdateTapToPlaceRotation(TapToPlaceRotation rotationMode)
        {
            _tapToPlaceRotationToggle.SelectedValue =
                _serviceConfig.TapToPlaceRotationIndices[rotationMode];
        }

        /// <summary>
        /// Deactivates and reactivates the reset button within one call, so Unity runs OnDisable
        /// and OnEnable on its components without a visible gap.
        /// </summary>
        public void ResetButtonDings()
        {
            _resetButton.gameObject.SetActive(false);
            _resetButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// Order matters. UpdateBoundsType and UpdateReferenceSpace run before UpdateTool, whose
        /// visibility and enabled choices then win, and UpdateTool also overrides what
        /// UpdateObjectsToManipulate set for the multiple-objects toggle. UpdateUnitsSystem must
        /// precede UpdateFixedMoveStep.
        /// </summary>
        public void UpdateGui(ManipulationModel state)
        {
            UpdateObjectsToManipulate(state.ObjectsToManipulate);
            UpdateMultipleObjectsBehavior(state.MultipleObjectBehaviorType);

            UpdateBoundsType(state.BoundsType);
            UpdateReferenceSpace(state.ReferenceSpace);
            UpdateReferenceTransform(state.ReferencePosition);
            UpdateTool(state);
            UpdateLockAxes(state.LockAxes);
            UpdateConstraints(state.ManipulationConstraintConfig);
            UpdateSnappingReference(state.SnappingReference);
            UpdateMoveStep(state.MoveStep);
            UpdateSnappingType(state.SnappingMode);
            UpdateRotationStep(state.RotationStep);
            UpdateScaleStep(state.ScaleStep);
            UpdateTapToPlaceRotation(state.TapToPlaceRotation);
            UpdateUnitsSystem(state.UnitsSystem);
            UpdateFixedMoveStep(state.FixedMoveStep);
            UpdateFixedRotateStep(state.FixedRotateStep);
            UpdateFixedScaleStep(state.FixedScaleStep);
            UpdateApplyScaleStep(state.ApplyScale);
            UpdateFixedMoveAxis(state.FixedMoveAxis);
            UpdateFixedRotateAxis(state.FixedRotateAxis);
            UpdateBoundingVisual(state.IsBoundingActive);
        }

        /// <summary>
        /// Starts the delayed collider re-enable first and then lets the state apply itself to this
        /// panel immediately, so the colliders come back half a second after ApplyState.
        /// StartCoroutine requires this GameObject to be active.
        /// </summary>
        public void UpdateState(ObjectInteractionState newState)
        {
            LoadColliderState();
            newState.ApplyState(this);
        }

        /// <summary>
        /// A null collider is logged and skipped. Otherwise, if the collider's GameObject has a
        /// CalriNiaAction, it is enabled or disabled without changing its visuals.
        /// </summary>
        private void SetEnable(Collider collider, bool isEnable)
        {
            if (collider == null)
            {
                print("collider is null");
                return;
            }
            
            CalriNiaAction colliderButton = collider.GetComponent<CalriNiaAction>();
            if (colliderButton != null)
            {
                colliderButton.SetEnableWithoutVisuals(isEnable);
            }
        }

        private void LoadColliderState()
        {
            StartCoroutine(LoadColliderStateRoutine());
        }

        /// <summary>
        /// Waits 0.5 seconds of scaled time, then turns every stored collider back on and
        /// re-enables any CalriNiaAction attached to it. Destroyed or null entries are logged and
        /// skipped.
        /// </summary>
        private IEnumerator LoadColliderStateRoutine()
        {
            yield return new WaitForSeconds(0.5f);

            foreach (var ignoredCollider in _allColliders)
            {
                if (ignoredCollider == null)
                {
                    print("ignoredCollider is null");
                    continue;
                }

                ignoredCollider.enabled = true;
                SetEnable(ignoredCollider, true);
            } 
        }

        /// <summary>
        /// Empty until Initialize fills it, so a collider reload before Initialize does nothing.
        /// </summary>
        private List<Collider> _allColliders = new List<Collider>();
    }
}
