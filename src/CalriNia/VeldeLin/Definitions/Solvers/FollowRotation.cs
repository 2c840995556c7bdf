/*
 * Turns the object about the vertical axis when its flattened forward drifts too far from a
 * reference direction, which is the solver target's forward or else the main camera's. Both
 * directions are flattened onto the XZ plane and compared as a signed angle. Rotation starts once
 * the angle exceeds a max threshold (a separate value in the Editor) and continues until it falls
 * below a min threshold. The goal points along the object's right axis or its opposite, depending
 * on the angle's sign.
 */
using Microsoft.MixedReality.Toolkit.Utilities;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using UnityEngine;

namespace CalriNia.VeldeLin.Definitions.Solvers
{
    /// <summary>Solver that makes object remain behind the user or facing towards user however doesn't move if user is in the limit box threshold</summary>
    public class FollowRotation : Solver
    {
        /// <summary>
        /// Selects which transform axis is flattened.
        /// </summary>
        private enum FollowDirection
        {
            right,
            up,
            forward
        }

        [Tooltip("Actual value used in Ares builds")]
        [SerializeField, Space(8), Min(0.0f)] private float _maxRotationThresholdToFollow = 40f;

        [Tooltip("Only for Unity Editor")]
        [SerializeField, Min(0.0f)] private float _maxRotationThresholdToFollowEditor = 150f;

        [SerializeField, Space(8), Min(0.0f)] private float _minRotationThresholdToFollow = 10f;

        /// <summary>
        /// Hysteresis flag: set when the angle passes the max threshold, cleared only once it drops
        /// below the min threshold.
        /// </summary>
        private bool _isRotating;

        /// <inheritdoc />
        public override void SolverUpdate()
        {
            var projectedReferenceDirection = GetVectorProjectedToXZPlane(_referenceDirection);
            var projectedFollowDirection =
                GetGameObjectDirectionProjectedToXZPlane(gameObject.transform, FollowDirection.forward);
            var projectedRightDirection =
                GetGameObjectDirectionProjectedToXZPlane(gameObject.transform, FollowDirection.right);
            // Degrees in −180..180 around world up, from the reference direction to the object's
            // forward.
            var angleToRotate = Vector3.SignedAngle(projectedReferenceDirection, projectedFollowDirection, Vector3.up);
            var maxRotationThresholdToFollow = Application.isEditor
                ? _maxRotationThresholdToFollowEditor
                : _maxRotationThresholdToFollow;

            // With max 40 and min 10: 30° while idle returns here; 45° starts rotating; later
            // frames at 25° keep rotating; 8° stops it.
            if (Mathf.Abs(angleToRotate) <= maxRotationThresholdToFollow && !_isRotating)
                return;

            if (Mathf.Abs(angleToRotate) > maxRotationThresholdToFollow)
                _isRotating = true;

            if (_isRotating && Mathf.Abs(angleToRotate) >= _minRotationThresholdToFollow)
            {
                // A negative angle looks along the flattened right axis, otherwise along its
                // opposite; LookRotation accepts the unnormalized vector.
                GoalRotation = angleToRotate < 0
                    ? Quaternion.LookRotation(projectedRightDirection, Vector3.up)
                    : Quaternion.LookRotation(-1f * projectedRightDirection, Vector3.up);
                // Passes GoalRotation on to the base Solver's working rotation.
                UpdateWorkingRotationToGoal();
            }
            else if (Mathf.Abs(angleToRotate) < _minRotationThresholdToFollow)
            {
                _isRotating = false;
            }
        }


        private Vector3 GetGameObjectDirectionProjectedToXZPlane(Transform originTransform,
            FollowDirection followDirection)
        {
            // The default arm is reached only by values outside the enum and falls back to
            // forward.
            return followDirection switch
            {
                FollowDirection.right => GetVectorProjectedToXZPlane(originTransform.right),
                FollowDirection.up => GetVectorProjectedToXZPlane(originTransform.up),
                FollowDirection.forward => GetVectorProjectedToXZPlane(originTransform.forward),
                _ => GetVectorProjectedToXZPlane(originTransform.forward)
            };
        }

        private Vector3 GetVectorProjectedToXZPlane(Vector3 originVector)
        {
            // Vector3 is a struct passed by value, so zeroing y changes only this copy; the result
            // is not normalized.
            originVector.y = 0f;
            return originVector;
        }

        /// <summary>
        /// Falls back to the main camera's forward when the solver has no transform target.
        /// </summary>
        private Vector3 _referenceDirection =>
            SolverHandler.TransformTarget != null
                ? SolverHandler.TransformTarget.forward
                : CameraCache.Main.transform.forward;
    }
}
