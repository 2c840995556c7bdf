using _Absorber.Core.Jobs.Structs;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Jobs.Utils.JobWrappers;
using _Absorber.Infrastructure.Maps.ActiveMap;
using JobIt.Runtime.Abstract;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;

namespace _Absorber.Infrastructure.Jobs.UpdateJobs
{
    /// <summary>
    /// Looks up a scale factor for each element from pre-sampled zoom curves and writes it back
    /// into the element.
    /// </summary>
    public class EvaluateCurveToZoomJob : UpdateToUpdateJob<EvaluateCurveToZoomJobElement>
    {
        private NativeArray<float> _fullSampledArray;
        private NativeList<EvaluateCurveToZoomJobElement> _jobData;
        public override bool CanRunJob => ActiveMap.IsInvalid == false;
        
        protected override void BuildNativeContainers()
        {
            // Curves are sampled once into a flat array so the job never evaluates an
            // AnimationCurve.
            var fullSampledArray = ScriptableObjectSingleton<ScaleToZoomCurves>.Instance.GetFullSampledArray();
            _fullSampledArray = new NativeArray<float>(fullSampledArray, Allocator.Persistent);
            _jobData = new NativeList<EvaluateCurveToZoomJobElement>(Allocator.Persistent);
        }

        protected override void AddJobData(EvaluateCurveToZoomJobElement data)
        {
            _jobData.Add(data);
        }

        protected override void DisposeLogic()
        {
            if(_fullSampledArray.IsCreated)
                _fullSampledArray.Dispose();
            if(_jobData.IsCreated)
                _jobData.Dispose();
        }
        
        protected override EvaluateCurveToZoomJobElement ReadJobDataAtIndex(int index)
        {
            return _jobData[index];
        }

        protected override void RemoveJobDataAndSwapBack(int index)
        {
            _jobData.RemoveAtSwapBack(index);
        }

        protected override JobHandle ScheduleJob(JobHandle dependency = new JobHandle())
        {
            var job = new ScaleToZoomJob()
            {
                curves = _fullSampledArray,
                zoomFactor = ActiveMap.Renderer.GetZoomLevel() / 20f,
                jobData = _jobData.AsArray()
            };

            // Element count, not a transform array, drives this parallel job.
            return job.Schedule(_jobData.Length, 32, dependency);
        }

        protected override void UpdateJobData(int index, EvaluateCurveToZoomJobElement data)
        {
            _jobData[index] = data;
        }
        
        [BurstCompile(OptimizeFor = OptimizeFor.Performance, CompileSynchronously = true)]
        private struct ScaleToZoomJob : IJobParallelFor
        {
            //This is our zoom factor, between 0 - 1.
            [ReadOnly] public float zoomFactor;

            //This is our job data, where we write our scale factor into to actually update.
            public NativeArray<EvaluateCurveToZoomJobElement> jobData;

            //This is our full array sampled curve.
            [ReadOnly][NativeDisableParallelForRestriction] public NativeArray<float> curves;

            //The primary loop portion of this job. Executing over every element.
            public void Execute(int index)
            {
                var data = jobData[index];
                
                //This is the bootleg indexing of our array from our data's arch index.
                //We can get away with this indexing because our generated float array is exactly 256 * arch index.
                int indexDifference = (int)(ScaleToZoomCurves.CurveResolution * data.curveIndex + zoomFactor * 255f);
                
                //Multiply our curve value at this point (between 0 - 1), and multiple with our max scale.
                //This allows us to avoid sampling the animation curve with dynamic values in the inspector.
                float scaleOutputFloat = curves[indexDifference] * data.maxScale;
                
                //Clamp our scale factor between the max and min we have desired in our job data.
                data.scaleFactor = math.clamp(scaleOutputFloat, data.minScale, data.maxScale);
                
                jobData[index] = data;
            }
        }
        
    }
}
