/*
 * Per-item data that holds only a target transform.
 */
namespace _Absorber.Core.Jobs.Structs
{
    public struct ColliderRaycastJobElement
    {
        public UnityEngine.Transform Target;
    }
}
