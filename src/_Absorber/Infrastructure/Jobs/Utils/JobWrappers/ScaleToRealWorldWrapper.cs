/*
 * Binds an owner component and its ScaleToRealWorldJobElement to ScaleToRealWorldLateUpdateJob
 * through the base wrapper, adding no behaviour of its own.
 */
using _Absorber.Core.Jobs.Structs;
using _Absorber.Infrastructure.Jobs.LateUpdateJobs;
using JobIt.Runtime.Abstract;
using UnityEngine;

namespace _Absorber.Infrastructure.Jobs.Utils.JobWrappers
{
    public class ScaleToRealWorldWrapper : JobWrapperBase<ScaleToRealWorldLateUpdateJob,ScaleToRealWorldJobElement>
    {
        public ScaleToRealWorldWrapper(Component owner, ScaleToRealWorldJobElement data) : base(owner, data)
        {
        }
    }
}
