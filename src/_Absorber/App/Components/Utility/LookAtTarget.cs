/*
 * Turns this transform toward the target every frame. When zeroYAxis is set, it aims at the
 * target's X and Z at its own height, so it turns only around the vertical axis and never tilts.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace _Absorber.App.Components.Utility
{
    public class LookAtTarget : MonoBehaviour
    {
        [FormerlySerializedAs("_target")]
        [SerializeField] 
        public Transform target;
        public bool zeroYAxis = true;
        
        void Update()
        {
            Vector3 lookTarget;
            if (zeroYAxis)
            {
                lookTarget = new Vector3(target.position.x, transform.position.y, target.position.z);
            }
            else
            {
                lookTarget = target.position;
            }
            transform.LookAt(lookTarget);
        }
    }
}
