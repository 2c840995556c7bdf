/*
 * Places and orients a radial Image that fills the arc of a measured angle in 3D.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CalriNia.ARES.Systems.ContentCreation.Measurement
{
    public class UnityCanvasAngleFiller : MonoBehaviour
    {
        [SerializeField]
        private Image _angleFiller;

        public void SetActive(bool value)
        {
            gameObject.SetActive(value);
        }

        public void SetPosition(Vector3 position)
        {
            transform.position = position;
        }

        public void SetFillerDegree(float degree)
        {
            // The image fill runs from 0 to 1, so degrees are divided by 360; for example 90
            // degrees gives 0.25.
            _angleFiller.fillAmount = degree / 360;
        }

        /// <summary>
        /// Rotates local up onto the plane normal, so the filler lies flat in the measurement
        /// plane.
        /// </summary>
        public void AlignFillerPlaneToMeasurementPlane(Vector3 measurementPlaneUpVector)
        {
            transform.rotation = Quaternion.FromToRotation(Vector3.up, measurementPlaneUpVector);
        }

        public void AlignFillerToTargetMeasurementArm(Vector3 targetArm)
        {
            // SignedAngle gives -180 to 180 about local up; a negative result is wrapped to 0–360,
            // so -90 becomes 270 and the rotation always turns the same way round.
            var signedAngle = Vector3.SignedAngle(transform.right, targetArm, transform.up);

            if (signedAngle < 0)
            {
                signedAngle = 360 + signedAngle;
            }

            transform.Rotate(0, signedAngle, 0, UnityEngine.Space.Self);
        }
    }
}
