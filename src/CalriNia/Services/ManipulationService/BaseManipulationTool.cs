/*
 * Base for manipulation tools that the service takes from a pool, starts on a set of objects,
 * updates with pointer events and ends. StartManipulation stores every setting for the session and
 * computes an origin per object in _origins. It then calls the subclass hook, and marks the tool
 * in use only if that hook succeeds. UpdateManipulation forwards pointer events to the subclass
 * only while the tool is in use, has objects and does not have all axes locked. EndManipulation
 * runs the subclass cleanup and clears the session fields, so the same instance can be started
 * again.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

using Microsoft.MixedReality.Toolkit.Utilities;

using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using CalriNia.VeldeLin.Definitions.Transforms;
using static CalriNia.VeldeLin.Utilities.ObjectInteractionUtils.ManipulationUtils.ManipulationUtilities;

namespace CalriNia.Services.ManipulationService
{
    public abstract class BaseManipulationTool : IManipulationTool
    {
        #region Public
        public bool IsInUse { get; private set; }
        public int ToolID { get; }
        public BaseManipulationWidget Widget { get; private set; }
        public BaseManipulationToolConfiguration Configuration { get; }
        public List<ManipulationObjectInformation> ManipulatedObjects { get; private set; }
        public MultipleObjectBehaviorType? MultipleObjectBehaviorType { get; private set; }
        public ReferenceSpace? ReferenceSpace { get; private set; }
        public ReferencePosition? ReferencePosition { get; private set; }
        public LockAxes? LockAxes { get; private set; }
        public IManipulationConstraint Constraint { get; private set; }
        public Camera Camera { get; private set; }
        public object Sender { get; private set; }
        public ReadOnlyDictionary<Transform, TransformInfo> OriginalTransforms { get; private set; }

        public void StartManipulation(BaseManipulationWidget widget, List<ManipulationObjectInformation> manipulatedObjects, MultipleObjectBehaviorType multipleObjectBehaviorType, ReferenceSpace referenceSpace, ReferencePosition referencePosition, LockAxes lockAxes, IManipulationConstraint constraint, ManipulationEventArgs pointerEventArgs, ReadOnlyDictionary<Transform, TransformInfo> originalTransforms, object sender)
        {
            OriginalTransforms = originalTransforms;
            Widget = widget;
            // Copies the list, so later changes to the caller's list do not alter this session's
            // objects.
            ManipulatedObjects = new List<ManipulationObjectInformation>(manipulatedObjects);
            MultipleObjectBehaviorType = multipleObjectBehaviorType;
            ReferenceSpace = referenceSpace;
            ReferencePosition = referencePosition;
            LockAxes = lockAxes;
            Constraint = constraint;
            // Cached main camera from the Mixed Reality Toolkit, read once per session.
            Camera = CameraCache.Main;
            Sender = sender;

            // Cleared because a pooled tool keeps this dictionary between sessions; a duplicate
            // entry in manipulatedObjects makes Add throw.
            _origins.Clear();
            // Simultaneous mode computes one origin from all objects and shares it, so they move
            // or turn about a common point; any other mode gives each object its own origin.
            if (MultipleObjectBehaviorType == CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService.MultipleObjectBehaviorType.Simultaneous)
            {
                var origin = GetManipulationOriginPosition(ReferencePosition.Value, ManipulatedObjects);

                foreach (var obj in ManipulatedObjects)
                {
                    _origins.Add(obj, origin);
                }
            }
            else
            {
                foreach (var obj in ManipulatedObjects)
                {
                    _origins.Add(obj, GetManipulationOriginPosition(referencePosition, obj));
                }
            }

            var success = ToolSpecificStartManipulation(pointerEventArgs);
            // On failure IsInUse stays false, so UpdateManipulation and EndManipulation return at
            // once, and the session fields stay set until the next start.
            if (!success) return;

            IsInUse = true;
        }

        public void UpdateManipulation(ManipulationEventArgs pointerEventArgs)
        {
            if (!IsInUse)
            {
                return;
            }

            if (ManipulatedObjects.Count == 0)
            {
                Debug.LogWarning("No objects selected");
                return;
            }

            if (LockAxes == CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService.LockAxes.All)
            {
                Debug.LogWarning("Makes no sense to lock all axes!");
                return;
            }

            UpdateToolSpecificManipulation(pointerEventArgs);
        }

        public void EndManipulation()
        {
            if (!IsInUse) return;

            ToolSpecificEndManipulation();

            // OriginalTransforms and _origins are left as they are until the next
            // StartManipulation replaces them.
            Widget = null;
            ManipulatedObjects = null;
            MultipleObjectBehaviorType = null;
            ReferenceSpace = null;
            ReferencePosition = null;
            LockAxes = null;
            Constraint = null;
            Camera = null;
            Sender = null;

            IsInUse = false;
        }

        protected virtual bool ToolSpecificStartManipulation(ManipulationEventArgs args)
        {
            return true;
        }

        protected virtual void ToolSpecificEndManipulation()
        {
        }

        /// <summary>
        /// Null when no reference position is set, as after EndManipulation; otherwise it is
        /// recomputed on each read rather than taken from _origins.
        /// </summary>
        protected virtual Vector3? ManipulationOriginPosition =>
            ReferencePosition.HasValue ? GetManipulationOriginPosition(ReferencePosition.Value, ManipulatedObjects) : null;
        #endregion Public

        #region Protected
        protected abstract void UpdateToolSpecificManipulation(ManipulationEventArgs args);

        protected readonly Dictionary<ManipulationObjectInformation, Vector3> _origins = new Dictionary<ManipulationObjectInformation, Vector3>();

        protected BaseManipulationTool(BaseManipulationToolConfiguration configuration)
        {
            // The counter is static and shared by all tool types and starts at -1, so the first
            // tool built gets ID 0 and the next gets 1; IDs only increase.
            _lastToolID++;

            ToolID = _lastToolID;
            Configuration = configuration;
        }
        #endregion Protected

        #region Private
        private static int _lastToolID = -1;
        #endregion Private
    }
}
