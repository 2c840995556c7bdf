/*
 * Ties InBoundsCheckJob to InBoundsCheckJobElement data through JobWrapperBase. The constructor
 * only forwards the owner component and the initial element.
 */
using System.Runtime.CompilerServices;
using _Absorber.Infrastructure.Jobs.UpdateJobs;
using UnityEngine;
using _Absorber.Core.Jobs.Structs;
using JobIt.Runtime.Abstract;
using Unity.Collections;

namespace _Absorber.Infrastructure.Jobs.Utils.JobWrappers
{
    public class InBoundsCheckJobWrapper : JobWrapperBase<InBoundsCheckJob, InBoundsCheckJobElement>
    {
        public InBoundsCheckJobWrapper(Component owner, InBoundsCheckJobElement data) : base(owner, data)
        {
        }
    }
}
