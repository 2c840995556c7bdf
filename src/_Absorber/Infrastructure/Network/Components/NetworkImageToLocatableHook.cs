/*
 * Attaches a networked image panel to a map locatable "owner" and keeps the image's URL, scale,
 * header text and panorama rotation in step with that owner. The owner is replicated as a network
 * object reference; each change is handled a frame later, waits until the owner is fully built,
 * then enables position and rotation matching, subscribes to the owner's grab-end event and starts
 * a per-frame panorama rotation poller. On the server it also listens for the owner's property
 * updates and waits for the owner's first valid map location before fetching the image. The image
 * comes from one of two paths: an async URL builder, when one is set, or the owner's image URL
 * property otherwise. Despawn unhooks everything and the server resets the replicated values so
 * the next spawn starts with no owner.
 */
using System;
using System.Threading;
using _Absorber.Core.Events;
using _Absorber.Core.Events.Absorber;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Features.Sequence;
using _Absorber.Core.Maps.Locatable;
using _Absorber.Core.Maps.Locatable.LocatableUtils;
using _Absorber.Core.Network.MapLocatable;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Network.Utils;
using _Absorber.Core.Singleton;
using _Absorber.Core.Testing;
using _Absorber.Infrastructure.Managers.MapLocatables;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Match;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using Unity.Netcode;
using UnityEngine;
using EventType = _Absorber.Core.Events.EventType;

namespace _Absorber.Infrastructure.Network.Components
{
    [AbsLogAttribute]
    public class NetworkImageToLocatableHook : SerializedNetworkBehaviour
    {
        /// <summary>
        /// Offset passed to matchPosition together with the owner's top anchor point, so by default
        /// the image sits half a unit above that anchor.
        /// </summary>
        [SerializeField] private Vector3 imageOffset = Vector3.up * 0.5f;
        /// <summary>
        /// Uniform scale factor for all three axes; on the image paths the x axis is further
        /// multiplied by the image aspect ratio.
        /// </summary>
        [SerializeField] private float scaleMultiplier = 1f;
        [SerializeField] private NetworkImageContainer targetContainer;
        [SerializeField] private MatchPosition matchPosition;
        [SerializeField] private MatchRotation matchRotation;
        [SerializeField] private Transform imageTransform;

        /// <summary>
        /// Optional logo, shown or hidden to follow the replicated _showLogo flag.
        /// </summary>
        [SerializeField] [CanBeNull] private SpriteRenderer overrideLogo;

        /// <summary>
        /// Optional; when null the rotation poller exits at once, and despawn clears the panorama
        /// only if one is set.
        /// </summary>
        [SerializeField] [CanBeNull] private IPanoramaProcessor panoProcessor;
        /// <summary>
        /// Owner handed to SetOwner before this object was spawned; the server copies it into
        /// _ownerRef during spawn and despawn clears it.
        /// </summary>
        [CanBeNull] private NetworkObjectReference? _ownerRefPreSpawn;


        /// <summary>
        /// Replicated owner; a NetworkObjectId of 0 is treated as having no owner.
        /// </summary>
        private readonly NetworkAbsVariable<NetworkObjectReference> _ownerRef = new();
        private readonly NetworkAbsVariable<bool> _showLogo = new(false);
        /// <summary>
        /// Image yaw in degrees, written on the server and read by the poller to take the
        /// container's yaw back out of the panorama rotation.
        /// </summary>
        private readonly NetworkAbsVariable<float> _imageAzimuth = new(0f);
        private const int PollingDelayFrames = 1;
        /// <summary>
        /// Width for a height of 1 at roughly 16:9; a reported aspect ratio of exactly 2 is
        /// replaced by this value.
        /// </summary>
        private const float DefaultImageWidth = 1.77778f;
        /// <summary>
        /// Drives the current rotation poller; cancelled and replaced on each owner setup so the
        /// earlier poller stops at its next cancellation check.
        /// </summary>
        private CancellationTokenSource _ownerSource = new();
        private IMapLocatableImageUrlBuilder _urlBuilder;
        private UniversalMapLocatable _owner;

        /// <summary>
        /// Last URL pushed on the builder path, used to skip re-sending an unchanged URL; reset to
        /// null at spawn so the first fetch always sends.
        /// </summary>
        private string _currentUrl;

        // Lazy per-class logger + cache invalidation support
        private static Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new(() => ZLog.GetLogger<NetworkImageToLocatableHook>());

        public NetworkImageContainer TargetImageContainer => targetContainer;

        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// Runs at the start of each play session; static fields can survive between editor play
        /// sessions, so an already-created logger is dropped and fetched again on next use.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<Microsoft.Extensions.Logging.ILogger>(() => ZLog.GetLogger<NetworkImageToLocatableHook>());
            }
        }

        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();
            // Uniform scale until aspect-ratio metadata arrives; despawn leaves the x axis at
            // DefaultImageWidth, and this line squares it again.
            imageTransform.localScale = scaleMultiplier * Vector3.one;

            // Applies an owner buffered before spawn; only the server writes it.
            if (IsServer && _ownerRefPreSpawn.HasValue)
            {
                _ownerRef.Value = _ownerRefPreSpawn.Value;
            }

            // Subscribe to ownership change
            _ownerRef.OnValueChanged += OnOwnerChanged;
            _showLogo.OnValueChanged += OnLogoStateChanged;

            // Matching stays off until OnOwnerChangedAsync has a fully built owner to follow.
            matchPosition.enabled = false;
            matchRotation.enabled = false;

            _currentUrl = null;

            // Set up right away in case there is already an owner
            var currentOwner = _ownerRef.Value;
            if (currentOwner.NetworkObjectId != 0ul)
            {
                var defaultNetworkObject = new NetworkObjectReference();
                OnOwnerChanged(defaultNetworkObject, _ownerRef.Value);
            }

            // Applies the logo state already present at spawn for the same reason.
            OnLogoStateChanged(false, _showLogo.Value);
        }

        private void OnLogoStateChanged(bool previous, bool newValue)
        {
            if (overrideLogo != null)
            {
                overrideLogo.gameObject.SetActive(newValue);
            }
        }

        public override void OnNetworkDespawn()
        {
            base.OnNetworkDespawn();

            // Cleared so that, unless SetUrlBuilder is called again, the next spawn uses the
            // property path.
            _urlBuilder = null;

            _ownerRef.OnValueChanged -= OnOwnerChanged;
            _showLogo.OnValueChanged -= OnLogoStateChanged;

            // Server-only reset so a later spawn of this object does not inherit the previous
            // owner, logo or azimuth.
            if (IsServer)
            {
                _ownerRef.Value = default;
                _showLogo.Value = false;
                _imageAzimuth.Value = 0f;
            }

            if (_owner != null)
            {
                _owner.EventHandler.UnsubscribeToEvent(EventType.GrabEnd, OnGrabEnd);
                _owner = null;
            }

            matchPosition.enabled = false;
            matchRotation.enabled = false;
            _ownerRefPreSpawn = null;
            // Restores the default shape; with scaleMultiplier 1 this is (1.77778, 1, 1).
            imageTransform.localScale = new Vector3(scaleMultiplier * DefaultImageWidth, scaleMultiplier, scaleMultiplier);
            imageTransform.localRotation = Quaternion.identity;
            panoProcessor?.ClearPano();
        }

        /// <summary>
        /// Server-side: polls each Update until the owner's coordinates are no longer default
        /// (altitude ignored), then fetches the image once.
        /// </summary>
        private async UniTaskVoid AwaitFirstValidLocation(CancellationToken token)
        {
            if (_owner == null)
            {
                return;
            }

            // Wait until the owner has a valid location
            await UniTask.WaitUntil(
                () => !_owner.MapCoords.IsDefaultNoAlt(),
                PlayerLoopTiming.Update, token
            );

            if (token.IsCancellationRequested)
            {
                return;
            }

            // Fetch the image now that first valid location is known
            GetImage();
        }


        /// <summary>
        /// Selecting a builder switches GetImage to the builder path; the server hides the logo,
        /// which only the property path turns on.
        /// </summary>
        public void SetUrlBuilder(IMapLocatableImageUrlBuilder imageUrlBuilder)
        {
            _urlBuilder = imageUrlBuilder;
            if (!IsServer)
            {
                return;
            }

            _showLogo.Value = false;
        }

        /// <summary>
        /// Does nothing until an owner exists and its coordinates are set; called on first valid
        /// location and after each local grab end, through the server RPC.
        /// </summary>
        public void GetImage()
        {
            if (_owner == null)
            {
                return;
            }

            if (_owner.MapCoords.IsDefault())
            {
                return;
            }

            // GPU rendering path
            if (_urlBuilder != null)
            {
                var newUrl = _urlBuilder.GetUrlForMapLocatableImage(_owner);
                // Avoids reloading the container when the builder returns the same URL as last
                // time.
                if (newUrl != _currentUrl)
                {
                    _currentUrl = newUrl;
                    targetContainer.SetImageUrl(newUrl);
                }

                // Metadata is refreshed on every call, even when the URL did not change.
                UpdateImageMetadata(despawnCancellationToken).Forget();
            }
            // Legacy path: read metadata from the MapLocatableImageUrlProperty.
            else
            {
                // Computes the image scale and orientation from metadata
                OnPropertiesUpdated_ServerOnly();
            }
        }

        /// <summary>
        /// Fetches the image's location, then its aspect ratio, then its header text from the
        /// builder, in that order; the location is pushed to LocationMapService before the aspect
        /// ratio is read.
        /// </summary>
        private async UniTaskVoid UpdateImageMetadata(CancellationToken token)
        {
            if (_urlBuilder == null || _owner == null)
            {
                return;
            }

            var loc = await _urlBuilder.GetLocationForMapLocatableImage(_owner).AttachExternalCancellation(token);
            if (token.IsCancellationRequested)
            {
                return;
            }

            // A missing or default location ends the update before scale or header text are
            // touched.
            if (loc is null || loc.IsDefault())
            {
                return;
            }

            MonoBehaviourSingleton<LocationMapService>.Instance.UpdateLocation(_owner, (NetworkLocation)loc);

            var maybeAspectRatio = await _urlBuilder.GetImageAspectRatioFromMetadata(_owner);
            if (maybeAspectRatio.HasValue && maybeAspectRatio > 0)
            {
                // Example: a ratio of 2 becomes 1.77778, giving scale (1.77778, 1, 1) at
                // multiplier 1; a ratio of 1.5 is kept, giving (1.5, 1, 1).
                var aspectRatio = maybeAspectRatio switch
                {
                    2 => DefaultImageWidth,
                    _ => maybeAspectRatio.Value
                };
                imageTransform.localScale = new Vector3(scaleMultiplier * aspectRatio, scaleMultiplier, scaleMultiplier);
            }

            var imageHeaderText = await _urlBuilder.GetImageHeaderTextForMapLocatableImage(_owner);
            targetContainer.SetImageExtraText(imageHeaderText);
        }

        /// <summary>
        /// Destroys the owning locatable through the manager, not this component.
        /// </summary>
        public void KillImage()
        {
            if (_owner != null)
            {
                MonoBehaviourSingleton<MapLocatableManager>.Instance.DestroyMapLocatable(_owner);
            }
        }

        /// <summary>
        /// Before spawn the owner is buffered in _ownerRefPreSpawn; after spawn it is written to
        /// the replicated reference, which raises OnOwnerChanged.
        /// </summary>
        public void SetOwner(NetworkObject owner)
        {
            if (!IsSpawned)
            {
                _ownerRefPreSpawn = owner;
                return;
            }

            _ownerRef.Value = owner;
        }

        /// <summary>
        /// Resolves from the replicated reference rather than _owner, so it can return a locatable
        /// whose setup has not finished; null when not spawned, the reference does not resolve, or
        /// the object has no UniversalMapLocatable.
        /// </summary>
        [CanBeNull]
        public UniversalMapLocatable GetOwner()
        {
            if (IsSpawned)
            {
                if (_ownerRef.Value.TryGet(out var ownerNetObject))
                {
                    if (ownerNetObject.TryGetComponent(out UniversalMapLocatable ml))
                    {
                        return ml;
                    }
                }
            }

            return null;
        }

        #region Async Owner Setup

        private void OnOwnerChanged(NetworkObjectReference prev, NetworkObjectReference newOwner)
        {
            Logger.Trace(this, $"Invoking OnOwnerChange for {newOwner.NetworkObjectId}");
            // Kick off async setup
            OnOwnerChangedAsync(newOwner, despawnCancellationToken).Forget();
        }

        /// <summary>
        /// Waits one frame before resolving the reference; if it does not resolve or lacks a
        /// UniversalMapLocatable, nothing changes and _owner keeps its earlier value.
        /// </summary>
        private async UniTaskVoid OnOwnerChangedAsync(NetworkObjectReference newOwner, CancellationToken token)
        {
            await UniTask.NextFrame(token);

            if (newOwner.TryGet(out var ownerNetObject))
            {
                if (!ownerNetObject.TryGetComponent(out UniversalMapLocatable owner))
                {
                    return;
                }

                // Visual anchors and the render container are used below, so setup waits until the
                // owner reports it is fully built.
                if (!owner.IsFullyBuilt)
                {
                    Logger.Trace(this, $"Waiting owner fully built");
                    await UniTask.WaitUntil(() => owner.IsFullyBuilt, PlayerLoopTiming.Update, token);
                    Logger.Trace(this, $"Owner fully built: Token is {token.IsCancellationRequested}");
                }

                if (token.IsCancellationRequested)
                {
                    return;
                }

                _owner = owner;

                // Visuals
                matchPosition.SetTarget(_owner.RenderModel.TopAnchorPoint.transform, imageOffset);
                matchPosition.enabled = true;

                matchRotation.RotationTarget = _owner.RenderContainer.transform;
                matchRotation.enabled = true;

                // Event bindings
                _owner.EventHandler.SubscribeToEvent(EventType.GrabEnd, OnGrabEnd);

                // Cancel any previous poller and start a new one for the new owner
                if (!_ownerSource.IsCancellationRequested)
                {
                    _ownerSource.Cancel();
                }

                // Linked to the despawn token, so despawning also stops the new poller.
                _ownerSource = CancellationTokenSource.CreateLinkedTokenSource(token);
                PollRotationUpdates(_ownerSource.Token).Forget();

                if (IsServer)
                {
                    PostSpawnSetup_ServerOnly(despawnCancellationToken);
                }
            }
        }

        /// <summary>
        /// Hooks the property-path handler to the owner's property updates and starts waiting for
        /// the first valid location.
        /// </summary>
        private void PostSpawnSetup_ServerOnly(CancellationToken token = default)
        {
            if (_owner is null)
            {
                return;
            }

            _owner.LocatableProperties.OnPropertiesUpdated += OnPropertiesUpdated_ServerOnly;
            AwaitFirstValidLocation(token).Forget();
        }

        /// <summary>
        /// Events that came over the network are ignored; a local grab end asks the server to
        /// refresh the image.
        /// </summary>
        private void OnGrabEnd(AbsorberEventData eventData)
        {
            if (eventData.IsNetworkEvent)
            {
                return;
            }

            OnGrabEndServerRpc();
        }

        /// <summary>
        /// Any client may call it; DeferLocal delays a local invocation on the server instead of
        /// running it inline.
        /// </summary>
        [Rpc(SendTo.Server, RequireOwnership = false, DeferLocal = true)]
        private void OnGrabEndServerRpc()
        {
            GetImage();
        }

        /// <summary>
        /// Each frame, feeds the panorama processor the image's rotation with the image azimuth
        /// removed; skipped entirely when headless.
        /// </summary>
        private async UniTaskVoid PollRotationUpdates(CancellationToken token)
        {
            if (panoProcessor == null)
            {
                return;
            }

            if (PlatformUtils.IsRunningHeadless)
            {
                return;
            }
            
            // Wait a little bit for rendering to finish	
            await UniTask.DelayFrame(PollingDelayFrames, PlayerLoopTiming.Update, token);

            // Run until cancellation or owner destroyed
            while (!token.IsCancellationRequested && _owner != null)
            {
                var containerRotation = Quaternion.Euler(0, _imageAzimuth.Value, 0);
                // Example: azimuth 90 with the container at yaw 90 (as UpdateImageAzimuth sets it)
                // and the image at identity gives identity, so the panorama is not turned twice.
                var result = Quaternion.Inverse(containerRotation) * _owner.RenderContainer.transform.localRotation * imageTransform.localRotation;
                panoProcessor.SetPanoRotation(result);
                await UniTask.DelayFrame(PollingDelayFrames, PlayerLoopTiming.Update, token);
            }
        }

        #endregion

        /// <summary>
        /// Server-only: stores the azimuth for the poller and turns the owner's render container to
        /// the same yaw.
        /// </summary>
        public void UpdateImageAzimuth(float newAzimuth)
        {
            if (!IsServer)
            {
                return;
            }

            // Uses Unity's overloaded bool test, which also treats a destroyed owner as missing.
            if (!_owner)
            {
                return;
            }

            _imageAzimuth.Value = newAzimuth;
            _owner.RenderContainer.transform.localRotation = Quaternion.Euler(0, newAzimuth, 0);
        }

        #region Server-Side: Owner Property Updates

        /// <summary>
        /// Property path: takes URL, heading and aspect ratio from the owner's
        /// MapLocatableImageUrlProperty; returns at once when a URL builder is set.
        /// </summary>
        private void OnPropertiesUpdated_ServerOnly()
        {
            if (_owner is null)
            {
                return;
            }
            
            // If we have a builder, it means we're using the GPU path, so we're done
            if (_urlBuilder != null)
            {
                return;
            }

            // Legacy path
            // Use the properties from the locatable
            if (!_owner.LocatableProperties.TryGetValueOfProperty<MapLocatableImageUrlProperty>(out var imageUrlProperty))
            {
                return;
            }
            if (imageUrlProperty == null)
            {
                return;
            }

            // A missing or zero heading gives no yaw; otherwise the heading becomes a yaw, so -90
            // reads back as 270 through eulerAngles.
            var deltaRotation = imageUrlProperty.ImageHeading == null || imageUrlProperty.ImageHeading.Value == 0
                ? Quaternion.identity
                : Quaternion.Euler(0, imageUrlProperty.ImageHeading.Value, 0);

            _imageAzimuth.Value = deltaRotation.eulerAngles.y;

            // A null URL leaves the current image in place; this path does not compare against
            // _currentUrl.
            if (imageUrlProperty.ImageUrl is { } newUrl)
            {
                targetContainer.SetImageUrl(newUrl);
            }
            
            // Here we set the aspect of the image
            var maybeAspectRatio = imageUrlProperty.AspectRatio;
            // Same aspect rules as the builder path: 2 becomes DefaultImageWidth, and zero or
            // negative leaves the current scale.
            if (maybeAspectRatio > 0)
            {
                if (maybeAspectRatio == 2)
                {
                    maybeAspectRatio = DefaultImageWidth;
                }

                imageTransform.localScale = new Vector3(maybeAspectRatio * scaleMultiplier, scaleMultiplier, scaleMultiplier);
            }

            // The logo is shown only once property data has been applied; SetUrlBuilder hides it
            // again.
            if (IsServer)
            {
                _showLogo.Value = true;
            }
        }

        #endregion
    }
}
