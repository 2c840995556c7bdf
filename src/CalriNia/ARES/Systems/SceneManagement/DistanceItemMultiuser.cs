using System;
using CalriNia.VeldeLin.Definitions.Transforms;
using UnityEngine;

namespace CalriNia.ARES.Systems.SceneManagement
{
    /// <summary>
    /// A distance measurement as it is sent to the other users of a session: the mode as an int
    /// and the id as Guid text.
    /// </summary>
    [Serializable]
    public class DistanceItemMultiuser
    {
        public TransformInfo TransformInfo;
        public int Mode;
        public string Id;
        public Vector3 StartPoint;
        public Vector3 EndPoint;
        public bool IsInteractable;
    }
}
