// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Utilities.ObjectCollectionNode: one child laid out by an object collection.
using System;
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Utilities
{
    [Serializable]
    public class ObjectCollectionNode
    {
        public string Name;

        public Vector2 Offset;

        public float Radius;

        public Transform Transform;
    }
}
