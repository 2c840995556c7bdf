/*
 * Ties the InheritTransform job to InheritTransformJobElement data through JobWrapperBase. The
 * constructor only hands the owning component and the initial element to the base.
 */
using System.Runtime.CompilerServices;
using _Absorber.Infrastructure.Jobs.UpdateJobs;
using UnityEngine;
using _Absorber.Core.Jobs.Structs;
using Cysharp.Threading.Tasks;
using JobIt.Runtime.Abstract;

namespace _Absorber.Infrastructure.Jobs.Utils.JobWrappers
{
    public class InheritTransformJobWrapper : JobWrapperBase<InheritTransform, InheritTransformJobElement>
    {
        public InheritTransformJobWrapper(Component owner, InheritTransformJobElement data) : base(owner, data)
        {
        }
    }
}
