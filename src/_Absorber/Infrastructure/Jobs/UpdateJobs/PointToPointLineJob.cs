/*
 * Stretches a target object into a line between two transforms during LateUpdate. For each element
 * it keeps three source transforms (two end points and an owner) plus a target, with cached world
 * matrices in lists that share one index. Scheduling runs three read-only jobs one after another
 * to copy the current world matrices of the end points and owner. A final job then places the
 * target at the midpoint, sets its Y scale to the vertical distance between the points, and sets
 * its X and Z scale to the line width. Both scales are corrected by the owner's lossy scale.
 */
using _Absorber.Core.Jobs.Structs;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;
using UnityEngine.Jobs;

namespace _Absorber.Infrastructure.Jobs.UpdateJobs
{
    public class PointToPointLineJob : JobIt.Runtime.Abstract.LateUpdateToLateUpdateJob<PointToPointLineJobElement>
    {
        TransformAccessArray _p1Access, _p2Access, _targetAccess, _ownerTransformAccess;
        /// <summary>
        /// Matrices cached from the last load pass; each list is indexed the same way as its
        /// matching TransformAccessArray.
        /// </summary>
        NativeList<Matrix4x4> _p1Backing, _p2Backing, _ownerBacking;
        NativeList<bool> _useScale;
        NativeList<float> _lineWidths;

        /// <summary>
        /// Fixed value handed to the base class.
        /// </summary>
        protected override int JobPriority => 10001;

        protected override void BuildNativeContainers()
        {
            _p1Backing = new NativeList<Matrix4x4>(Allocator.Persistent);
            _p2Backing = new NativeList<Matrix4x4>(Allocator.Persistent);
            _useScale = new NativeList<bool>(Allocator.Persistent);
            _lineWidths = new NativeList<float>(Allocator.Persistent);
            _ownerBacking = new NativeList<Matrix4x4>(Allocator.Persistent);

            _p1Access = new TransformAccessArray(1000);
            _p2Access = new TransformAccessArray(1000);
            _targetAccess = new TransformAccessArray(1000);
            _ownerTransformAccess = new TransformAccessArray(1000);
        }

        protected override JobHandle ScheduleJob(JobHandle dependency = default)
        {
            _LoadTransformPosJob p1Pos = new _LoadTransformPosJob { backing = _p1Backing.AsArray() };
            _LoadTransformPosJob p2Pos = new _LoadTransformPosJob { backing = _p2Backing.AsArray() };
            _LoadTransformPosJob ownerPos = new _LoadTransformPosJob { backing = _ownerBacking.AsArray() };

            // The three load jobs are chained rather than run side by side, and the line job
            // depends on the last handle, so all matrices are written before any are read.
            JobHandle firstPoint = p1Pos.ScheduleReadOnly(_p1Access, 32, dependency);
            JobHandle secondPoint = p2Pos.ScheduleReadOnly(_p2Access, 32, firstPoint);
            JobHandle ownerWorldTransform = ownerPos.ScheduleReadOnly(_ownerTransformAccess, 32, secondPoint);

            _PointToPointJob job = new _PointToPointJob
            {
                lineWidths = _lineWidths.AsArray(),
                p1Backing = _p1Backing.AsArray(),
                p2Backing = _p2Backing.AsArray(),
                ownerBacking = _ownerBacking.AsArray(),
                useScale = _useScale.AsArray(),
            };

            // Scheduled without ReadOnly because this job writes position and scale to the
            // targets.
            return job.Schedule(_targetAccess, ownerWorldTransform);
        }

        protected override void DisposeLogic()
        {
            if (_p1Access.isCreated) _p1Access.Dispose();
            if (_p2Access.isCreated) _p2Access.Dispose();
            if (_targetAccess.isCreated) _targetAccess.Dispose();
            if (_p1Backing.IsCreated) _p1Backing.Dispose();
            if (_p2Backing.IsCreated) _p2Backing.Dispose();
            if (_useScale.IsCreated) _useScale.Dispose();
            if (_lineWidths.IsCreated) _lineWidths.Dispose();
            if (_ownerBacking.IsCreated) _ownerBacking.Dispose();
            if (_ownerTransformAccess.isCreated) _ownerTransformAccess.Dispose();
        }

        protected override void AddJobData(PointToPointLineJobElement j)
        {
            // All four transform arrays and five lists gain one entry here, keeping every index
            // aligned.
            _p1Access.Add(j.p1);
            _p2Access.Add(j.p2);
            _ownerTransformAccess.Add(j.ownerTransform);

            _targetAccess.Add(j.target);
            _useScale.Add(j.useScale);
            _lineWidths.Add(j.lineWidth);
            // Seeding the caches with current matrices gives sensible values before the first load
            // pass runs.
            _p1Backing.Add(j.p1.localToWorldMatrix);
            _p2Backing.Add(j.p2.localToWorldMatrix);
            _ownerBacking.Add(j.ownerTransform.localToWorldMatrix);
        }

        protected override void RemoveJobDataAndSwapBack(int index)
        {
            _p1Access.RemoveAtSwapBack(index);
            _p2Access.RemoveAtSwapBack(index);
            _ownerTransformAccess.RemoveAtSwapBack(index);
            _targetAccess.RemoveAtSwapBack(index);
            _useScale.RemoveAtSwapBack(index);
            _lineWidths.RemoveAtSwapBack(index);
            _p1Backing.RemoveAtSwapBack(index);
            _p2Backing.RemoveAtSwapBack(index);
            _ownerBacking.RemoveAtSwapBack(index);
        }

        protected override void UpdateJobData(int index, PointToPointLineJobElement data)
        {
            // Appending and then swap-removing moves the new element from the end into the old
            // slot across every container, so this element's index stays the same.
            AddJobData(data);
            RemoveJobDataAndSwapBack(index);
        }

        protected override PointToPointLineJobElement ReadJobDataAtIndex(int index)
        {
            return new PointToPointLineJobElement()
            {
                lineWidth = _lineWidths[index],
                ownerTransform = _ownerTransformAccess[index],
                p1 = _p1Access[index],
                p2 = _p2Access[index],
                target = _targetAccess[index],
                useScale = _useScale[index]
            };
        }

        [BurstCompile(OptimizeFor = OptimizeFor.Performance, CompileSynchronously = true)]
        struct _LoadTransformPosJob : IJobParallelForTransform
        {
            public NativeArray<Matrix4x4> backing;

            public void Execute(int index, TransformAccess transform)
            {
                if (!transform.isValid)
                {
                    // A destroyed source gives the identity matrix, so its point reads as the
                    // world origin and the owner scale reads as 1.
                    backing[index] = Matrix4x4.identity;
                    return;
                }
                backing[index] = transform.localToWorldMatrix;
            }
        }
        [BurstCompile(OptimizeFor = OptimizeFor.Performance, CompileSynchronously = true)]
        struct _PointToPointJob : IJobParallelForTransform
        {
            [ReadOnly] public NativeArray<Matrix4x4> p1Backing, p2Backing;
            [ReadOnly] public NativeArray<bool> useScale;
            [ReadOnly] public NativeArray<float> lineWidths;
            [ReadOnly] public NativeArray<Matrix4x4> ownerBacking;

            public void Execute(int index, TransformAccess transform)
            {
                if (!transform.isValid)
                {
                    return;
                }

                // Multiplying the origin by a local-to-world matrix yields the transform's world
                // position.
                Vector3 p1Pos = p1Backing[index].MultiplyPoint3x4(Vector3.zero);
                Vector3 p2Pos = p2Backing[index].MultiplyPoint3x4(Vector3.zero);

                // Position is set before the zero-scale check, so a zero-scaled owner still moves
                // the line but leaves its scale untouched.
                transform.position = (p2Pos + p1Pos) / 2f;

                var lossyScale = ownerBacking[index].lossyScale;
                // Guards the divisions below against a zero owner scale.
                if (lossyScale.y == 0 || lossyScale.x == 0)
                {
                    return;
                }

                // Converts the world vertical span into local scale; e.g. points at y = 1 and y =
                // 5 with owner lossy Y scale 2 give 2. Only the Y difference counts, not
                // horizontal distance.
                float yScale = Mathf.Abs((p2Pos.y - p1Pos.y) / lossyScale.y);
                float xzScale = lineWidths[index];

                // When set, width is divided by the owner's X scale so the line keeps the same
                // world width; otherwise the width is used as local scale.
                if (useScale[index])
                {
                    xzScale /= lossyScale.x;
                }

                transform.localScale = new Vector3(xzScale, yScale, xzScale);
            }
        }
    }
}
