/*
 * Displays a camera frustum for a map locatable that carries a video stream. Init binds the
 * component to its owner and to the owner's cached stream-info and video-state values.
 * KillableStart then subscribes to property updates and to the owner's kill. It also starts jobs
 * that keep this transform on the owner's render anchor, and it starts a per-frame loop that gives
 * the FoV provider a distance in Unity units. OnPropertiesUpdated turns the video stream property
 * into camera tilt, field of view, aspect and visibility, and it republishes stream info when the
 * URL changes. OnOwnerKilled undoes this setup so the instance can be reused.
 */
using System;
using System.Threading;
using _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Jobs.Structs;
using _Absorber.Core.Network.MapLocatable;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Singleton;
using _Absorber.Core.Utility;
using _Absorber.Core.Utility.Enum;
using _Absorber.Infrastructure.Devices.Gimbal;
using _Absorber.Infrastructure.Extensions.Locations;
using _Absorber.Infrastructure.Jobs.Utils.JobWrappers;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using _Absorber.Infrastructure.Managers.Network.MapLocatable;
using _Absorber.Infrastructure.Managers.Network.Render;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;

namespace _Absorber.Infrastructure.MapLocatables.LocatableCamera
{
    /// <summary>
    /// Shows a camera frustum for a locatable that carries a video stream, follows the owner's
    /// render anchor, and keeps the projection distance in Unity units.
    /// </summary>
    [AbsLog]
    public class LocatableCameraVisualizer : MonoBehaviour, IKillableComponent
    {
        /// <summary>
        /// This distance is in real-world meters and is converted each frame by LocationMapService
        /// before being passed to the FoV provider.
        /// </summary>
        [SerializeField] private float maxCameraDistance = 250f;
        [SerializeField] private Camera referenceCamera;
        [SerializeField] private Transform cameraContainer;
        [SerializeField] private FoVCamDataProvider fovDataProvider;
        [SerializeField] private RenderLayerElement renderLayerElement;

        /// <summary>
        /// Set to true only when the owner has valid camera settings, and combined with the render
        /// layer status to decide whether the container is visible.
        /// </summary>
        private bool _defaultState;
        private UniversalMapLocatable? _owner;
        private CachedValue<NetworkVideoStreamInformation>? _streamInfo;
        private CachedValue<UnifiedVideoState>? _currentState;
        private MatchPositionJobWrapper? _positionJob;
        private MatchRotationJobWrapper? _rotationJob;
        /// <summary>
        /// Linked to destroyCancellationToken, so the distance loop stops when this object is
        /// destroyed or when the owner is killed.
        /// </summary>
        private CancellationTokenSource? _updateSource;

        /// <summary>
        /// True only once a non-empty stream URI has been cached for the owner.
        /// </summary>
        public bool HasData =>
            _streamInfo is { LastKnownValue: { VideoStreamUri: not (null or "") } };

        /// <summary>
        /// Must run before KillableStart, which does nothing without an owner. OnOwnerKilled drops
        /// the owner and the cached values, so a reused instance needs Init again.
        /// </summary>
        public void Init(UniversalMapLocatable owner)
        {
            _owner = owner;
            owner.RegisterMapLocatableComponent(this);
            _streamInfo = _owner!.GetOrCreateMapLocatableCachedValue<NetworkVideoStreamInformation>();
            _currentState = _owner.GetOrCreateMapLocatableCachedValue<UnifiedVideoState>();
            _currentState.OnValueChanged += OnVideoStateChanged;
        }

        void IKillableComponent.KillableStart()
        {
            if (_owner == null)
                return;

            _owner.LocatableProperties.OnPropertiesUpdated += OnPropertiesUpdated;
            _owner.OnKill += OnOwnerKilled;
            //Cancel and dispose incase we have restarted.
            _updateSource?.Cancel();
            _updateSource?.Dispose();
            _updateSource =
                CancellationTokenSource.CreateLinkedTokenSource(destroyCancellationToken);

            // The top anchor of the render model is preferred so the frustum sits on the model.
            // The render container is used when no model exists.
            var renderParent =
                _owner.RenderModel != null ? _owner.RenderModel!.TopAnchorPoint : _owner.RenderContainer.transform;

            // The position and rotation jobs copy renderParent onto this transform. The references
            // are kept so OnOwnerKilled can dispose them.
            _positionJob = new MatchPositionJobWrapper(this, new MatchPositionJobElement
            {
                mover = transform,
                setter = renderParent,
            });
            _rotationJob = new MatchRotationJobWrapper(this, new MatchRotationJobElement
            {
                parent = renderParent,
                child = transform,
            });

            fovDataProvider.SetOwner(_owner);
            renderLayerElement.onRenderStateChange += OnRenderStateChanged;
            // Runs once straight away so that properties set before the subscription still
            // configure the camera and its visibility.
            OnPropertiesUpdated();
            // Fire-and-forget: the loop runs until _updateSource is cancelled.
            UpdateProjectionDistance(_updateSource.Token).Forget();
        }

        private void OnPropertiesUpdated()
        {
            if (_owner != null &&
                _owner.LocatableProperties.TryGetValueOfProperty<MapLocatableVideoStreamProperty>(out var property)
                && property.CameraSettings is
                {
                    // The frustum is only shown when field of view and aspect ratio are positive
                    // and the camera is on; any other settings hide it.
                    FieldOfView: > 0, AspectRatio: > 0, isOn: true,
                } settings)
            {
                // Only tilt is applied here, as a pitch on the container. The heading in the
                // settings is not used by this method.
                cameraContainer.localRotation = Quaternion.Euler(settings.Tilt, 0, 0);
                referenceCamera.fieldOfView = settings.FieldOfView;
                referenceCamera.aspect = settings.AspectRatio;
                _defaultState = true;
                OnRenderStateChanged();
                // Skips republishing stream info when the URL is unchanged, which avoids redundant
                // cached value updates.
                if (_streamInfo == null || _streamInfo.LastKnownValue.VideoStreamUri == property.VideoUrl)
                    return;

                // The width is fixed at 800 and the height comes from the aspect ratio. For
                // example, an aspect of 1.7778 gives 800 / 1.7778 ≈ 450. A null URL becomes an
                // empty string, which HasData treats as no data.
                var streamInfo = new NetworkVideoStreamInformation
                {
                    VideoStreamUri = property.VideoUrl ?? "",
                    HorizontalResolution = 800,
                    VerticalResolution = 800 / settings.AspectRatio,
                };
                _owner.UpdateMapLocatableCachedValue(streamInfo);
            }
            else
            {
                // Missing or invalid settings hide the frustum but leave the cached stream info
                // unchanged.
                _defaultState = false;
                OnRenderStateChanged();
            }
        }

        private void OnOwnerKilled(IKillable owner)
        {
            // Restores camera defaults of 60° field of view and 16:9 aspect, so a pooled instance
            // starts clean for its next owner.
            _updateSource?.Cancel();
            _updateSource?.Dispose();
            _updateSource = null;
            cameraContainer.localRotation = Quaternion.identity;
            referenceCamera.fieldOfView = 60;
            referenceCamera.aspect = 16 / 9.0f;

            // Unsubscribing before nulling stops the old owner's video-state changes from reaching
            // this instance.
            if (_currentState != null)
            {
                _currentState.OnValueChanged -= OnVideoStateChanged;
                _currentState = null;
            }

            fovDataProvider.SetOwner(null);
            _streamInfo = null;
            _defaultState = false;
            _positionJob?.Dispose();
            _rotationJob?.Dispose();
            _positionJob = null;
            _rotationJob = null;
            // The properties handler can only be removed while _owner is still set, so this step
            // runs last before the owner reference is cleared.
            if (_owner == null)
                return;
            _owner.LocatableProperties.OnPropertiesUpdated -= OnPropertiesUpdated;
            _owner = null;
        }

        /// <summary>
        /// Builds a complete property and writes it to the owner's properties. The change then
        /// returns through OnPropertiesUpdated to update the frustum. Passing isOn false or a
        /// non-positive field of view hides the frustum.
        /// </summary>
        private void EditProperty(string url, float heading, float tilt, float fieldOfView, float aspectRatio,
            bool isOn)
        {
            if (_owner == null)
                return;
            var cameraSettings = new CameraFrustumSettings(heading, tilt, fieldOfView, aspectRatio, isOn);
            var newProperty = new MapLocatableVideoStreamProperty
            {
                VideoUrl = url,
                CameraSettings = cameraSettings
            };
            _owner.LocatableProperties.UpdateValueOfProperty(newProperty);
        }

        /// <summary>
        /// Null camera settings fail the pattern in OnPropertiesUpdated, which hides the frustum.
        /// The floor renderer is also cleared directly.
        /// </summary>
        private void ClearProperty()
        {
            if (_owner == null)
                return;
            var newProperty = new MapLocatableVideoStreamProperty
            {
                VideoUrl = null,
                CameraSettings = null
            };
            _owner.LocatableProperties.UpdateValueOfProperty(newProperty);
            fovDataProvider.ClearFloorRenderer();
        }

        /// <summary>
        /// The floor projection is drawn only in the Projection state. Every other state removes
        /// it.
        /// </summary>
        private void OnVideoStateChanged(UnifiedVideoState state)
        {
            if (state.state == UnifiedVideoStates.Projection)
                fovDataProvider.SetFloorRenderer();
            else
                fovDataProvider.ClearFloorRenderer();
        }

        private void OnRenderStateChanged()
        {
            // The container is only visible when the render layer allows it and valid camera
            // settings are present.
            cameraContainer.gameObject.SetActive(renderLayerElement.RenderStatus && _defaultState);
        }

        /// <summary>
        /// Runs until the token is cancelled, writing the converted distance once per frame.
        /// </summary>
        private async UniTask UpdateProjectionDistance(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                // Recomputed every frame because the conversion from real-world meters to Unity
                // meters changes with map zoom.
                var dist = MonoBehaviourSingleton<LocationMapService>.Instance.RealWorldMetersToUnityMeters(
                    maxCameraDistance);
                fovDataProvider.maxDistRealWorld = dist;
                // Cancellation makes NextFrame throw, and that exception ends the loop.
                await UniTask.NextFrame(token);
            }
        }

        #region Logger

        static ILogger Logger => _loggerLazy.Value;
        private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<LocatableCameraVisualizer>);

        //Call this on Load
        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Recreates the lazy logger only if it was already created, so a logger from an
            // earlier play session is not reused when domain reload is skipped.
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new(ZLog.GetLogger<LocatableCameraVisualizer>);
        }

        #endregion
    }
}
