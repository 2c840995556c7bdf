/*
 * Binds an owner component and its SurfaceFollowJobElement to SimpleSurfaceFollowJob through the
 * base wrapper, with no extra behaviour.
 */
using _Absorber.Core.Jobs.Structs;
using _Absorber.Infrastructure.Jobs.LateUpdateJobs;
using JobIt.Runtime.Abstract;
using UnityEngine;

namespace _Absorber.Infrastructure.Jobs.Utils.JobWrappers
{
    public class SurfaceFollowJobWrapper : JobWrapperBase<SimpleSurfaceFollowJob, SurfaceFollowJobElement>
    { 
        public SurfaceFollowJobWrapper(Component owner, SurfaceFollowJobElement data) : base(owner, data)
        {
        }
    }
}
