/*
 * Shows or hides a GameObject depending on the remote device type reported by the platform
 * provider. An Odin-serialized dictionary supplies the per-type choice, and a device type missing
 * from it leaves the active state unchanged. The object is evaluated at Start if a platform is
 * already known, then again whenever the provider finishes initialization or switches XR platform.
 */
namespace CalriNia.VeldeLin.Core.GUI
{
    using System;
    using System.Collections.Generic;
    using CalriNia.VeldeLin.Core.Platform;
    using CalriNia.VeldeLin.Core.Services;
    using CalriNia.Isar.Native;
    using Sirenix.OdinInspector;
    using UnityEngine;
    using CoreApplication = CalriNia.VeldeLin.Core.Application.CalnoDex;

    public class IsarDeviceTypeActivator : SerializedMonoBehaviour
    {
        [SerializeField] private GameObject TargetGOToScale;
        private ICalriNiaPlatformProvider _platformProvider;
        private IsarDeviceType _currentIsarDeviceType;

        [SerializeField] public Dictionary<IsarDeviceType, bool> IsarDeviceType;

        private GameObject _objectToActivate;

        void Start()
        {
            // Assumes the CalnoDex already provides an ICalriNiaPlatformProvider when Start runs.
            _platformProvider = CoreApplication.GetService<ICalriNiaPlatformProvider>();
            _platformProvider.XrPlatformChanged += PlatformProvider_XrPlatformChanged;
            _platformProvider.InitializationCompletedResultEvent += PlatformProvider_OnInitializationCompletedResultEvent;

            // Falls back to this GameObject when no target is assigned. Deactivating it does not
            // remove the event subscriptions, so a later platform change can activate it again.
            _objectToActivate = TargetGOToScale ? TargetGOToScale : this.gameObject;

            if (_platformProvider.MixedRealityPlatform != null)
            {
                ActivateObjectForPlatform(_platformProvider.MixedRealityPlatform);
            }
        }

        private void PlatformProvider_OnInitializationCompletedResultEvent(object sender, bool e)
        {
            ActivateObjectForPlatform(_platformProvider.MixedRealityPlatform);
        }

        private void PlatformProvider_XrPlatformChanged(object sender, ICalriNiaXRPlatform xrPlatform)
        {
            ActivateObjectForPlatform(xrPlatform);
        }

        private void ActivateObjectForPlatform(ICalriNiaXRPlatform xrPlatform)
        {
            // Exceptions are logged rather than propagated into the provider's event invocation.
            // This covers, for example, a null platform reaching this method from the
            // initialization event.
            try
            {
                _currentIsarDeviceType = xrPlatform.RemoteDeviceType;

                if (IsarDeviceType.TryGetValue(_currentIsarDeviceType, out bool enabled))
                {
                    if (_objectToActivate == null)
                    {
                        return;
                    }

                    _objectToActivate.SetActive(enabled);
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
    }
}
