/*
 * Turns the panel's fixed-step buttons into complete manipulations and keeps the bookkeeping for
 * multi-user undo. Each step builds a target ManipulationEventArgs, and ApplyManipulation runs
 * start, update and end through the mediator in one call. StartManipulation snapshots the objects'
 * transforms when a session is active. On a client, EndRemoteManipulation later re-reads the same
 * Transforms, marks them as manipulated and logs an undoable action whose undo and redo go back
 * through the mediator.
 */
using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.Systems.UserActionsHistory;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using CalriNia.VeldeLin.Definitions.Transforms;
using CalriNia.VeldeLin.Definitions.UserActionsHistoryService;
using CalriNia.Services.MultiUser;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    public class Manipulator
    {
        private readonly ManipulationPanelMediator _manipulationMediator;
        protected ManipulationModel ManipulationModel => _manipulationMediator.ManipulationModel;
        protected ManipulationPanelServices Services => _manipulationMediator.Services;

        /// <summary>
        /// These are the Transforms captured at manipulation start. They are filled only while
        /// MultiUserService.Role is not NotInSession and are consumed by EndRemoteManipulation.
        /// </summary>
        public readonly List<TransformInfo> CurrentBeforeTransformInfos = new();

        /// <summary>
        /// This maps a single model axis to its unit vector. Any other Axis value, such as None or
        /// a combination of flags, throws KeyNotFoundException at the lookups below.
        /// </summary>
        public readonly Dictionary<UnityEngine.Animations.Axis, Vector3> AxisToVector3 = new()
        {
            { UnityEngine.Animations.Axis.X, Vector3.right },
            { UnityEngine.Animations.Axis.Y, Vector3.up },
            { UnityEngine.Animations.Axis.Z, Vector3.forward }
        };

        public Manipulator(ManipulationPanelMediator manipulationMediator)
        {
            _manipulationMediator = manipulationMediator;
        }

        public void ApplyManipulation(ManipulationEventArgs toArgs)
        {
            // Smooth is set false on the start args; every other field keeps its default.
            var fromArgs = new ManipulationEventArgs { Smooth = false };

            // In widget space, both the start and target args are rotated by the first object's
            // world rotation, so both share one frame. This indexes the first object and needs a
            // non-empty selection.
            if (ManipulationModel.ReferenceSpace == ReferenceSpace.Widget)
            {
                var rotation = ManipulationModel.ObjectsToManipulate[0].Transform.rotation;
                fromArgs.Rotate(rotation);
                toArgs.Rotate(rotation);
            }

            // Start, update and end run back to back, making the whole step a single manipulation.
            StartManipulation(fromArgs);
            _manipulationMediator.UpdateManipulation(toArgs);
            _manipulationMediator.EndManipulation();
        }

        public void StartManipulation(ManipulationEventArgs args)
        {
            // Network movement is started before the snapshot and before the mediator's start
            // check.
            _manipulationMediator.StartMovingInNetwork();

            if (_manipulationMediator.Services.MultiUserService.Role != MultiUserRole.NotInSession)
            {
                // Select is lazy and is evaluated by AddRange after Clear, so the list ends up
                // with one TransformInfo per currently selected object.
                var currentBeforeTransformInfos = ManipulationModel.ObjectsToManipulate.Select(
                    obj => new TransformInfo(obj.Transform));
                CurrentBeforeTransformInfos.Clear();
                CurrentBeforeTransformInfos.AddRange(currentBeforeTransformInfos);
            }

            // On failure the widgets are not switched to manipulating, and the only report is the
            // log entry.
            if (!_manipulationMediator.HasMultiuserManipulationStarted(args))
            {
                Debug.LogError("Could not start manipulation");
                return;
            }

            _manipulationMediator.SetWidgetsManipulating(true);
        }

        public void EndRemoteManipulation(bool logUserAction)
        {
            // Widgets are re-enabled and the GUI refreshed on every remote end, whether or not an
            // action is logged.
            ManipulationModel.HasWidgetsEnabled = true;
            _manipulationMediator.UpdateGui();

            // Undo data is recorded only when logUserAction is true and the role is Client.
            // Otherwise CurrentBeforeTransformInfos and the manipulating client id keep their
            // values.
            if (logUserAction && Services.MultiUserService.Role == MultiUserRole.Client)
            {
                // ToList builds the after list now, reading each captured Transform's current
                // state before the before list is cleared below.
                var currentAfterTransformInfos = CurrentBeforeTransformInfos
                    .Select(transformInfoBeforeManipulation
                        => new TransformInfo(transformInfoBeforeManipulation.Transform))
                    .ToList();
                Services.ManipulationService.MarkAsManipulated(currentAfterTransformInfos);

                var undoManipulateAction = new UndoableManipulationAction(
                    CurrentBeforeTransformInfos,
                    currentAfterTransformInfos,
                    UndoRedoMediator_HandleUndoRedo,
                    this);
                _manipulationMediator.LogUndoRedoAction(undoManipulateAction);
                CurrentBeforeTransformInfos.Clear();
                // The id is set to -1 here and only in this branch.
                _manipulationMediator._currentManipulatingClient = -1;
            }
        }

        /// <summary>
        /// Undo and redo both arrive here; the mediator is handed the target list to apply.
        /// </summary>
        private void UndoRedoMediator_HandleUndoRedo(List<TransformInfo> from, List<TransformInfo> to)
        {
            _manipulationMediator.HandleUndoRedo(to);
        }

        public void ScaleUp()
        {
            // Example: with FixedScaleStep 1.25 the target scale is (1.25, 1.25, 1.25). ScaleDown
            // gives (0.8, 0.8, 0.8), so one of each returns to the start size.
            var toScaleArgs = new ManipulationEventArgs
            {
                Scale = Vector3.one * ManipulationModel.FixedScaleStep
            };

            ApplyManipulation(toScaleArgs);
        }

        public void ScaleDown()
        {
            var toScaleArgs = new ManipulationEventArgs
            {
                Scale = Vector3.one / ManipulationModel.FixedScaleStep
            };

            ApplyManipulation(toScaleArgs);
        }

        public void RotateMinus()
        {
            // This mirrors IncrementRotation with the step negated; for example, a 15 degree step
            // about Y becomes AngleAxis(-15, up).
            var negateRotateStep = -ManipulationModel.FixedRotateStep;
            var axis = AxisToVector3[ManipulationModel.FixedRotateAxis];

            var rotateEventArgs = new ManipulationEventArgs
            {
                Rotation = Quaternion.AngleAxis(negateRotateStep, axis)
            };

            ApplyManipulation(rotateEventArgs);
        }

        public void IncrementMove()
        {
            Debug.Log("Fixed Move");
            // Example: axis Y with step 0.1 targets Position (0, 0.1, 0), and DecrementMove uses
            // (0, -0.1, 0).
            var toMoveArgs = new ManipulationEventArgs
            {
                Position = AxisToVector3[ManipulationModel.FixedMoveAxis] * ManipulationModel.FixedMoveStep
            };

            ApplyManipulation(toMoveArgs);
        }

        public void IncrementRotation()
        {
            var fixedRotateStep = ManipulationModel.FixedRotateStep;
            var axis = AxisToVector3[ManipulationModel.FixedRotateAxis];

            var rotateEventArgs = new ManipulationEventArgs
            {
                Rotation = Quaternion.AngleAxis(fixedRotateStep, axis)
            };

            ApplyManipulation(rotateEventArgs);
        }

        public void DecrementMove()
        {
            var toMoveArgs = new ManipulationEventArgs
            {
                Position = -AxisToVector3[ManipulationModel.FixedMoveAxis] * ManipulationModel.FixedMoveStep
            };

            ApplyManipulation(toMoveArgs);
        }
    }
}
