/*
 * Keeps VisionLib's license and the tracking data model's TrackingLicenseAvailable flag in step
 * with the licensing service. Start clears the flag, subscribes to SpaceLicenseChanged and applies
 * the license at once if it is already licensed. Each later change applies it again. OnDestroy
 * unsubscribes and clears the flag.
 */
using CalriNia.ARES.Systems.LicenseManagement;
using CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking.Licensing;
using UnityEngine;
using Visometry.VisionLib.SDK.Core;
using Zenject;

namespace CalriNia.ARES.Systems.ModelTracking
{
    public class VisionLibInitializer : MonoBehaviour
    {
        [Inject] private VisionLibLicenseProvider _visionLibLicensingProvider;
        [Inject] private LicensingService _licensingManagement;
        [Inject] private VisionLibDTrackingDataModel _trackingModel;

        /// <summary>
        /// Makes sure the license content is written to TrackingManager only once for each
        /// instance. Later license changes only switch the flag.
        /// </summary>
        private bool _licenseFileInitialized;

        private void Start()
        {
            _trackingModel.TrackingLicenseAvailable = false;
            _licensingManagement.SpaceLicenseChanged += LicenseManagement_SpaceLicenseChanged;

            if (_licensingManagement.IsVisionLibLicensed())
            {
                // The initial SpaceLicenseChanged event fires before the Start method of this class.
                // Thus we initially check, if vision lib is licensed and we apply the license to VisionLib.
                ApplyNativeVisionLibLicense();
            }
        }

        private void OnDestroy()
        {
            _licensingManagement.SpaceLicenseChanged -= LicenseManagement_SpaceLicenseChanged;

            // The model may already be destroyed during teardown; the implicit bool test returns
            // false for that case.
            if (_trackingModel)
            {
                _trackingModel.TrackingLicenseAvailable = false;
            }
        }

        private void LicenseManagement_SpaceLicenseChanged()
        {
            // The license has changed. Thus, apply the new license to VisionLib again.
            ApplyNativeVisionLibLicense();
        }

        private void ApplyNativeVisionLibLicense()
        {
            // When the license is revoked the flag is cleared, but the license file content
            // already written stays as it is.
            if (!_licensingManagement.IsVisionLibLicensed())
            {
                if (_trackingModel != null)
                {
                    _trackingModel.TrackingLicenseAvailable = false;
                }

                return;
            }

            if (!_licenseFileInitialized)
            {
                string licenseFileContent = _visionLibLicensingProvider.GetLicenseContent();
                var licenseFile = TrackingManager.Instance.licenseFile;
                licenseFile.content = licenseFileContent;
                licenseFile.path = "";

                // Empty content is only logged. The guard is still set and the flag still becomes
                // true, so the content is not fetched again on later changes.
                if (string.IsNullOrEmpty(licenseFileContent))
                {
                    Debug.LogError("No valid license found !");
                }

                _licenseFileInitialized = true;
            }            

            _trackingModel.TrackingLicenseAvailable = true;
        }
    }
}
