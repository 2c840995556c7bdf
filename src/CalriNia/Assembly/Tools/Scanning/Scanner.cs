/*
 * A grabbable scanner tool whose light, and with it the scan trigger, is switched on only while
 * the tool is held. Scanned is called on each spot that the light's collider reports as scanned.
 */
using CalriNia.Assembly.InputFeatures;
using CalriNia.Assembly.ModularSystem.StepVariants;
using Microsoft.MixedReality.Toolkit;
using UnityEngine;

namespace CalriNia.Assembly.Tools.Scanning
{
    public class Scanner : ToolBase
    {
        [SerializeField]
        GameObject _scanLight = null;

        [SerializeField]
        ScanLightCollider _scanLightCollider = null;

        void Start()
        {
            if (_customGrabber == null)
            {
                _customGrabber = gameObject.EnsureComponent<CustomGrabber>();
            }

            // If either serialized reference is missing, the first child is used as the scan light
            // along with its ScanLightCollider, so the light has to be the first child.
            if (_scanLight == null || _scanLightCollider == null)
            {
                _scanLight = transform.GetChild(0).gameObject;
                _scanLightCollider = _scanLight.GetComponent<ScanLightCollider>();
            }

            _customGrabber.DisableHighlightDuringGrab();

            // The light stays off until a grab begins.
            _scanLight.SetActive(false);
            _scanLightCollider.OnScanned += _scanLightCollider_OnScanned;

            _customGrabber.GrabStarted.AddListener(OnGrabbingScanner);
            _customGrabber.GrabEnded.AddListener(OnReleaseScanner);
        }

        void _scanLightCollider_OnScanned(object sender, ScanSpot scannedSpot)
        {
            scannedSpot.Scanned();
        }

        void OnGrabbingScanner(CustomHand hand)
        {
            StartScanning();
        }

        void OnReleaseScanner(CustomHand hand)
        {
            StopScanning();
        }

        void StartScanning()
        {
            _scanLight.SetActive(true);
        }

        void StopScanning()
        {
            _scanLight.SetActive(false);
        }
    }
}
