// Stand-in for UnityEngine.Jobs.TransformAccessArray (Unity engine): a list of transforms for IJobParallelForTransform jobs.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.Jobs
{
    public struct TransformAccessArray : IDisposable
    {
        /// <summary>Shared by every copy, as the native handle is in Unity.</summary>
        private List<Transform> m_Transforms;

        /// <summary>
        /// desiredJobCount is ignored here, while Unity uses it to split the transforms among jobs.
        /// </summary>
        public TransformAccessArray(int capacity, int desiredJobCount = -1)
        {
            m_Transforms = new List<Transform>(Math.Max(capacity, 0));
        }

        public TransformAccessArray(Transform[] transforms, int desiredJobCount = -1)
        {
            m_Transforms = new List<Transform>(transforms ?? Array.Empty<Transform>());
        }

        public static void Allocate(int capacity, int desiredJobCount, out TransformAccessArray array) =>
            array = new TransformAccessArray(capacity, desiredJobCount);

        public bool isCreated => m_Transforms != null;

        private List<Transform> Transforms => m_Transforms ?? throw new ObjectDisposedException("The TransformAccessArray has been deallocated.");

        public int length => Transforms.Count;

        public int capacity
        {
            get => Transforms.Capacity;
            set => Transforms.Capacity = Math.Max(value, Transforms.Count);
        }

        public Transform this[int index]
        {
            get => Transforms[index];
            set => Transforms[index] = value;
        }

        public void Add(Transform transform) => Transforms.Add(transform);

        /// <summary>
        /// Unity's TransformAccessArray adds the transform with that instance id, but this stub
        /// always throws.
        /// </summary>
        public void Add(int instanceId) => throw new NotSupportedException("Adding transforms by instance id is not supported.");

        public void RemoveAtSwapBack(int index)
        {
            var list = Transforms;
            var last = list.Count - 1;
            list[index] = list[last];
            list.RemoveAt(last);
        }

        public void SetTransforms(Transform[] transforms)
        {
            Transforms.Clear();
            if (transforms != null)
                m_Transforms.AddRange(transforms);
        }

        public void Dispose()
        {
            m_Transforms = null;
        }
    }
}
