/*
 * Ties AlignToNormalJob to AlignToNormalJobElement data through JobWrapperBase. The constructor
 * only passes the owning component and the initial element to the base.
 */
using System.Runtime.CompilerServices;
using _Absorber.Core.Jobs.Structs;
using _Absorber.Infrastructure.Jobs.UpdateJobs;
using JobIt.Runtime.Abstract;
using UnityEngine;

namespace _Absorber.Infrastructure.Jobs.Utils.JobWrappers
{
    public class AlignToNormalJobWrapper : JobWrapperBase<AlignToNormalJob, AlignToNormalJobElement>
    {
        public AlignToNormalJobWrapper(Component owner, AlignToNormalJobElement data) : base(owner, data)
        {
        }
    }
}
