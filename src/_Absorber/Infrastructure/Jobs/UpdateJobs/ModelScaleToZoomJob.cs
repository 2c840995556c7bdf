/*
 * Scales each registered transform uniformly to match the active map's zoom. A sampled curve table
 * is copied once into a persistent array, and per-element minimum and maximum scales plus a curve
 * selector sit in lists that share one index with the transform array. Each schedule turns the
 * current zoom into a 0..1 factor, looks up the chosen curve at that factor and lerps between the
 * element's min and max scale. Scheduling is skipped while the active map is invalid.
 */
using _Absorber.Core.Jobs.Structs;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Maps.ActiveMap;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Jobs;

namespace _Absorber.Infrastructure.Jobs.UpdateJobs
{
    public class ModelScaleToZoomJob : JobIt.Runtime.Abstract.UpdateToUpdateJob<ModelScaleToZoomJobElement>
    {
        /// <summary>
        /// Holds every curve back to back, each occupying ScaleToZoomCurves.CurveResolution
        /// samples; CurveIndex picks which block to read.
        /// </summary>
        NativeArray<float> _fullSampledArray;
        NativeList<float> _maxScales, _minScales;
        NativeList<int> _curveIndexes;
        TransformAccessArray _targetTransforms;
      
        public override bool CanRunJob => !ActiveMap.IsInvalid;
        protected override void BuildNativeContainers()
        {
            var fullSampled = ScriptableObjectSingleton<ScaleToZoomCurves>.Instance.GetFullSampledArray();
            // Copied once at build time, so edits to the curve asset afterwards are not seen until
            // the containers are rebuilt.
            _fullSampledArray = new NativeArray<float>(fullSampled, Allocator.Persistent);
            _maxScales = new NativeList<float>(Allocator.Persistent);
            _minScales = new NativeList<float>(Allocator.Persistent);
            _curveIndexes = new NativeList<int>(Allocator.Persistent);
            _targetTransforms = new TransformAccessArray(1000);
        }

        protected override void DisposeLogic()
        {
            if (_fullSampledArray.IsCreated) _fullSampledArray.Dispose();
            if (_maxScales.IsCreated) _maxScales.Dispose();
            if (_minScales.IsCreated) _minScales.Dispose();
            if (_targetTransforms.isCreated) _targetTransforms.Dispose();
            if (_curveIndexes.IsCreated) _curveIndexes.Dispose();
        }

        protected override JobHandle ScheduleJob(JobHandle dependency = default)
        {
            var job = new _ScaleToZoomJob
            {
                Curves = _fullSampledArray,
                MinScales = _minScales.AsArray(),
                MaxScales = _maxScales.AsArray(),
                ZoomFactor = (ActiveMap.Renderer.GetZoomLevel() - ActiveMap.Renderer.GetMinZoom()) / (ActiveMap.Renderer.GetMaxZoom() - ActiveMap.Renderer.GetMinZoom()),
                CurveIndex = _curveIndexes.AsArray(),
            };

            return job.Schedule(_targetTransforms, dependency);
        }

        protected override void AddJobData(ModelScaleToZoomJobElement e)
        {
            _minScales.Add(e.MinScale);
            _maxScales.Add(e.MaxScale);
            _curveIndexes.Add(e.CurveIndex);
            _targetTransforms.Add(e.Target);
        }

        protected override void RemoveJobDataAndSwapBack(int index)
        {
            _maxScales.RemoveAtSwapBack(index);
            _minScales.RemoveAtSwapBack(index);
            _curveIndexes.RemoveAtSwapBack(index);
            _targetTransforms.RemoveAtSwapBack(index);
        }

        protected override void UpdateJobData(int index, ModelScaleToZoomJobElement data)
        {
            _minScales[index] = data.MinScale;
            _maxScales[index] = data.MaxScale;
            _curveIndexes[index] = data.CurveIndex;
            // Appends the new target and then swap-removes the old index, so the just-added
            // transform is moved from the end into this index and the order of other elements is
            // kept.
            _targetTransforms.Add(data.Target);
            _targetTransforms.RemoveAtSwapBack(index);
        }

        protected override ModelScaleToZoomJobElement ReadJobDataAtIndex(int index)
        {
            return new ModelScaleToZoomJobElement() 
            { 
                CurveIndex = _curveIndexes[index], 
                MaxScale = _maxScales[index], 
                MinScale = _minScales[index], 
                Target = _targetTransforms[index] 
            };
        }

        [BurstCompile(OptimizeFor = OptimizeFor.Performance, CompileSynchronously = true)]
        struct _ScaleToZoomJob : IJobParallelForTransform
        {
            [ReadOnly] public float ZoomFactor;
            [ReadOnly] public NativeArray<float> MinScales;
            [ReadOnly] public NativeArray<float> MaxScales;

            [ReadOnly] public NativeArray<int> CurveIndex;
            /// <summary>
            /// Every index reads anywhere in the shared curve table, so the parallel-for index
            /// restriction is lifted for this read-only array.
            /// </summary>
            [ReadOnly][NativeDisableParallelForRestriction] public NativeArray<float> Curves;


            public void Execute(int index, TransformAccess transform)
            {
                // Offset into the table is the curve block start plus ZoomFactor × 255 truncated;
                // e.g. CurveIndex 1 and ZoomFactor 0.5 reads sample CurveResolution + 127.
                int curveIndex = (int)(ScaleToZoomCurves.CurveResolution * CurveIndex[index] + ZoomFactor * 255);
                // The curve value acts as the lerp weight, so 0 gives MinScale and 1 gives
                // MaxScale.
                var val = math.lerp(MinScales[index], MaxScales[index], Curves[curveIndex]);
                transform.localScale = Vector3.one * val;
            }
        }
    }
}
