/*
 * Turns tracked transforms toward a per-element target local rotation, either smoothed over time
 * or snapped at once. Per-element targets, flags, smooth times and angular velocities are kept in
 * lists that share one index with the transform array. The velocity persists across frames and is
 * only written by the job. Each schedule captures the frame's deltaTime and runs one Burst job
 * over all transforms. The last handle is stored so disposal can wait for it.
 */
using _Absorber.Core.Jobs.Structs;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Jobs;
using _Absorber.Core.Utility;
using MathUtils = _Absorber.Core.Utility.MathUtils;

namespace _Absorber.Infrastructure.Jobs.UpdateJobs
{
    public class RotationDampenJob : JobIt.Runtime.Abstract.UpdateToUpdateJob<RotationDampenJobElement>
    {
        /// <summary>
        /// Kept so DisposeLogic can finish the running job before freeing containers it still reads
        /// and writes.
        /// </summary>
        JobHandle _handle;
        TransformAccessArray _ownerTransformAccess;
        NativeList<quaternion> _targetRotations;
        NativeList<bool> _doDampens;
        NativeList<float> _smoothTimes;
        /// <summary>
        /// Smoothing state carried from frame to frame; it starts at identity for each new element.
        /// </summary>
        NativeList<quaternion> _currentVels;

        protected override void BuildNativeContainers()
        {
            _ownerTransformAccess = new TransformAccessArray(1000);
            _targetRotations = new NativeList<quaternion>(Allocator.Persistent);
            _doDampens = new NativeList<bool>(Allocator.Persistent);
            _smoothTimes = new NativeList<float>(Allocator.Persistent);
            _currentVels = new NativeList<quaternion>(Allocator.Persistent);
        }

        protected override void DisposeLogic()
        {
            // Completing first avoids disposing arrays that the scheduled job may still be using.
            _handle.Complete();
            if (_ownerTransformAccess.isCreated) _ownerTransformAccess.Dispose();
            if (_targetRotations.IsCreated) _targetRotations.Dispose();
            if (_doDampens.IsCreated) _doDampens.Dispose();
            if (_smoothTimes.IsCreated) _smoothTimes.Dispose();
            if (_currentVels.IsCreated) _currentVels.Dispose();
        }

        protected override JobHandle ScheduleJob(JobHandle dependency = default)
        {
            var job = new _DampenJob
            {
                targetRotations = _targetRotations.AsArray(),
                doDampen = _doDampens.AsArray(),
                smoothTime = _smoothTimes.AsArray(),
                currentVelocities = _currentVels.AsArray(),
                deltaTime = Time.deltaTime
            };

            _handle = job.Schedule(_ownerTransformAccess, dependency);
            return _handle;
        }

        protected override void AddJobData(RotationDampenJobElement e)
        {
            _targetRotations.Add(e.targetRotation);
            _doDampens.Add(e.doDampen);
            _smoothTimes.Add(e.smoothTime);
            _currentVels.Add(quaternion.identity);
            _ownerTransformAccess.Add(e.backing);
        }

        protected override void RemoveJobDataAndSwapBack(int index)
        {
            _targetRotations.RemoveAtSwapBack(index);
            _doDampens.RemoveAtSwapBack(index);
            _smoothTimes.RemoveAtSwapBack(index);
            _currentVels.RemoveAtSwapBack(index);
            _ownerTransformAccess.RemoveAtSwapBack(index);
        }

        /// <summary>
        /// Leaves the stored velocity and transform unchanged, so a retarget continues smoothly
        /// from the current motion.
        /// </summary>
        protected override void UpdateJobData(int index, RotationDampenJobElement e)
        {
            _targetRotations[index] = e.targetRotation;
            _doDampens[index] = e.doDampen;
            _smoothTimes[index] = e.smoothTime;
        }

        protected override RotationDampenJobElement ReadJobDataAtIndex(int index)
        {
            return new RotationDampenJobElement()
            {
                backing = _ownerTransformAccess[index],
                doDampen = _doDampens[index],
                smoothTime = _smoothTimes[index],
                targetRotation = _targetRotations[index]
            };
        }


        [BurstCompile(OptimizeFor = OptimizeFor.Performance, CompileSynchronously = true)]
        struct _DampenJob : IJobParallelForTransform
        {
            [ReadOnly] public float deltaTime;
            [ReadOnly] public NativeArray<quaternion> targetRotations;
            [ReadOnly] public NativeArray<bool> doDampen;
            [ReadOnly] public NativeArray<float> smoothTime;

            /// <summary>
            /// Not read-only because each element writes its updated velocity back after smoothing.
            /// </summary>
            public NativeArray<quaternion> currentVelocities;
            public void Execute(int index, TransformAccess transform)
            {
                // Destroyed objects are skipped, leaving their velocity as it was.
                if (!transform.isValid) return;

                if (doDampen[index])
                {
                    // Copied to a local so it can be passed by ref, then stored back for the next
                    // frame.
                    var vel = currentVelocities[index];
                    transform.localRotation = MathUtils.QuaternionUtils.SmoothDamp(transform.localRotation, targetRotations[index], ref vel, smoothTime[index], 999999f, deltaTime);
                    currentVelocities[index] = vel;
                    
                }
                else
                {
                    // Without damping the rotation snaps to the target and the stored velocity is
                    // not changed.
                    transform.localRotation = targetRotations[index];
                }
            }
        }
    }
}
