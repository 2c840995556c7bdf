/*
 * Per-item data: target and forward transforms, an offset rotation and shared static data. Its
 * Transform fields make it a managed type, so it cannot be stored in a NativeArray.
 */
using Unity.Mathematics;
using UnityEngine;

namespace _Absorber.Core.Jobs.Structs
{
    public struct AlignToNormalJobElement
    {
        public UnityEngine.Transform target;
        public Transform forward;
        public Quaternion offsetRotation;
        public AlignToNormalJobData staticData;
    }
}
