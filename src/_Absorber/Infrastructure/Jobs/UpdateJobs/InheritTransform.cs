/*
 * Three parallel lists, one entry per registered pair, hold the child, the parent and the parent's
 * world matrix as of the previous update. Adding, updating and swap-back removal keep all three
 * aligned by index. ScheduleJob schedules no job: it applies each parent's motion to its child
 * directly on the calling thread and hands back the incoming dependency unchanged.
 */
using System.Collections.Generic;
using _Absorber.Core.Jobs.Structs;
using Unity.Jobs;
using UnityEngine;

namespace _Absorber.Infrastructure.Jobs.UpdateJobs
{
    /// <summary>
    /// Makes each registered child follow its parent's movement without being parented to it: every
    /// frame the change of the parent's transform since the last frame is applied to the child, so
    /// the child keeps its pose relative to the parent while other code may still move the child.
    /// </summary>
    public class InheritTransform : JobIt.Runtime.Abstract.UpdateToUpdateJob<InheritTransformJobElement>
    {
        private List<Transform> _children;
        private List<Transform> _parents;
        /// <summary>
        /// Baseline per parent. It is seeded when a pair is added, so the first update applies no
        /// motion.
        /// </summary>
        private List<Matrix4x4> _lastParentMatrices;

        protected override void BuildNativeContainers()
        {
            _children = new List<Transform>();
            _parents = new List<Transform>();
            _lastParentMatrices = new List<Matrix4x4>();
        }

        protected override void DisposeLogic()
        {
            _children?.Clear();
            _parents?.Clear();
            _lastParentMatrices?.Clear();
        }

        protected override JobHandle ScheduleJob(JobHandle dependency = default)
        {
            for (int i = 0; i < _children.Count; i++)
            {
                var child = _children[i];
                var parent = _parents[i];
                // Unity's null check also catches destroyed objects; such entries are skipped and
                // keep their stored matrix.
                if (child == null || parent == null)
                    continue;

                var parentNow = parent.localToWorldMatrix;
                // delta maps the parent's old pose onto its new one. Example: a parent moved 2
                // units along x without rotating gives a pure translation of (2,0,0), so the child
                // moves 2 units too. A parent rotation turns the child about the parent's pivot.
                var delta = parentNow * _lastParentMatrices[i].inverse;
                _lastParentMatrices[i] = parentNow;

                var childMatrix = delta * child.localToWorldMatrix;
                // Only position, the translation read through MultiplyPoint3x4 of the origin, and
                // rotation are written, so a change in the parent's scale is not passed on.
                child.SetPositionAndRotation(childMatrix.MultiplyPoint3x4(Vector3.zero), childMatrix.rotation);
            }
            return dependency;
        }

        protected override void AddJobData(InheritTransformJobElement jobData)
        {
            _children.Add(jobData.Child);
            _parents.Add(jobData.Parent);
            _lastParentMatrices.Add(jobData.Parent != null ? jobData.Parent.localToWorldMatrix : Matrix4x4.identity);
        }

        protected override void RemoveJobDataAndSwapBack(int index)
        {
            RemoveAtSwapBack(_children, index);
            RemoveAtSwapBack(_parents, index);
            RemoveAtSwapBack(_lastParentMatrices, index);
        }

        protected override void UpdateJobData(int index, InheritTransformJobElement jobData)
        {
            _children[index] = jobData.Child;
            // The baseline is reset only when the parent really changes, so sending the same
            // parent again keeps its motion history.
            if (_parents[index] != jobData.Parent)
            {
                _parents[index] = jobData.Parent;
                _lastParentMatrices[index] = jobData.Parent != null ? jobData.Parent.localToWorldMatrix : Matrix4x4.identity;
            }
        }

        protected override InheritTransformJobElement ReadJobDataAtIndex(int index)
        {
            return new InheritTransformJobElement
            {
                Child = _children[index],
                Parent = _parents[index]
            };
        }

        /// <summary>
        /// Constant-time removal that moves the last entry into the gap, so other entries' indexes
        /// can change. When index is already the last, the entry is copied onto itself and then
        /// removed.
        /// </summary>
        private static void RemoveAtSwapBack<T>(List<T> list, int index)
        {
            int last = list.Count - 1;
            list[index] = list[last];
            list.RemoveAt(last);
        }
    }
}
