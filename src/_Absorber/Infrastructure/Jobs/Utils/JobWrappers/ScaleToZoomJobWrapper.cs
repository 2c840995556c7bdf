/*
 * Binds an owner component to ModelScaleToZoomJob through the base wrapper; the second constructor
 * builds the element from a target transform, a curve index and minimum and maximum scales instead
 * of taking a ready-made element.
 */
using _Absorber.Core.Jobs.Structs;
using _Absorber.Infrastructure.Jobs.UpdateJobs;
using JobIt.Runtime.Abstract;
using UnityEngine;

namespace _Absorber.Infrastructure.Jobs.Utils.JobWrappers
{
    public class ScaleToZoomJobWrapper : JobWrapperBase<ModelScaleToZoomJob, ModelScaleToZoomJobElement>
    {

        public ScaleToZoomJobWrapper(Component owner, ModelScaleToZoomJobElement data) : base(owner, data)
        {
        }
        public ScaleToZoomJobWrapper(Component owner, Transform transform, int index, float minScale, float maxScale) : base(owner, 
            new ModelScaleToZoomJobElement { Target = transform, CurveIndex = index ,MinScale = minScale, MaxScale = maxScale })
        {

        }
    }
}
