using UnityEngine;

namespace CalriNia.VeldeLin.Definitions.Raycast
{
    /// <summary>
    /// The point a ray hit and the object it hit.
    /// </summary>
    public struct CalriNiaRayCastHit
    {
        public Vector3 HitPoint;
        public Transform HitObject;
    }
}
