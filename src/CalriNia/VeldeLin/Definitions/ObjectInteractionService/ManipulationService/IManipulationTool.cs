/*
 * Contract of a manipulation tool driven through StartManipulation, UpdateManipulation and
 * EndManipulation. Only the start call receives the widget, the objects, the behaviour settings,
 * the constraint and the original transforms. Updates receive just ManipulationEventArgs, and the
 * end call receives nothing.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CalriNia.VeldeLin.Definitions.Transforms;
using UnityEngine;


namespace CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService
{
    public interface IManipulationTool
    {
        #region properties

        int ToolID { get; }
        bool IsInUse { get; }
        BaseManipulationWidget Widget { get; }
        BaseManipulationToolConfiguration Configuration { get; }
        List<ManipulationObjectInformation> ManipulatedObjects { get; }
        /// <summary>
        /// These four are nullable even though StartManipulation takes them as non-nullable values,
        /// so readers must handle a missing value.
        /// </summary>
        MultipleObjectBehaviorType? MultipleObjectBehaviorType { get; }
        ReferenceSpace? ReferenceSpace { get; }
        ReferencePosition? ReferencePosition { get; }
        LockAxes? LockAxes { get; }
        IManipulationConstraint Constraint { get; }
        Camera Camera { get; }
        object Sender { get; }

        #endregion

        #region methods

        /// <summary>
        /// originalTransforms is a ReadOnlyDictionary, so the tool cannot add or replace entries
        /// through it.
        /// </summary>
        void StartManipulation(
            BaseManipulationWidget widget,
            List<ManipulationObjectInformation> manipulatedObjects,
            MultipleObjectBehaviorType multipleObjectBehaviorType,
            ReferenceSpace referenceSpace,
            ReferencePosition referencePosition,
            LockAxes lockAxes,
            IManipulationConstraint constraint,
            ManipulationEventArgs pointerEventArgs,
            ReadOnlyDictionary<Transform, TransformInfo> originalTransforms,
            object sender);

        void UpdateManipulation(ManipulationEventArgs pointerEventArgs);
        void EndManipulation();

        #endregion
    }
}
