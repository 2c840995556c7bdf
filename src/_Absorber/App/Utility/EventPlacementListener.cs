/*
 * Places this object placementOffset units ahead of the main camera when it wakes, and again on
 * every enable unless awakeOnly is set.
 */
using UnityEngine;

namespace _Absorber.App.Utility
{
    public class EventPlacementListener : MonoBehaviour
    {
        [SerializeField] private float placementOffset = 0.35f;
        [SerializeField] private bool awakeOnly = false;

        private void Awake()
        {
            transform.position = Camera.main.transform.position + Camera.main.transform.forward * placementOffset;
        }

        private void OnEnable()
        {
            // The first activation runs Awake and then OnEnable, so without awakeOnly the same
            // placement is applied twice.
            if (!awakeOnly)
            {
                transform.position = Camera.main.transform.position + Camera.main.transform.forward * placementOffset;
            }
        }
    }
}
