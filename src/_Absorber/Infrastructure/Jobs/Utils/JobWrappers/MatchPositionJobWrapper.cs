/*
 * Ties MatchPositionJob to MatchPositionJobElement data through JobWrapperBase. The constructor
 * adds no logic and only forwards the owner and the initial element to the base.
 */
using Unity.Burst;
using Unity.Mathematics;
using UnityEngine;
using Microsoft.Geospatial;
using _Absorber.Infrastructure.Jobs.LateUpdateJobs;
using _Absorber.Core.Jobs.Structs;
using JobIt.Runtime.Abstract;

namespace _Absorber.Infrastructure.Jobs.Utils.JobWrappers
{
    public class MatchPositionJobWrapper : JobWrapperBase<MatchPositionJob, MatchPositionJobElement>
    {
        public MatchPositionJobWrapper(Component owner, MatchPositionJobElement data) : base(owner, data)
        {
        }
    }
}
