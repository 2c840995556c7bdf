using System;
using UnityEngine;

namespace CalriNia.ARES.Systems.SceneManagement
{
    /// <summary>
    /// An angle measurement as it is sent to the other users of a session; the angle is at the
    /// middle point.
    /// </summary>
    [Serializable]
    public class AngleItemMultiuser : DistanceItemMultiuser
    {
        public Vector3 MiddlePoint;
    }
}
