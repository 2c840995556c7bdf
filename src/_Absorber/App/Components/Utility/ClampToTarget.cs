/*
 * Each frame, keeps this transform within a band around the target, between 0.01 and maxDistance.
 * Both checks use the distance measured before any move. For example, at distance 0.5 with a
 * maxDistance of 0.33, the object moves 0.17 toward the target. With lockY, the local height is
 * then zeroed.
 */
using UnityEngine;
using Sirenix.OdinInspector;

namespace _Absorber.App.Components.Utility
{
    public class ClampToTarget : SerializedMonoBehaviour
    {
        [SerializeField]
        private Transform target;
        [SerializeField]
        private float maxDistance = 0.33f;
        [SerializeField]
        private bool lockY;

        private const float MinDistance = 0.01f;
        
        void OnValidate()
        {
            // A negative value becomes 0; a positive one is left unchanged.
            maxDistance = Mathf.Clamp(maxDistance, 0, maxDistance);
        }
        
        void Update()
        {
            float distance = Vector3.Distance(transform.position, target.position);

            if (distance > maxDistance)
            {
                transform.position = Vector3.MoveTowards(transform.position, target.position, Mathf.Abs(distance - maxDistance));
            }

            if (distance < MinDistance)
            {
                // A negative step makes MoveTowards push away from the target. For example, at
                // distance 0.004 the object moves 0.006 away, ending 0.01 from the target.
                transform.position = Vector3.MoveTowards(transform.position, target.position, -Mathf.Abs(distance - MinDistance));
            }

            if (lockY)
            {
                // Runs after both clamps and zeroes only the local Y, keeping the local X and Z.
                transform.localPosition = Vector3.Scale(transform.localPosition, new Vector3(1, 0, 1));
            }
        }
    }
}
