/*
 * Turns a CalriNiaManipulationServiceConfiguration into flat, index-aligned lookup tables for each
 * kind of manipulation option. The constructor first copies each option list of the config into an
 * option array, casting most of them to their localized option types. It then sizes a value array
 * and a value-to-index dictionary for each list, and finally walks each option array once to fill
 * both. Afterwards, for each list, position i of the option array and position i of the value
 * array describe the same entry, and the dictionary maps that value back to i. All members are
 * public fields of a struct, so copying the struct shares the same arrays and dictionaries rather
 * than duplicating them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using CalriNia.VeldeLin.Utilities.EnumUtils;
using CalriNia.Services.ManipulationService;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    /// <summary>
    /// A default instance, or one whose constructor was not called, leaves every array and
    /// dictionary null; only the constructor below fills them.
    /// </summary>
    [Serializable]
    public struct LocalizedCalriNiaManipulationServiceConfiguration
    {
        /// <summary>
        /// Option arrays copied from the config in the config's order; that order defines the
        /// positions used by the dictionaries and value arrays below.
        /// </summary>
        public LocalizedMultipleObjectsBehaviorOption[] LocalizedMultipleObjectBehaviors;
        public LocalizedReferenceSpaceOption[] LocalizedReferenceSpaces;
        public LocalizedReferencePositionOption[] LocalizedReferencePositions;
        public LocalizedBoundsTypeOption[] LocalizedBoundsTypes;
        public LocalizedManipulationToolConfiguration[] LocalizedToolConfigurations;
        /// <summary>
        /// Three views of the same AvailableLockAxes list, each keeping only the options that pass
        /// the IsFlagSet test for one axis flag, so one option can appear in several of them with a
        /// different position in each.
        /// </summary>
        public LocalizedLockAxesOption[] LocalizedXLockAxes;
        public LocalizedLockAxesOption[] LocalizedYLockAxes;
        public LocalizedLockAxesOption[] LocalizedZLockAxes;
        public LocalizedManipulationConstraintConfiguration[] LocalizedConstraintConfigurations;
        public LocalizedSnappingModeOption[] LocalizedSnappingModes;
        public LocalizedSnappingReferenceOption[] LocalizedSnappingReferences;
        /// <summary>
        /// These three, the fixed arrays and the apply-scale array below are copied without a cast,
        /// keeping the element type the config already uses.
        /// </summary>
        public StepwiseMoveOption[] MoveStepOptions;
        public StepwiseRotateOption[] RotateStepOptions;
        public StepwiseScaleOption[] ScaleStepOptions;
        public LocalizedTapToPlaceRotationOption[] LocalizedTapToPlaceRotationOptions;
        /// <summary>
        /// Filled from the config's AvailableFixedMoveStepsMetric list, while the next field is
        /// filled from AvailableFixedMoveStepsImperial; the two lists are indexed separately.
        /// </summary>
        public FixedMoveOption[] FixedMoveStepNonRetardedOptions;
        public FixedMoveOption[] FixedMoveStepImperiallyFuckedUpOptions;
        public FixedRotateOption[] FixedRotateStepOptions;
        public FixedScaleOption[] FixedScaleStepOptions;
        public ApplyScaleOption[] ApplyScaleOptions;

        /// <summary>
        /// Each dictionary maps an option's Value back to its position in the matching option
        /// array; a value that appears twice keeps the later position, because the fill loops write
        /// through the indexer.
        /// </summary>
        public Dictionary<MultipleObjectBehaviorType, int> MultipleObjectBehaviorTypeIndices;
        public Dictionary<ReferenceSpace, int> ReferenceSpaceIndices;
        public Dictionary<BoundsType, int> BoundsTypeIndices;
        public Dictionary<ReferencePosition, int> ReferencePositionIndices;
        public Dictionary<LockAxes, int> LockAxesXIndices;
        public Dictionary<LockAxes, int> LockAxesYIndices;
        public Dictionary<LockAxes, int> LockAxesZIndices;
        /// <summary>
        /// Keys here are the option objects themselves, not a Value field, so lookups depend on
        /// whatever equality the configuration types define.
        /// </summary>
        public Dictionary<BaseManipulationToolConfiguration, int> ToolConfigurationIndices;
        public Dictionary<BaseManipulationConstraintConfiguration, int> ConstraintConfigurationIndices;
        public Dictionary<SnappingMode, int> SnappingModeIndices;
        public Dictionary<SnappingReference, int> SnappingReferenceIndices;
        /// <summary>
        /// Float-keyed maps match by exact float equality, so a step value that differs from the
        /// configured one in its last bit finds no entry; reading a missing key through the indexer
        /// throws KeyNotFoundException.
        /// </summary>
        public Dictionary<float, int> MoveStepIndices;
        public Dictionary<float, int> RotationStepIndices;
        public Dictionary<float, int> ScaleStepIndices;
        public Dictionary<TapToPlaceRotation, int> TapToPlaceRotationIndices;
        public Dictionary<float, int> FixedMoveStepNonRetardedIndices;
        public Dictionary<float, int> FixedMoveStepImperiallyFuckedUpIndices;
        public Dictionary<float, int> FixedRotationStepIndices;
        public Dictionary<float, int> FixedScaleStepIndices;
        public Dictionary<float, int> ApplyScaleStepIndices;
        
        /// <summary>
        /// Raw values parallel to the option arrays, so that ReferenceSpaces[i] equals
        /// LocalizedReferenceSpaces[i].Value. For example, if AvailableReferenceSpaces yields
        /// options with values A, B, C, then ReferenceSpaces is [A, B, C] and ReferenceSpaceIndices
        /// is {A:0, B:1, C:2}.
        /// </summary>
        public MultipleObjectBehaviorType[] MultipleObjectBehaviorTypes;
        public ReferenceSpace[] ReferenceSpaces;
        public BoundsType[] BoundsTypes;
        public ReferencePosition[] ReferencePositions;
        public LockAxes[] LockAxesX;
        public LockAxes[] LockAxesY;
        public LockAxes[] LockAxesZ;
        /// <summary>
        /// These two hold the option objects themselves rather than a Value, typed as the base
        /// configuration classes.
        /// </summary>
        public BaseManipulationToolConfiguration[] ToolConfigurations;
        public BaseManipulationConstraintConfiguration[] ConstraintConfigurations;
        public SnappingMode[] SnappingModes;
        public SnappingReference[] SnappingReferences;
        public float[] MoveSteps;
        public float[] RotationSteps;
        public float[] ScaleSteps;
        public TapToPlaceRotation[] TapToPlaceRotations;
        public float[] FixedMoveStepsNonRetarded;
        public float[] FixedMoveStepsImperiallyFuckedUp;
        public float[] FixedRotationSteps;
        public float[] FixedScaleSteps;
        public float[] ApplyScales;

        /// <summary>
        /// A null config throws on the first member access, and a null list inside it throws from
        /// the LINQ call that reads it. Cast throws InvalidCastException if an element is not of
        /// the target localized type, so each cast list must contain only that type.
        /// </summary>
        public LocalizedCalriNiaManipulationServiceConfiguration(CalriNiaManipulationServiceConfiguration config)
        {
            // The option arrays must be built first, because every capacity and array length below
            // reads their Length.
            LocalizedMultipleObjectBehaviors = config.AvailableMultipleBehaviorOptions.Cast<LocalizedMultipleObjectsBehaviorOption>().ToArray();
            LocalizedReferenceSpaces = config.AvailableReferenceSpaces.Cast<LocalizedReferenceSpaceOption>().ToArray();
            LocalizedReferencePositions = config.AvailableReferencePositions.Cast<LocalizedReferencePositionOption>().ToArray();
            LocalizedToolConfigurations = config.AvailableToolConfigurations.Cast<LocalizedManipulationToolConfiguration>().ToArray();
            LocalizedBoundsTypes = config.AvailableBoundsTypes.Cast<LocalizedBoundsTypeOption>().ToArray();
            // Each axis filter scans the full lock-axes list on its own, and each result keeps the
            // config's order.
            LocalizedXLockAxes = config.AvailableLockAxes.Where(a => a.Value.IsFlagSet(LockAxes.LockX)).Cast<LocalizedLockAxesOption>().ToArray();
            LocalizedYLockAxes = config.AvailableLockAxes.Where(a => a.Value.IsFlagSet(LockAxes.LockY)).Cast<LocalizedLockAxesOption>().ToArray();
            LocalizedZLockAxes = config.AvailableLockAxes.Where(a => a.Value.IsFlagSet(LockAxes.LockZ)).Cast<LocalizedLockAxesOption>().ToArray();
            LocalizedConstraintConfigurations = config.AvailableConstraintConfigurations.Cast<LocalizedManipulationConstraintConfiguration>().ToArray();
            LocalizedSnappingModes = config.AvailableSnappingModes.Cast<LocalizedSnappingModeOption>().ToArray();
            LocalizedSnappingReferences = config.AvailableSnappingReferences.Cast<LocalizedSnappingReferenceOption>().ToArray();
            MoveStepOptions = config.AvailableMoveSteps.ToArray();
            RotateStepOptions = config.AvailableRotationSteps.ToArray();
            ScaleStepOptions = config.AvailableScaleSteps.ToArray();
            LocalizedTapToPlaceRotationOptions = config.AvailableTapTopPlaceRotationOptions.Cast<LocalizedTapToPlaceRotationOption>().ToArray();
            FixedMoveStepNonRetardedOptions = config.AvailableFixedMoveStepsMetric.ToArray();
            FixedMoveStepImperiallyFuckedUpOptions = config.AvailableFixedMoveStepsImperial.ToArray();
            FixedRotateStepOptions = config.AvailableFixedRotationSteps.ToArray();
            FixedScaleStepOptions = config.AvailableFixedScaleSteps.ToArray();
            ApplyScaleOptions = config.AvailableApplyScaleOptions.ToArray();

            // Capacities are sizing hints only; a dictionary grows if it receives more entries
            // than its capacity.
            MultipleObjectBehaviorTypeIndices = new Dictionary<MultipleObjectBehaviorType, int>(LocalizedMultipleObjectBehaviors.Length);
            ReferenceSpaceIndices = new Dictionary<ReferenceSpace, int>(LocalizedReferenceSpaces.Length);
            ReferencePositionIndices = new Dictionary<ReferencePosition, int>(LocalizedReferencePositions.Length);
            BoundsTypeIndices = new Dictionary<BoundsType, int>(LocalizedBoundsTypes.Length);
            LockAxesXIndices = new Dictionary<LockAxes, int>(LocalizedXLockAxes.Length);
            LockAxesYIndices = new Dictionary<LockAxes, int>(LocalizedYLockAxes.Length);
            LockAxesZIndices = new Dictionary<LockAxes, int>(LocalizedZLockAxes.Length);
            ToolConfigurationIndices = new Dictionary<BaseManipulationToolConfiguration, int>(LocalizedToolConfigurations.Length);
            ConstraintConfigurationIndices = new Dictionary<BaseManipulationConstraintConfiguration, int>(LocalizedConstraintConfigurations.Length);
            SnappingModeIndices = new Dictionary<SnappingMode, int>(LocalizedSnappingModes.Length);
            SnappingReferenceIndices = new Dictionary<SnappingReference, int>(LocalizedSnappingReferences.Length);
            MoveStepIndices = new Dictionary<float, int>(MoveStepOptions.Length);
            RotationStepIndices = new Dictionary<float, int>(ScaleStepOptions.Length);
            ScaleStepIndices = new Dictionary<float, int>(RotateStepOptions.Length);
            TapToPlaceRotationIndices = new Dictionary<TapToPlaceRotation, int>(LocalizedTapToPlaceRotationOptions.Length);
            FixedMoveStepNonRetardedIndices = new Dictionary<float, int>(FixedMoveStepNonRetardedOptions.Length);
            FixedMoveStepImperiallyFuckedUpIndices = new Dictionary<float, int>(FixedMoveStepImperiallyFuckedUpOptions.Length);
            FixedRotationStepIndices = new Dictionary<float, int>(FixedScaleStepOptions.Length);
            FixedScaleStepIndices = new Dictionary<float, int>(FixedRotateStepOptions.Length);
            ApplyScaleStepIndices = new Dictionary<float, int>(ApplyScaleOptions.Length);
            
            // Each value array has exactly the length of its option array, so the loops below fill
            // every slot.
            MultipleObjectBehaviorTypes = new MultipleObjectBehaviorType[LocalizedMultipleObjectBehaviors.Length];
            ReferenceSpaces = new ReferenceSpace[LocalizedReferenceSpaces.Length];
            ReferencePositions = new ReferencePosition[LocalizedReferencePositions.Length];
            BoundsTypes = new BoundsType[LocalizedBoundsTypes.Length];
            LockAxesX = new LockAxes[LocalizedXLockAxes.Length];
            LockAxesY = new LockAxes[LocalizedYLockAxes.Length];
            LockAxesZ = new LockAxes[LocalizedZLockAxes.Length];
            ToolConfigurations = new BaseManipulationToolConfiguration[LocalizedToolConfigurations.Length];
            ConstraintConfigurations = new BaseManipulationConstraintConfiguration[LocalizedConstraintConfigurations.Length];
            SnappingModes = new SnappingMode[LocalizedSnappingModes.Length];
            SnappingReferences = new SnappingReference[LocalizedSnappingReferences.Length];
            MoveSteps = new float[MoveStepOptions.Length];
            ScaleSteps = new float[ScaleStepOptions.Length];
            RotationSteps = new float[RotateStepOptions.Length];
            TapToPlaceRotations = new TapToPlaceRotation[LocalizedTapToPlaceRotationOptions.Length];
            FixedMoveStepsImperiallyFuckedUp = new float[FixedMoveStepImperiallyFuckedUpOptions.Length];
            FixedMoveStepsNonRetarded = new float[FixedMoveStepNonRetardedOptions.Length];
            FixedRotationSteps = new float[FixedRotateStepOptions.Length];
            FixedScaleSteps = new float[FixedScaleStepOptions.Length];
            ApplyScales = new float[ApplyScaleOptions.Length];
            
            // Every loop below follows the same pattern: position i in the value array gets the
            // option's Value, and the dictionary maps that Value to i. With values [A, B, A], the
            // array stays [A, B, A] while the dictionary ends as {A:2, B:1}, because the indexer
            // replaces an existing entry where Add would throw.
            for (int i = 0; i < LocalizedMultipleObjectBehaviors.Length; i++)
            {
                LocalizedMultipleObjectsBehaviorOption option = LocalizedMultipleObjectBehaviors[i];
                MultipleObjectBehaviorTypes[i] = option.Value;
                MultipleObjectBehaviorTypeIndices[option.Value] = i;
            }

            for (int i = 0; i < LocalizedReferenceSpaces.Length; i++)
            {
                LocalizedReferenceSpaceOption option = LocalizedReferenceSpaces[i];
                ReferenceSpaces[i] = option.Value;
                ReferenceSpaceIndices[option.Value] = i;
            }

            for (int i = 0; i < LocalizedReferencePositions.Length; i++)
            {
                LocalizedReferencePositionOption option = LocalizedReferencePositions[i];
                ReferencePositions[i] = option.Value;
                ReferencePositionIndices[option.Value] = i;
            }
            
            for (int i = 0; i < LocalizedBoundsTypes.Length; i++)
            {
                LocalizedBoundsTypeOption option = LocalizedBoundsTypes[i];
                BoundsTypes[i] = option.Value;
                BoundsTypeIndices[option.Value] = i;
            }

            // Here the option object itself is both stored and used as the key, so two distinct
            // objects with equal contents share one entry only if their type overrides equality.
            for (int i = 0; i < LocalizedToolConfigurations.Length; i++)
            {
                LocalizedManipulationToolConfiguration option = LocalizedToolConfigurations[i];
                ToolConfigurations[i] = (option);
                ToolConfigurationIndices[option] = i;
            }
            
            // An option present in more than one axis array gets an independent position in each.
            // For example, an option kept by both the X and Y filters might sit at 2 in LockAxesX
            // and at 0 in LockAxesY.
            for (int i = 0; i < LocalizedXLockAxes.Length; i++)
            {
                LocalizedLockAxesOption option = LocalizedXLockAxes[i];
                LockAxesX[i] = option.Value;
                LockAxesXIndices[option.Value] = i;
            }
            
            for (int i = 0; i < LocalizedYLockAxes.Length; i++)
            {
                LocalizedLockAxesOption option = LocalizedYLockAxes[i];
                LockAxesY[i] = option.Value;
                LockAxesYIndices[option.Value] = i;
            }
            
            for (int i = 0; i < LocalizedZLockAxes.Length; i++)
            {
                LocalizedLockAxesOption option = LocalizedZLockAxes[i];
                LockAxesZ[i] = option.Value;
                LockAxesZIndices[option.Value] = i;
            }
            
            // As with the tool configurations, the constraint object is its own key, so lookups
            // need the same instance or an equal one under the type's equality.
            for (int i = 0; i < LocalizedConstraintConfigurations.Length; i++)
            {
                LocalizedManipulationConstraintConfiguration option = LocalizedConstraintConfigurations[i];
                ConstraintConfigurations[i] = (option);
                ConstraintConfigurationIndices[option] = i;
            }
            
            for (int i = 0; i < LocalizedSnappingModes.Length; i++)
            {
                LocalizedSnappingModeOption option = LocalizedSnappingModes[i];
                SnappingModes[i] = (option.Value);
                SnappingModeIndices[option.Value] = i;
            }
            
            for (int i = 0; i < LocalizedSnappingReferences.Length; i++)
            {
                LocalizedSnappingReferenceOption option = LocalizedSnappingReferences[i];
                SnappingReferences[i] = (option.Value);
                SnappingReferenceIndices[option.Value] = i;
            }
            
            // For float steps, a repeated value, such as two options both at 0.5, leaves a single
            // dictionary entry that points at the later position.
            for (int i = 0; i < MoveStepOptions.Length; i++)
            {
                StepwiseMoveOption option = MoveStepOptions[i];
                MoveSteps[i] = option.Value;
                MoveStepIndices[option.Value] = i;
            }
            
            for (int i = 0; i < RotateStepOptions.Length; i++)
            {
                StepwiseRotateOption option = RotateStepOptions[i];
                RotationSteps[i] = option.Value;
                RotationStepIndices[option.Value] = i;
            }
            
            for (int i = 0; i < ScaleStepOptions.Length; i++)
            {
                StepwiseScaleOption option = ScaleStepOptions[i];
                ScaleSteps[i] = option.Value;
                ScaleStepIndices[option.Value] = i;
            }
            
            for (int i = 0; i < LocalizedTapToPlaceRotationOptions.Length; i++)
            {
                LocalizedTapToPlaceRotationOption option = LocalizedTapToPlaceRotationOptions[i];
                TapToPlaceRotations[i] = option.Value;
                TapToPlaceRotationIndices[option.Value] = i;
            }
            
            // The metric and imperial fixed move steps keep separate arrays and dictionaries, so
            // the same float can map to different positions in each.
            for (int i = 0; i < FixedMoveStepNonRetardedOptions.Length; i++)
            {
                FixedMoveOption option = FixedMoveStepNonRetardedOptions[i];
                FixedMoveStepsNonRetarded[i] = option.Value;
                FixedMoveStepNonRetardedIndices[option.Value] = i;
            }
            
            for (int i = 0; i < FixedMoveStepImperiallyFuckedUpOptions.Length; i++)
            {
                FixedMoveOption option = FixedMoveStepImperiallyFuckedUpOptions[i];
                FixedMoveStepsImperiallyFuckedUp[i] = option.Value;
                FixedMoveStepImperiallyFuckedUpIndices[option.Value] = i;
            }
            
            for (int i = 0; i < FixedRotateStepOptions.Length; i++)
            {
                FixedRotateOption option = FixedRotateStepOptions[i];
                FixedRotationSteps[i] = option.Value;
                FixedRotationStepIndices[option.Value] = i;
            }
            
            for (int i = 0; i < FixedScaleStepOptions.Length; i++)
            {
                FixedScaleOption option = FixedScaleStepOptions[i];
                FixedScaleSteps[i] = option.Value;
                FixedScaleStepIndices[option.Value] = i;
            }
            
            // After this loop every field of the struct is non-null, even when a source list was
            // empty; such a list gives a zero-length array and an empty dictionary.
            for (int i = 0; i < ApplyScaleOptions.Length; i++)
            {
                ApplyScaleOption option = ApplyScaleOptions[i];
                ApplyScales[i] = option.Value;
                ApplyScaleStepIndices[option.Value] = i;
            }
        }
    }
}
