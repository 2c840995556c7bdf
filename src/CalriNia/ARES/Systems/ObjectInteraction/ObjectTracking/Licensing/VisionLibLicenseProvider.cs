using System.Threading.Tasks;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking.Licensing
{
    /// <summary>
    /// Supplies the VisionLib licence to the model tracking. This build holds no VisionLib licence:
    /// no internal licence is available, the licence content is empty and no developer licence is
    /// found, and each of these says so. Tracking stops where the code stops without a licence.
    /// </summary>
    public class VisionLibLicenseProvider
    {
        public bool IsInternalLicenseAvailable => false;

        public string GetLicenseContent()
        {
            Debug.LogWarning("VisionLib: no licence is available in this build.");
            return string.Empty;
        }

        public Task UpdateDeveloperLicenseStateAsync(SettingComponents settingComponents)
        {
            Debug.LogWarning("VisionLib: no developer licence is available in this build.");
            return Task.CompletedTask;
        }
    }
}
