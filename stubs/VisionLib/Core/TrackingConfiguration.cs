// Stand-in for VisionLib's Visometry.VisionLib.SDK.Core.TrackingConfiguration (model tracking SDK): which tracking configuration and licence to start with.
using UnityEngine;

namespace Visometry.VisionLib.SDK.Core
{
    public class TrackingConfiguration : MonoBehaviour
    {
        public string ConfigurationPath { get; private set; }
        public string LicensePath { get; private set; }

        public void SetConfigurationPath(string path) => ConfigurationPath = path;

        public void SetLicensePath(string path) => LicensePath = path;

        /// <summary>Closes an open camera selection; there is none without a tracker.</summary>
        public void CancelCameraSelection()
        {
        }

        /// <summary>Starts with or without the camera selection; it reports that VisionLib is unavailable.</summary>
        public void StartTrackingWithParameters(bool showCameraSelection) => StartTracking();

        /// <summary>Asks the scene's tracking manager to start; it reports that VisionLib is unavailable.</summary>
        public void StartTracking()
        {
            var manager = TrackingManager.Instance;
            if (manager != null) manager.StartTracking(ConfigurationPath);
            else Details.LogHelper.LogError(TrackingManager.NotAvailable, this);
        }
    }
}
