/*
 * Per-item data: a child transform and a parent transform.
 */
using UnityEngine;

namespace _Absorber.Core.Jobs.Structs
{
    public struct InheritTransformJobElement
    {
        public UnityEngine.Transform Child;
        public UnityEngine.Transform Parent;
    }
}
