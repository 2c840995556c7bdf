/*
 * Each LateUpdate copies RotationTarget's world rotation onto this transform, with the Euler
 * angles on flagged axes set to zero. The copy is either applied directly or smoothed across
 * frames through QuaternionUtils.SmoothDamp, which carries oldTargetRot and velocity as state from
 * one frame to the next. The target defaults to the parent UniversalDevice's RenderContainer.
 */
using _Absorber.Core.Jobs.Structs;
using _Absorber.Core.Jobs.Utility;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Universal;
using JobIt.Runtime.Impl;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Match
{
    /// <summary>
    /// Order 10002 runs this LateUpdate after scripts with a lower order, so it reads the target's
    /// rotation after they have set it.
    /// </summary>
    [DefaultExecutionOrder(10002)]
    public class MatchRotation : MonoBehaviour
    {

        public Transform RotationTarget;
        [SerializeField] private bool rotationSmoothing = true;
        [SerializeField, Range(0.00001f, 10)] private float lerpFactor = 1f;

        [SerializeField] private ZeroedAxis zeroedAxis;


        Quaternion velocity = Quaternion.identity;

        Quaternion oldTargetRot;

        void Awake()
        {
            if (RotationTarget == null)
            {
                UniversalDevice device = GetComponentInParent<UniversalDevice>();
                if (device == null)
                    return;
                RotationTarget = device.RenderContainer.transform;
            }
        }

        void OnEnable()
        {
            oldTargetRot = Quaternion.identity;
        }

        void LateUpdate()
        {
            if (!RotationTarget)
                return;

            Quaternion targetRot = RotationTarget.rotation;
            // Bits 0, 1 and 2 of zeroedAxis give x, y and z; a value of 5 gives (1,0,1), so
            // scaling the angles by (0,1,0) keeps only the y angle.
            Vector3 zeroedVector = new(1 & (int)zeroedAxis, (1 & (int)zeroedAxis >> 1), (1 & (int)zeroedAxis >> 2));
            Quaternion targetRotZero = Quaternion.Euler(Vector3.Scale(targetRot.eulerAngles, Vector3.one - zeroedVector));

            if (!rotationSmoothing)
            {
                transform.rotation = targetRotZero;
                return;
            }

            // Identity stands for "no previous rotation" and is set by OnEnable, so the first
            // smoothed frame starts at the target instead of easing in.
            if (oldTargetRot == Quaternion.identity)
                oldTargetRot = targetRotZero;

            // The smoothing time is deltaTime * lerpFactor * 10; at 60 fps with lerpFactor 1 that
            // is about 0.167.
            Quaternion newRot = _Absorber.Core.Utility.MathUtils.QuaternionUtils.SmoothDamp(oldTargetRot, targetRotZero, ref velocity, Time.deltaTime * lerpFactor * 10);

            transform.rotation = newRot;
            oldTargetRot = newRot;
        }

        public void SetTarget(Transform target, ZeroedAxis axis, bool smooth = true)
        {
            RotationTarget = target;
            zeroedAxis = axis;
            rotationSmoothing = smooth;
        }
    }
}
