/*
 * Creates and drives the view distance clipping only while the platform provider reports no remote
 * device. Initialize and each XrPlatformChanged event check the remote device type. Without a
 * remote device, the clipping prefab is spawned once and reused; with one, the clipping is hidden
 * and the far plane is set to 1000. _isViewDistanceEnabled records the user's toggle and is kept
 * through remote sessions, so the clipping state is restored on return to local use.
 */
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.Isar.Native;
using UnityEngine;

namespace CalriNia.ARES.Systems.ViewDistance
{

    public class ViewDistanceMediator : BaseCalriNiaGUIMediator
    {
        [SerializeField]
        private GameObject _viewDistancePrefab;

        private ViewDistanceClippingManager _viewDistanceClippingManager;
        private bool _isViewDistanceEnabled;
        private ICalriNiaPlatformProvider _platformProvider;
        private IsarDeviceType _currentRemoteDeviceType;
        /// <summary>
        /// Spawned prefab instance; non-null means spawning has already happened, so later platform
        /// changes reuse it instead of spawning again.
        /// </summary>
        private GameObject _prefab;

        public bool IsViewDistanceEnabled => _isViewDistanceEnabled;
        /// <summary>
        /// True when clipping is on and the far plane is above its lower limit, so a ScaleDown call
        /// would change it.
        /// </summary>
        public bool IsScaleDownSucceed => (_isViewDistanceEnabled && !_viewDistanceClippingManager.IsScaleDownOutOfLimits());

        public bool IsScaleUpSucceed => (_isViewDistanceEnabled && !_viewDistanceClippingManager.IsScaleUpOutOfLimits());

        public override void Initialize()
        {

            _platformProvider = CalnoDex.GetService<ICalriNiaPlatformProvider>();//check the connected device
            _platformProvider.XrPlatformChanged += PlatformProvider_XrPlatformChanged;
            _currentRemoteDeviceType = _platformProvider.MixedRealityPlatform.RemoteDeviceType;
            if (_currentRemoteDeviceType == IsarDeviceType.None)
            {
                SpawnClippingManager();
            }
            else//hide the view distance option for other connected device
            {
                Camera.main.farClipPlane = 1000;
            }
        }


        private void PlatformProvider_XrPlatformChanged(object sender, CalriNia.VeldeLin.Core.Platform.ICalriNiaXRPlatform xrPlatform)
        {
            _currentRemoteDeviceType = xrPlatform.RemoteDeviceType;
            if (_currentRemoteDeviceType == IsarDeviceType.None)
            {
                // Back to local use: the prefab is spawned the first time, and afterwards the
                // stored toggle is reapplied.
                if (_prefab == null)
                {
                    SpawnClippingManager();
                }
                else if (_viewDistanceClippingManager != null)
                {
                    _viewDistanceClippingManager.ShowClipping(_isViewDistanceEnabled);
                }
            }
            else
            {
                if (_viewDistanceClippingManager != null)
                {
                    // The toggle flag is left untouched here so it can be restored after the
                    // remote session.
                    _viewDistanceClippingManager.ShowClipping(false);

                }
                Camera.main.farClipPlane = 1000; //optimization as remote connection uses near clipping
            }
        }



        private void SpawnClippingManager()
        {
            if (!_viewDistancePrefab || Camera.main == null)
            {
                return;
            }

            // Placed under the camera's parent; the clipping manager itself then follows the
            // camera position each frame.
            _prefab = Instantiate(_viewDistancePrefab, Camera.main.transform.parent);
            _viewDistanceClippingManager = _prefab.GetComponent<ViewDistanceClippingManager>();

            if (_viewDistanceClippingManager == null)
            {
                Debug.LogError("Spawned prefab is missing the clipping manager");
                return;
            }
        }

        public void EnableDisableViewDistance()
        {
            if (_viewDistanceClippingManager == null)
            {
                Debug.LogError("Missing the clipping manager");
                return;
            }
            // Toggles only when a clipping manager exists, so the flag never reports clipping that
            // cannot be shown.
            _isViewDistanceEnabled = !_isViewDistanceEnabled;
            _viewDistanceClippingManager.ShowClipping(_isViewDistanceEnabled);
        }

        public void ScaleUpDown(bool isScaleUp)
        {
            if (_viewDistanceClippingManager == null)
            {
                Debug.LogError("Missing the clipping manager");
                return;
            }

            // The clipping manager ignores both calls while its sphere is hidden.
            if (isScaleUp)
            {
                _viewDistanceClippingManager.ScaleUp();
                return;
            }
            _viewDistanceClippingManager.ScaleDown();
        }

        protected override void OnDestroy()
        {
            if (_platformProvider != null)
            {
                // Unsubscribed before base teardown, so a later platform change cannot reach this
                // destroyed mediator.
                _platformProvider.XrPlatformChanged -= PlatformProvider_XrPlatformChanged;
            }

            base.OnDestroy();
        }

    }
}
