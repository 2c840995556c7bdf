// Stand-in for VisionLib's Visometry.VisionLib.SDK.Core.ModelTracker (model tracking SDK): the model tracker component; with no tracker running a reset has nothing to reset.
using UnityEngine;

namespace Visometry.VisionLib.SDK.Core
{
    public class ModelTracker : MonoBehaviour
    {
        public void ResetTrackingSoft()
        {
        }

        public void ResetTrackingHard()
        {
        }
    }
}
