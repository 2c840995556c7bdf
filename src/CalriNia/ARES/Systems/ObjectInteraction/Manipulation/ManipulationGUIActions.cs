/*
 * Collects the callbacks that the manipulation GUI raises as public delegate fields, so a panel
 * can invoke them and other code can subscribe. Most carry an int, such as a chosen mode, step or
 * configuration index. The axis-lock callbacks carry LockAxes or LockAxesEventArgs, and the fixed
 * step buttons are parameterless Actions. One method forwards a tool index to
 * ToolConfigurationChanged.
 */
using System;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using UnityEngine.Animations;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    public class ManipulationGUIActions : CalriNiaGUIActions
    {
        /// <summary>
        /// These are plain delegate fields, not events, so assigning one with = replaces every
        /// earlier subscriber, while += adds one.
        /// </summary>
        public EventHandler<int> OnChangeMultipleObjectsBehavior;
        public EventHandler<int> OnChangeReferenceSpace;
        public EventHandler<int> OnChangeBoundsType;
        public EventHandler<int> OnChangeReferencePosition;
        public EventHandler<int> ToolConfigurationChanged;
        public EventHandler<LockAxesEventArgs> OnLockAxes;
        public EventHandler<int> OnChangeTapToPlaceRotationMode;
        public EventHandler<LockAxes> OnSetLockAxes;
        public EventHandler<int> OnChangeConstraintConfiguration;
        public EventHandler<int> OnChangeSnappingMode;
        public EventHandler<int> OnChangeSnappingReference;

        public EventHandler<int> OnChangeMoveStep;
        public EventHandler<int> OnChangeRotationStep;
        public EventHandler<int> OnChangeScaleStep;

        public Action<int> OnChangeFixedMoveStep;
        public Action OnFixedMovePlus;
        public Action OnFixedMoveMinus;

        public Action OnFixedRotatePlus;
        public Action OnFixedRotateMinus;
        public Action<int> OnChangeFixedRotationStep;

        public Action OnFixedScaleUp;
        public Action OnFixedScaleDown;
        public Action<int> OnChangeFixedScaleStep;
        public Action<int> OnChangeApplyScaleStep;
        public Action OnApplyScale;

        public EventHandler<Axis> OnChangeFixedMoveAxis;

        public EventHandler<Axis> OnChangedFixedRotateAxis;

        public EventHandler<ManipulationEventArgs> OnStartManipulation;
        public EventHandler<ManipulationEventArgs> OnUpdateManipulation;
        public Action<object> OnEndManipulation;
        public Action ResetAllManipulations;
        public Action<bool> OnShowBoundingVisual;

        public void OnToolConfigurationChanged(object sender, int toolIndex)
        {
            // The null-conditional call makes this a no-op when nothing has subscribed.
            ToolConfigurationChanged?.Invoke(sender, toolIndex);
        }
    }
}
