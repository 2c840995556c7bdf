/*
 * Every frame, in edit mode too, sets the local z Euler angle (roll) to zero while keeping the
 * other two angles.
 */
using UnityEngine;

namespace _Absorber.App.Utility
{
    [ExecuteAlways]
    public class ZeroOutRoll : MonoBehaviour
    {
        private void Update()
        {
            var rot = transform.localRotation.eulerAngles;
            rot.z = 0f;
            transform.localRotation = Quaternion.Euler(rot);
        }
    }
}
