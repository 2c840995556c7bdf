/*
 * Eases a transform toward each requested local rotation. The easing spans as many physics steps
 * as passed since the previous request, so the motion follows the rate at which updates arrive.
 */
using UnityEngine;

namespace _Absorber.Infrastructure.Devices.Gimbal
{
    public class GimbalChaseRotation : MonoBehaviour
    {
        private Coroutine rotationSlerp;
        /// <summary>
        /// This counts FixedUpdate steps since the last EnqueueRotation. It starts at 1 so the
        /// first request takes one step.
        /// </summary>
        private int updateHz = 1;

        public void EnqueueRotation(Quaternion q)
        {
            // Stopping the running slerp makes the next one start from the partly rotated pose.
            if (rotationSlerp != null) StopCoroutine(rotationSlerp);
            rotationSlerp = StartCoroutine(RotationSlerp(q, updateHz));
            updateHz = 0;
        }

        private void FixedUpdate()
        {
            updateHz += 1;
        }

        private System.Collections.IEnumerator RotationSlerp(Quaternion target, int updateCount)
        {
            var initRot = transform.localRotation;
            for (var i = 0; i < updateCount; i++)
            {
                // With updateCount 4 the fractions are 0, 0.25, 0.5 and 0.75, and the last line
                // then snaps to the target. A count of 0 skips the loop and snaps immediately.
                var percent = (float)i / updateCount;
                transform.localRotation = Quaternion.Slerp(initRot, target, percent);
                yield return new WaitForFixedUpdate();
            }

            transform.localRotation = target;
        }
    }
}
