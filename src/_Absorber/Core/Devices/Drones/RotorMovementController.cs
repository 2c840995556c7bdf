/*
 * Spins this object about its local up axis at rotSpeed degrees per second, which can be set from
 * a signed RPM scale.
 */
using UnityEngine;

namespace _Absorber.Core.Devices.Drones
{
    public class RotorMovementController : MonoBehaviour
    {
        [SerializeField]
        private float rotSpeed = 90f;

        [SerializeField]
        private AnimationCurve curve;

        private float secPerMin = 60f;
        private float degPerRev = 360f;

        [SerializeField]
        private int _rotorId = 0;
        public int RotorId => _rotorId;

        public void SetRotorSpeed(float rpmScale)
        {
            // With a curve, the curve maps the absolute scale to a fraction of 1500 degrees per
            // second and the scale's sign is kept. Without a curve the scale is taken as RPM, so
            // 60 gives 360 degrees per second.
            rotSpeed = curve?.Evaluate(Mathf.Abs(rpmScale)) * 1500 * Mathf.Sign(rpmScale) ?? rpmScale * degPerRev / secPerMin;
        }

        public float GetRotationSpeed()
        {
            return (rotSpeed / degPerRev) * secPerMin;
        }

        private void Update()
        {
            transform.Rotate(Vector3.up, rotSpeed * Time.deltaTime);
        }
    }
}
