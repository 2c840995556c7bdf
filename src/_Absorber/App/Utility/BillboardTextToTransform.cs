/*
 * Keeps this object billboarded through the shared update job scheduler instead of its own Update.
 * On enable it registers a BillboardElement built from its transform and settings, keyed by this
 * component. On disable it withdraws that same key, and both steps are skipped on a dedicated
 * server.
 */
using _Absorber.Core.Jobs.Structs;
using _Absorber.Core.Jobs.Utility;
using _Absorber.Core.Testing;
using _Absorber.Infrastructure.Jobs.UpdateJobs;
using JobIt.Runtime.Impl;
using JobScheduler = JobIt.Runtime.Impl.JobScheduler;
using UnityEngine;

namespace _Absorber.App.Utility
{
    public class BillboardTextToTransform : MonoBehaviour
    {
        [SerializeField] private PivotAxis pivotAxis;
        [SerializeField] private bool ignoreInterceptRenders;

        private void OnEnable()
        {
            if (PlatformUtils.IsDedicatedServer)
                return;
            JobScheduler.UpdateJobScheduler.Register<BillboardUpdateJob, BillboardElement>(this, BuildJobData(false));
        }

        private void OnDisable()
        {
            if (PlatformUtils.IsDedicatedServer)
                return;
            JobScheduler.UpdateJobScheduler.Withdraw<BillboardUpdateJob, BillboardElement>(this);
        }
        
        /// <summary>
        /// Passing true forces RotationZ; the only call passes false, so the serialized pivotAxis
        /// is used.
        /// </summary>
        private BillboardElement BuildJobData(bool orthographic)
        {
            return new BillboardElement
            {
                Target = transform,
                Axis = orthographic ? PivotAxis.RotationZ : pivotAxis,
                IgnoreInterceptRenders = ignoreInterceptRenders
            };
        }
    }
}
