/*
 * Scales a GameObject by a per-device multiplier when the platform provider reports or changes the
 * active XR device. The original local scale is captured once at Start, and each update multiplies
 * that original rather than the current scale, so repeated events do not compound. A scaler that
 * has another scaler above it removes itself, leaving the ancestor's scaling to cover the whole
 * subtree.
 */
namespace CalriNia.VeldeLin.Core.GUI
{
    using System.Collections.Generic;
    using CalriNia.VeldeLin.Core.Platform;
    using CalriNia.VeldeLin.Core.Services;
    using CalriNia.VeldeLin.Definitions.PlatformProvider;
    using UnityEngine;
    using CoreApplication = CalriNia.VeldeLin.Core.Application.CalnoDex;

    public class PlatformDepended_Scaler : MonoBehaviour
    {
        /// <summary>
        /// Private, not serialized and never assigned in this class, so the scaler targets its own
        /// GameObject.
        /// </summary>
        private GameObject TargetGOToScale;
        private ICalriNiaPlatformProvider _platformProvider;

        private float _currentScaleMultiplier = 1f;

        public float CurrentScaleMultiplier => _currentScaleMultiplier;

        /// <summary>
        /// Devices missing from this table keep their current scale. Example: on OculusQuest, an
        /// original scale of (1, 1, 1) becomes (1.4, 1.4, 1.4).
        /// </summary>
        public Dictionary<DeviceModel, float> ScalePerDevice = new()
        {
            { DeviceModel.OculusQuest, 1.4f },
            { DeviceModel.HoloLens_2, 1f },
            { DeviceModel.UnityEditor, 1f }
        };

        private GameObject _objectToScale;
        private Vector3 _originalScale;
        private ICalriNiaXRPlatform _currentXrPlatform;

        void Start()
        {
            // The check runs before subscribing, so a removed nested scaler never registers
            // handlers with the provider.
            if (IsParentScaled())
            {
                Destroy(this);
                return;
            }

            _platformProvider = CoreApplication.GetService<ICalriNiaPlatformProvider>();
            _platformProvider.XrPlatformChanged += PlatformProvider_XrPlatformChanged;
            _platformProvider.InitializationCompletedResultEvent += PlatformProvider_OnInitializationCompletedResultEvent;

            _objectToScale = TargetGOToScale ? TargetGOToScale : this.gameObject;
            _originalScale = _objectToScale.transform.localScale;

            if (_platformProvider.MixedRealityPlatform != null)
            {
                ScaleObjectForPlatform(_platformProvider.MixedRealityPlatform);
            }
        }

        private bool IsParentScaled()
        {
            var parent = transform.parent;
            // The search starts at the parent so that this component does not find itself;
            // GetComponentInParent also checks the parent itself.
            if (parent != null && parent.GetComponentInParent<PlatformDepended_Scaler>() != null)
            {
                return true;
            }

            return false;
        }

        private void PlatformProvider_OnInitializationCompletedResultEvent(object sender, bool e)
        {
            ScaleObjectForPlatform(_platformProvider.MixedRealityPlatform);
        }

        private void PlatformProvider_XrPlatformChanged(object sender, ICalriNiaXRPlatform xrPlatform)
        {
            ScaleObjectForPlatform(xrPlatform);
        }

        public ICalriNiaXRPlatform CurrentXrPlatform => _currentXrPlatform;

        private void ScaleObjectForPlatform(ICalriNiaXRPlatform xrPlatform)
        {
            // Recorded even when the device is not in the table, so CurrentXrPlatform always
            // reflects the latest platform while CurrentScaleMultiplier keeps the last value
            // applied.
            _currentXrPlatform = xrPlatform;

            if (ScalePerDevice.TryGetValue(xrPlatform.ActiveXRDevice.XRDeviceModel, out float scaleMultiplier))
            {
                if (_objectToScale == null)
                {
                    return;
                }

                // Multiplying the saved original makes the result depend only on the current
                // device. Switching to OculusQuest and then to HoloLens_2 gives 1.4 times and then
                // 1 times the original, not 1.4 times.
                _objectToScale.transform.localScale = _originalScale * scaleMultiplier;
                _currentScaleMultiplier = scaleMultiplier;
            }
        }
    }
}
