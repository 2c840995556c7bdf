// Stand-in for VisionLib's Visometry.VisionLib.SDK.Core.AdvancedWorkSpace (model tracking SDK): the region of poses auto-initialisation searches.
using UnityEngine;

namespace Visometry.VisionLib.SDK.Core
{
    public class AdvancedWorkSpace : MonoBehaviour
    {
    }
}
