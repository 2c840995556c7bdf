/*
 * Sizes a transform so that scaleOffset is measured in real-world meters. The scale is set once on
 * enable, and an entry with the same transform and offset is registered for the late-update job;
 * disabling withdraws that entry.
 */
using _Absorber.Core.Jobs.Structs;
using _Absorber.Core.Jobs.Utility;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Jobs.LateUpdateJobs;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using JobIt;
using JobIt.Runtime.Impl.JobScheduler;
using UnityEngine;

namespace _Absorber.App.Markers.Utility
{
    public class ScaleToRealWorld : MonoBehaviour
    {
        public Vector3 scaleOffset = Vector3.one;
        
        [SerializeField] private Transform targetTransform;

        /// <summary>
        /// Runs before the first OnEnable, so the target always has a fallback there.
        /// </summary>
        private void Awake()
        {
            if (targetTransform == null)
            {
                targetTransform = transform;
            }
        }

        private void OnEnable()
        {
            // Divides by the real-world meters in one Unity meter. For example, if one Unity meter
            // equals two real meters, an offset of (1,1,1) gives a scale of 0.5.
            targetTransform.localScale = scaleOffset / MonoBehaviourSingleton<LocationMapService>.Instance
                .UnityMetersToRealWorldMeters(1);

            ScaleToRealWorldJobElement d = new ScaleToRealWorldJobElement
            {
                t = targetTransform,
                offset = scaleOffset
            };
            UpdateJobScheduler.Register<ScaleToRealWorldLateUpdateJob, ScaleToRealWorldJobElement>(this, d);
        }

        private void OnDisable()
        {
            UpdateJobScheduler.Withdraw<ScaleToRealWorldLateUpdateJob, ScaleToRealWorldJobElement>(this);
        }
    }
}
