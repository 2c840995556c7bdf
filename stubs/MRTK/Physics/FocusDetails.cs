// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Physics.FocusDetails: hit point, normal and object of a pointer's focus.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Physics
{
    public struct FocusDetails
    {
        public float RayDistance { get; set; }

        public Vector3 Point { get; set; }

        public Vector3 Normal { get; set; }

        public GameObject Object { get; set; }

        public Vector3 PointLocalSpace { get; set; }

        public Vector3 NormalLocalSpace { get; set; }
    }
}
