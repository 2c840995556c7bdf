// Stand-in for VisionLib's Visometry.VisionLib.SDK.Core.TrackingMesh (model tracking SDK): marks a mesh used as tracking geometry.
using UnityEngine;

namespace Visometry.VisionLib.SDK.Core
{
    public class TrackingMesh : MonoBehaviour
    {
    }
}
