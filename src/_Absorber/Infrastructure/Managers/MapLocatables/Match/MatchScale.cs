/*
 * Each Update copies scaleTarget's localScale onto this transform's localScale and forces the axes
 * flagged in zeroedAxis to zero. The target defaults to the parent UniversalDevice's
 * RenderContainer.
 */
using System;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Match
{
    [DefaultExecutionOrder(10003)]
    public class MatchScale : MonoBehaviour
    {
        [Flags]
        public enum ZeroedAxis { X = 1 << 0, Y = 1 << 1, Z = 1 << 2 }

        public Transform scaleTarget;

        [SerializeField] private ZeroedAxis zeroedAxis;

        void Awake()
        {
            if (scaleTarget == null)
            {
                Infrastructure.Managers.MapLocatables.Devices.Universal.UniversalDevice device = GetComponentInParent<Infrastructure.Managers.MapLocatables.Devices.Universal.UniversalDevice>();
                if (device == null)
                    return;
                scaleTarget = device.RenderContainer.transform;
            }
        }

        void Update()
        {
            if (!scaleTarget)
                return;

            Vector3 currentScale = scaleTarget.localScale;
            // The X, Y and Z flags map to bits 0, 1 and 2; with only Y set, a target scale of
            // (2,3,4) becomes (2,0,4).
            Vector3 zeroedVector = new(1 & (int)zeroedAxis, (1 & (int)zeroedAxis >> 1), (1 & (int)zeroedAxis >> 2));
            Vector3 newScale = Vector3.Scale(currentScale, Vector3.one - zeroedVector);

            transform.localScale = newScale;
        }
    }
}
