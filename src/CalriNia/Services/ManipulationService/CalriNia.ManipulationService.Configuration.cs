/*
 * Holds the manipulation service's option lists as a ScriptableObject asset that is edited in the
 * Inspector, and exposes each list filtered to its active entries. Every public list property
 * reads its private serialized list. It drops empty or destroyed references and entries whose
 * Active flag is false, then returns a fresh list, so changing the result does not change the
 * asset. ConfigurationSanityCheck walks these filtered lists in a fixed order and fails on the
 * first category that has no active entry.
 */
namespace CalriNia.Services.ManipulationService
{
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using Microsoft.MixedReality.Toolkit.Input;

    using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
    using CalriNia.VeldeLin.Core.Services;

    /// <summary>
    /// The attribute adds an entry under the editor's Assets &gt; Create menu. fileName is the
    /// default name for a new asset, and order only places the entry among that menu's items.
    /// </summary>
    [CreateAssetMenu(menuName = "CalriNia/Services/Manipulation Service/Manipulation Service Configuration", fileName = "CalriNiaManipulationServiceConfiguration", order = 16)]
    public class CalriNiaManipulationServiceConfiguration : BaseCalriNiaManipulationServiceConfiguration
    {
        /// <summary>
        /// A slot filled in the Inspector may be empty or may point to a configuration that has
        /// been switched off, so callers should read through the property below.
        /// </summary>
        [SerializeField]
        private List<BaseManipulationToolConfiguration> _availableToolConfigurations;
        /// <summary>
        /// The bool test uses UnityEngine.Object's implicit conversion, which is false for null and
        /// destroyed objects, so missing references are dropped before Active is read. Example:
        /// entries [A active, empty slot, B inactive] give [A]. Each read builds a new list, so
        /// cache the result rather than reading it repeatedly in a loop.
        /// </summary>
        public List<BaseManipulationToolConfiguration> AvailableToolConfigurations => _availableToolConfigurations.Where(item => item && item.Active).ToList();

        [SerializeField]
        private List<BaseManipulationConstraintConfiguration> _availableConstraintConfigurations;
        /// <summary>
        /// Filters the same way as the tool list, and the sanity check requires at least one active
        /// constraint configuration.
        /// </summary>
        public List<BaseManipulationConstraintConfiguration> AvailableConstraintConfigurations => _availableConstraintConfigurations.Where(item => item && item.Active).ToList();

        #region ManipulationOptions 
        /// <summary>
        /// Each option list in this region follows the same pattern: a serialized field edited in
        /// the Inspector, and a read-only property that returns only that field's non-null, active
        /// entries as a new list.
        /// </summary>
        [SerializeField]
        private List<MultipleObjectBehaviorOption> _availableMultipleBehaviorOptions;
        public List<MultipleObjectBehaviorOption> AvailableMultipleBehaviorOptions => _availableMultipleBehaviorOptions.Where(item => item && item.Active).ToList();

        [SerializeField]
        private List<ReferenceSpaceOption> _availableReferenceSpaces;
        public List<ReferenceSpaceOption> AvailableReferenceSpaces => _availableReferenceSpaces.Where(item => item && item.Active).ToList();

        [SerializeField]
        private List<BoundsTypeOption> _availableBoundsTypes;
        public List<BoundsTypeOption> AvailableBoundsTypes => _availableBoundsTypes.Where(item => item && item.Active).ToList();

        [SerializeField]
        private List<ReferencePositionOption> _availableReferencePositions;
        public List<ReferencePositionOption> AvailableReferencePositions => _availableReferencePositions.Where(item => item && item.Active).ToList();

        [SerializeField]
        private List<LockAxesOption> _availableLockAxes;
        public List<LockAxesOption> AvailableLockAxes => _availableLockAxes.Where(item => item && item.Active).ToList();

        [SerializeField]
        private List<SnappingModeOption> _availableSnappingModes;
        public List<SnappingModeOption> AvailableSnappingModes => _availableSnappingModes.Where(item => item && item.Active).ToList();

        [SerializeField]
        private List<SnappingReferenceOption> _availableSnappingReferences;
        public List<SnappingReferenceOption> AvailableSnappingReferences => _availableSnappingReferences.Where(item => item && item.Active).ToList();

        [SerializeField]
        private List<StepwiseMoveOption> _availableMoveSteps;
        public List<StepwiseMoveOption> AvailableMoveSteps => _availableMoveSteps.Where(item => item && item.Active).ToList();

        [SerializeField]
        private List<StepwiseRotateOption> _availableRotationSteps;
        public List<StepwiseRotateOption> AvailableRotationSteps => _availableRotationSteps.Where(item => item && item.Active).ToList();

        [SerializeField]
        private List<StepwiseScaleOption> _availableScaleSteps;
        public List<StepwiseScaleOption> AvailableScaleSteps => _availableScaleSteps.Where(item => item && item.Active).ToList();

        [SerializeField]
        private List<TapToPlaceRotationOption> _availableTapToPlaceRotations;
        public List<TapToPlaceRotationOption> AvailableTapTopPlaceRotationOptions => _availableTapToPlaceRotations.Where(item => item && item.Active).ToList();

        /// <summary>
        /// Metric and imperial fixed move steps are two separate lists of the same option type.
        /// Each unit system keeps its own steps, and each list must have an active entry for the
        /// configuration to pass.
        /// </summary>
        [SerializeField]
        private List<FixedMoveOption> _availableFixedMoveStepsNonRetarded;
        public List<FixedMoveOption> AvailableFixedMoveStepsMetric => _availableFixedMoveStepsNonRetarded.Where(item => item && item.Active).ToList();

        [SerializeField]
        private List<FixedMoveOption> _availableFixedMoveStepsImperiallyFuckedUp;
        public List<FixedMoveOption> AvailableFixedMoveStepsImperial => _availableFixedMoveStepsImperiallyFuckedUp.Where(item => item && item.Active).ToList();

        [SerializeField]
        private List<FixedRotateOption> _availableFixedRotationSteps;
        public List<FixedRotateOption> AvailableFixedRotationSteps => _availableFixedRotationSteps.Where(item => item && item.Active).ToList();

        [SerializeField]
        private List<FixedScaleOption> _availableFixedScaleSteps;
        public List<FixedScaleOption> AvailableFixedScaleSteps => _availableFixedScaleSteps.Where(item => item && item.Active).ToList();

        [SerializeField]
        private List<ApplyScaleOption> _availableApplyScaleOptions;
        public List<ApplyScaleOption> AvailableApplyScaleOptions => _availableApplyScaleOptions.Where(item => item && item.Active).ToList();
        #endregion

        /// <summary>
        /// This getter has a side effect: on failure it logs through Debug.LogError with this asset
        /// as context, so clicking the message in the Console highlights the asset. Checks run in a
        /// fixed order that differs from the field order, and they stop at the first empty
        /// category. A configuration with several empty categories therefore shows one error per
        /// read and must be fixed and read again to reveal the next.
        /// </summary>
        public bool ConfigurationSanityCheck
        {
            get
            {
                // Each Count rebuilds the filtered list, so one full pass allocates a list for
                // every category. A category counts as empty when all of its entries are missing
                // or inactive, not only when its serialized list has no items.
                if (AvailableToolConfigurations.Count == 0)
                {
                    Debug.LogError("No Active Tool Profiles in configuration!", this);

                    return false;
                }

                if (AvailableConstraintConfigurations.Count == 0)
                {
                    Debug.LogError("No Active Constraint Profiles in configuration!", this);

                    return false;
                }

                if (AvailableBoundsTypes.Count == 0)
                {
                    Debug.LogError("No Active Bounds Types in configuration!", this);

                    return false;
                }

                if (AvailableReferenceSpaces.Count == 0)
                {
                    Debug.LogError("No Active ReferenceSpace Profiles in configuration!", this);

                    return false;
                }

                if (AvailableReferencePositions.Count == 0)
                {
                    Debug.LogError("No Active ReferencePosition Profiles in configuration!", this);

                    return false;
                }

                if (AvailableLockAxes.Count == 0)
                {
                    Debug.LogError("No Active LockAxes Profiles in configuration!", this);

                    return false;
                }

                if (AvailableMultipleBehaviorOptions.Count == 0)
                {
                    Debug.LogError("No Active MultipleBehavior Profiles in configuration!", this);

                    return false;
                }

                if (AvailableMoveSteps.Count == 0)
                {
                    Debug.LogError("No Active MoveStep Profiles in configuration!", this);

                    return false;
                }

                if (AvailableRotationSteps.Count == 0)
                {
                    Debug.LogError("No Active RotationStep Profiles in configuration!", this);

                    return false;
                }

                if (AvailableScaleSteps.Count == 0)
                {
                    Debug.LogError("No Active ScaleStep Profiles in configuration!", this);

                    return false;
                }

                if (AvailableSnappingModes.Count == 0)
                {
                    Debug.LogError("No Active SnappingMode Profiles in configuration!", this);

                    return false;
                }

                if (AvailableSnappingReferences.Count == 0)
                {
                    Debug.LogError("No Active SnappingReference Profiles in configuration!", this);

                    return false;
                }

                if (AvailableTapTopPlaceRotationOptions.Count == 0)
                {
                    Debug.LogError("No Active TapToPlaceRotation Profiles in configuration!", this);

                    return false;
                }

                // Metric and imperial steps are checked separately, so a configuration with only
                // metric fixed move steps active still fails at the next check.
                if (AvailableFixedMoveStepsMetric.Count == 0)
                {
                    Debug.LogError("No Active Metric FixedMoveSteps Profiles in configuration!", this);

                    return false;
                }

                if (AvailableFixedMoveStepsImperial.Count == 0)
                {
                    Debug.LogError("No Active Imperial FixedMoveSteps Profiles in configuration!", this);

                    return false;
                }

                if (AvailableFixedRotationSteps.Count == 0)
                {
                    Debug.LogError("No Active FixedRotationSteps Profiles in configuration!", this);

                    return false;
                }

                if (AvailableFixedScaleSteps.Count == 0)
                {
                    Debug.LogError("No Active FixedScaleSteps Profiles in configuration!", this);

                    return false;
                }

                if (AvailableApplyScaleOptions.Count == 0)
                {
                    Debug.LogError("No Active ApplyScaleSteps Profiles in configuration!", this);

                    return false;
                }

                // Reached only when every check above found at least one active entry. Each
                // serialized option list declared in this class has exactly one check.
                return true;
            }
        }
    }
}
