/*
 * Per-item data: a target transform and its prototype scriptable object.
 */
using UnityEngine;

namespace _Absorber.Core.Jobs.Structs
{
    public struct GpuiCrowdUploadJobElement
    {
        public UnityEngine.Transform Target;
        public ScriptableObject Prototype;
        
    }
}
