/*
 * Service that spawns the shared app world under the host object, creates a sibling UI root, and
 * keeps the world aligned when the device platform changes. Initialize switches to the main
 * thread, builds both roots and reports success. It then waits until the platform provider exists
 * and is initialized before subscribing to its platform-change event and recording the current
 * remote device type. Named child roots of the world are found lazily and cached on first access.
 * On a platform change, the world is shifted vertically before the new device type is stored,
 * because the shift compares the old type with the new one.
 */
using System;
using System.Linq;
using Cysharp.Threading.Tasks;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Platform;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.Isar.Native;

using UnityEngine;
using UnityEngine.XR.ARFoundation;

using ARAnchor = UnityEngine.XR.ARFoundation.ARAnchor;
using CalriNia.VeldeLin.Utilities.ComponentUtils;

namespace CalriNia.Services.AppWorldService
{ 
    public class VeldeLinWorldService : BaseVeldeLinService, IVeldeLinWorldService
    {
        public AppWorld AppWorld { get; private set; }
        public Transform AppWorldTransform => AppWorld.transform;
        public Transform AppUi { get; private set; }
        public IsarDeviceType CurrentDeviceType { get; private set; }

        private GameObject _modelRoot;
        private GameObject _measurementRoot;
        private GameObject _annotationRoot;
        private GameObject _handCaptureRoot;
        private GameObject _multimediaRoot;

        /// <summary>
        /// Each root getter searches once and caches what it finds; a missing or destroyed object
        /// is searched for again on the next access. AppWorld must already exist, so these are
        /// usable only after Initialize has built it.
        /// </summary>
        public GameObject ModelRoot => _modelRoot != null ? _modelRoot : _modelRoot = GetAppWorldChildByName("Space Objects");
        public GameObject MeasurementRoot => _measurementRoot != null ? _measurementRoot : _measurementRoot = GetAppWorldChildByName("Measurements");
        public GameObject AnnotationRoot => _annotationRoot != null ? _annotationRoot : _annotationRoot = GetAppWorldChildByName("Annotations");
        public GameObject HandCaptureRoot => _handCaptureRoot != null ? _handCaptureRoot : _handCaptureRoot = GetAppWorldChildByName("Hand Captures");
        public GameObject MultimediaRoot => _multimediaRoot != null ? _multimediaRoot : _multimediaRoot = GetAppWorldChildByName("Multimedia");

        private readonly VeldeLinWorldServiceConfiguration _configuration;
        private ICalriNiaPlatformProvider _platformProvider;
         
        private CalnoDex _host => CalnoDex.Instance;

        public VeldeLinWorldService(BaseCalnoDexServiceConfiguration configurationProfile,
            Type appServiceInterfaceType)
            : base(configurationProfile, appServiceInterfaceType)
        {
            // The cast assumes the profile is the world service configuration; any other profile
            // type throws here.
            _configuration = (VeldeLinWorldServiceConfiguration) configurationProfile;
        }

        /// <summary>
        /// Returns the first match by exact name among the world and its descendants, skipping
        /// inactive objects, which GetComponentsInChildren excludes by default. Returns null when
        /// nothing matches.
        /// </summary>
        private GameObject GetAppWorldChildByName(string childName)
        {
            var transform = AppWorld.GetComponentsInChildren<Transform>().FirstOrDefault(c => c.gameObject.name == childName);
            return transform?.gameObject;
        }

        protected override async void Initialize()
        {
            // Object creation and transform changes below must run on Unity's main thread.
            await UniTask.SwitchToMainThread();

            InstantiateAppWorld();
            CreateAppUi();

            // Success is reported before the platform provider is ready, so CurrentDeviceType
            // still holds its default until the wait below ends.
            OnInitializationCompletedSuccessfully();

            // Polls once per Update. The property pattern also fails on null, so a missing service
            // keeps the wait going.
            await UniTask.WaitUntil(
                () => CalnoDex.GetService<ICalriNiaPlatformProvider>(null, true) is { IsInitialized: true }, PlayerLoopTiming.Update);

            _platformProvider = CalnoDex.GetService<ICalriNiaPlatformProvider>(null, true);

            // Re-adjust app world for different XR platforms
            _platformProvider.XrPlatformChanged += PlatformProvider_XrPlatformChanged;
            // Records the starting device so the first platform change has a previous type to
            // compare against.
            CurrentDeviceType = _platformProvider.MixedRealityPlatform.RemoteDeviceType;
        }

        private void PlatformProvider_XrPlatformChanged(object sender, ICalriNiaXRPlatform xrPlatform)
        {
            // The offset runs before CurrentDeviceType is overwritten, because it needs the
            // previous device type.
            ApplyPlatformDependedOffset(xrPlatform);
            CurrentDeviceType = xrPlatform.RemoteDeviceType;
        }

        private void InstantiateAppWorld()
        {
            Vector3 pos = _configuration.SpawnPositionOffset;
            Quaternion rot = Quaternion.identity;
            Transform parent = _host.transform;

            // Spawned at the configured offset with no rotation as a child of the host; name and
            // identifier are then set to the world id.
            AppWorld = UnityEngine.Object.Instantiate(_configuration.AppWorldPrefab, pos, rot, parent);
            AppWorld.name = AppWorld.APP_WORLD_ID;
            AppWorld.Identifier = AppWorld.APP_WORLD_ID;
        }

        private void CreateAppUi()
        {
            // The UI root is a new empty object parented without keeping its world position. It
            // gets its own AppWorld component so it carries the UI identifier.
            AppUi = (new GameObject(AppWorld.APP_UI_ID)).transform;
            AppUi.SetParent(_host.transform, false);
            AppUi.gameObject.AddComponent<AppWorld>().Identifier = AppWorld.APP_UI_ID;
        }

        /// <summary>
        /// Sets the position and rotation of the <see cref="AppWorldTransform"/> to the position and rotation of the reference transform
        /// </summary>
        /// <param name="referenceTransform">The anchor those values get copied from</param>
        public async void ApplyAppWorld(Transform referenceTransform)
        {
            // Only position and heading are copied. Flattening the reference's right vector onto
            // the horizontal plane means setting right turns the world about its vertical axis, so
            // it stays upright even when the reference is tilted.
            AppWorldTransform.position = referenceTransform.position;

            Vector3 projectedRightVector =
                Vector3.ProjectOnPlane(referenceTransform.right, Vector3.up);

            AppWorldTransform.right = projectedRightVector;


            // Reset Pulsing Indicator position to root of App World
            AppWorld.ResetIndicatorPosition();
        }

        private void ApplyPlatformDependedOffset(ICalriNiaXRPlatform xrPlatform)
        {
            IsarDeviceType remoteDevice = xrPlatform.RemoteDeviceType;

            // Moving from an Android or iOS tablet to HoloLens 2 lowers the world by 1.2 units.
            // Moving from HoloLens 2 to either tablet raises it by 1.2, so a round trip cancels
            // out. Every other transition, including tablet to tablet or the same device, leaves
            // the position unchanged.
            switch (remoteDevice)
            {
                case IsarDeviceType.IsarDeviceType_MixedReality_HoloLens2:
                    {
                        if (CurrentDeviceType == IsarDeviceType.IsarDeviceType_Tablet_Android ||
                            CurrentDeviceType == IsarDeviceType.IsarDeviceType_Tablet_IOS)
                        {
                            AppWorldTransform.position -= new Vector3(0.0f, 1.2f, 0.0f);
                        }

                        break;
                    }

                case IsarDeviceType.IsarDeviceType_Tablet_Android:
                    {
                        if (CurrentDeviceType == IsarDeviceType.IsarDeviceType_MixedReality_HoloLens2)
                        {
                            AppWorldTransform.position += new Vector3(0.0f, 1.2f, 0.0f);
                        }

                        break;
                    }

                case IsarDeviceType.IsarDeviceType_Tablet_IOS:
                    {
                        if (CurrentDeviceType == IsarDeviceType.IsarDeviceType_MixedReality_HoloLens2)
                        {
                            AppWorldTransform.position += new Vector3(0.0f, 1.2f, 0.0f);
                        }
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        private async void AttachAnchorAsync()
        {
            // DetachAnchorAsync is async void and cannot be awaited, so only the wait below
            // separates disabling the old anchor from enabling the new one.
            DetachAnchorAsync();

            await UniTask.WaitForEndOfFrame(AppWorld);

            // Obtains an ARAnchor through EnsureComponent. Turning off destroyOnRemoval keeps the
            // world object alive when AR Foundation removes the anchor.
            ARAnchor anchor = AppWorld.gameObject.EnsureComponent<ARAnchor>();
            anchor.enabled = true;
            anchor.destroyOnRemoval = false;
        }

        /// <summary>
        /// Only disables an existing anchor and leaves the component in place. Being async void,
        /// its trailing frame wait does not delay the caller.
        /// </summary>
        private async void DetachAnchorAsync()
        {
            ARAnchor anchor = AppWorld.gameObject.GetComponent<ARAnchor>();

            if (anchor)
            {
                anchor.enabled = false;
            }

            await UniTask.WaitForEndOfFrame(AppWorld);
        }
    }
}
