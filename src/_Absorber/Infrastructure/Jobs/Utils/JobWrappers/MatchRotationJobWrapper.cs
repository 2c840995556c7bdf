/*
 * Ties MatchRotationJob to MatchRotationJobElement data through JobWrapperBase. The constructor
 * adds no behaviour and only passes the owning component and the initial element to the base.
 */
using System.Runtime.CompilerServices;
using _Absorber.Infrastructure.Jobs.LateUpdateJobs;
using UnityEngine;
using _Absorber.Infrastructure.Jobs.UpdateJobs;
using _Absorber.Core.Jobs.Structs;
using JobIt.Runtime.Abstract;

namespace _Absorber.Infrastructure.Jobs.Utils.JobWrappers
{
    public class MatchRotationJobWrapper : JobWrapperBase<MatchRotationJob, MatchRotationJobElement>
    {
        public MatchRotationJobWrapper(Component owner, MatchRotationJobElement data) : base(owner, data)
        {
        }
    }
}
