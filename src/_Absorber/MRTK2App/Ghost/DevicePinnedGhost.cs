/*
 * A draggable copy ("ghost") of a device lets the user pick a target on the map. When the drag is
 * released, the ghost either shows one of three yes/no popups or sends a land or location request
 * straight to the owning UnityDevice. Start gives all ghost renderers one copied material. Once
 * the owner's addressable content has loaded, it registers the ghost with LocationMapService,
 * subscribes to pip events and restores any saved ghost location. While a target is pending, the
 * FadeAsApproach coroutine runs on DeviceManager. It fades the ghost as the device nears it and
 * resets the ghost on arrival. Location authority is CLIENT_ONLY during a drag and
 * SERVER_AND_CLIENT_ONLY after release, and _lastValidLocation holds the last accepted target,
 * with negativeInfinity meaning none.
 */
using System.Collections;
using System.Collections.Generic;
using _Absorber.Core.Devices.Ghost;
using _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Core.Events.Absorber;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Popup;
using _Absorber.Core.Popup.Abstract;
using _Absorber.Core.Singleton;
using _Absorber.Core.Utility.Enum.Location;
using _Absorber.Core.Utility.Enum.PositionStrategy;
using _Absorber.Infrastructure.AbsorberApp.Model;
using _Absorber.Infrastructure.AddressableLoader;
using _Absorber.Infrastructure.Managers.Device;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.SensorState;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Pip;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Unity;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Request;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Maps.Extensions;
using _Absorber.Infrastructure.Popup;
using _Absorber.App.Devices.DeviceLink;
using Cysharp.Threading.Tasks;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using UnityEngine.Events;
using EventType = _Absorber.Core.Events.EventType;

namespace _Absorber.MRTK2App.Ghost
{
    /// <summary>
    /// The map locatable is the ghost itself, positioned through ghostRenderer's transform, while
    /// deviceRenderer shows where the real device is.
    /// </summary>
    public class DevicePinnedGhost : MapLocatable, IDeviceGhost
    {
        [SerializeField] private GameObject ghostRenderer;

        [SerializeField] private Vector3 _menuOffset = new Vector3(0f, 0.125f, 0f);
        [SerializeField] private GameObject boundingBoxPrefab;
        /// <summary>
        /// Fade range in metres between ghost and device. At 0.5 or more the ghost is fully opaque,
        /// and at 0.05 or less it counts as arrived.
        /// </summary>
        [SerializeField] private float fadeStartDistance = 0.5f;
        [SerializeField] private float fadeEndDistance = 0.05f;

        [SerializeField] private GameObject deviceRenderer;

        [SerializeField] private Material ghostMaterial;
        [SerializeField] private Material materialHover;
        [SerializeField] private Material materialGrab;

        /// <summary>
        /// A released ghost whose relative altitude is at or below this value is treated as a
        /// landing target, not a flight target.
        /// </summary>
        [SerializeField] private float landingHeight = 10f;
        [SerializeField] private List<Renderer> otherGhostRenderers = new List<Renderer>();
        /// <summary>
        /// Start appends every CanvasGroup under ghostRenderer to this list, so SetAlpha fades UI
        /// along with meshes.
        /// </summary>
        [SerializeField] private List<CanvasGroup> canvasGroups = new List<CanvasGroup>();

        private Transform ghostLocationTransform;
        private UnityDevice _owner;
        private GameObject _boundedBox;
        private ObjectManipulator _deviceManipulator;
        private Coroutine _activeRoutine;
        private static readonly int Alpha = Shader.PropertyToID("_Alpha");
        /// <summary>
        /// One copy of ghostMaterial is shared by all ghost renderers, so a single SetFloat fades
        /// them together without touching the ghostMaterial asset.
        /// </summary>
        private Material _sharedMat;
        private MeshRenderer _boxRenderer;
        private RepresentationPip _pip;
        private DeviceSensorStateMessageReceiver _sensorState;
        private DeviceLinkVisualController _connectionLine;
        /// <summary>
        /// Kept as fields so OnDestroy can unsubscribe the same delegate instances that Start
        /// subscribed.
        /// </summary>
        private UnityAction<AbsorberEventData> _onPipActivate;
        private UnityAction<AbsorberEventData> _onPipDeactivate;
        private AbsorberEventHandler _eventHandler;

        /// <summary>
        /// Sentinel for "no accepted target". IsLastLocationValid compares against it, so assign it
        /// only to clear the target.
        /// </summary>
        private Vector3 _lastValidLocation = Vector3.negativeInfinity;

        private IPopupData _takeoffData;
        private IPopupData _goToData;
        private IPopupData _landData;

        public GameObject GhostRenderer
        {
            get => ghostRenderer;
            set => ghostRenderer = value;
        }

        public bool IsLastLocationValid => !_lastValidLocation.Equals(Vector3.negativeInfinity);

        public GameObject DeviceRenderer
        {
            get => deviceRenderer;
            set => deviceRenderer = value;
        }

        public Material GhostMaterial
        {
            get => ghostMaterial;
            set => ghostMaterial = value;
        }

        /// <summary>
        /// When true, EndGhostDrag asks for confirmation through a popup instead of sending a
        /// request at once.
        /// </summary>
        public bool HasConfirmMenu { get; set; }

        /// <summary>
        /// The three popups are built once. Ok runs the matching action, and Cancel runs
        /// ResetGhost, which snaps the ghost back to its last accepted target.
        /// </summary>
        public override void Awake()
        {
            base.Awake();
            _takeoffData = new MessagePopup().SetContent("Takeoff?").PerformOnOk(TakeoffDrone)
                .PerformOnCancel(ResetGhost).SetYesNoButtons();
            _goToData = new MessagePopup().SetContent("Go to?").PerformOnOk(MoveToLocation)
                .PerformOnCancel(ResetGhost).SetYesNoButtons();
            _landData = new MessagePopup().SetContent("Land?").PerformOnOk(LandDrone).PerformOnCancel(ResetGhost)
                .SetYesNoButtons();
            _connectionLine = GetComponentInChildren<DeviceLinkVisualController>();
        }

        /// <summary>
        /// async void: Unity calls this and resumes it after the content loader finishes, so
        /// Awake's fields are set but pip, sensor state and registration arrive later.
        /// </summary>
        public async void Start()
        {
            var uiLayer = LayerMask.GetMask("UI");
            var renderers = ghostRenderer.GetComponentsInChildren<Renderer>();
            _sharedMat = new Material(ghostMaterial);
            foreach (var r in renderers)
            {
                // Renderers on the UI layer keep their own materials. For example, a renderer on
                // layer 5 gives 1 << 5 = 32, which matches the UI mask bit and is skipped.
                if ((uiLayer & (1 << r.gameObject.layer)) != 0) continue;
                var mats = r.sharedMaterials;
                for (int i = 0; i < mats.Length; i++)
                {
                    // Every material slot is replaced, not just the first.
                    mats[i] = _sharedMat;
                }

                r.sharedMaterials = mats;
            }

            foreach (var r in ghostRenderer.GetComponentsInChildren<MixedRealityLineRenderer>())
            {
                if ((uiLayer & (1 << r.gameObject.layer)) != 0) continue;
                r.LineMaterial = _sharedMat;
            }

            foreach (var c in ghostRenderer.GetComponentsInChildren<CanvasGroup>())
            {
                canvasGroups.Add(c);
            }

            // The ghost stays hidden until there is a target to show.
            ghostRenderer.SetActive(false);
            _connectionLine.gameObject.SetActive(false);

            _deviceManipulator = deviceRenderer.GetComponentInChildren<ObjectManipulator>();
            _owner = GetComponentInParent<UnityDevice>();
            var contentLoader = _owner.gameObject.GetComponentInChildren<AddressableContentLoader>();
            // Without a loader, Start stops here. There is no registration, pip, sensor state,
            // event subscription or bounding box, and ghostLocationTransform stays null, so
            // LateUpdate does nothing.
            if (contentLoader == null) return;
            // Polled once per Update until the owner's addressable content reports loaded.
            await UniTask.WaitUntil(() => contentLoader.IsLoaded, PlayerLoopTiming.Update);
            _pip = _owner.GetComponentInChildren<RepresentationPip>();
            _sensorState = _owner.GetComponentInChildren<DeviceSensorStateMessageReceiver>();
            LocationMapService.Instance.RegisterLocatable(this, _owner.MapCoords,
                LocationAuthority.SERVER_AND_CLIENT_ONLY, ghostRenderer.transform,
                PositioningStrategies.LAT_LONG_ALTITUDE);
            // While the optical pip is active, the whole ghost object is hidden, and it is shown
            // again when the pip deactivates.
            _onPipActivate = a => { this.gameObject.SetActive(false); };
            _onPipDeactivate = a => { this.gameObject.SetActive(true); };
            _eventHandler = GetComponentInParent<AbsorberEventHandler>();
            _eventHandler.SubscribeToEvent(EventType.OPTICAL_PIP_ACTIVATE, _onPipActivate);
            _eventHandler.SubscribeToEvent(EventType.OPTICAL_PIP_DEACTIVATE, _onPipDeactivate);

            // A ghost location saved on the device data is restored, shown and faded as if the
            // drag had just been confirmed.
            if (_owner.DeviceData.GhostLocation != null)
            {
                MapCoords = _owner.DeviceData.GhostLocation;
                LocationMapService.Instance.SetLocatableAuthority(this, ghostRenderer.transform,
                    LocationAuthority.SERVER_AND_CLIENT_ONLY, true);
                ghostRenderer.SetActive(true);
                _connectionLine.gameObject.SetActive(true);
                _activeRoutine = DeviceManager.Instance.StartCoroutine(FadeAsApproach());
            }

            // Used by LateUpdate to test whether the ghost is inside the active map's bounds.
            ghostLocationTransform = LocationMapService.Instance.GetLocatableWGSTransform(this);

            InitBoundingBox();
        }

        /// <summary>
        /// The fade coroutine runs on DeviceManager, not on this object, so it must be stopped
        /// here. The manager may already be destroyed, hence the check.
        /// </summary>
        public override void OnDestroy()
        {
            if (_activeRoutine != null)
            {
                var deviceManager = DeviceManager.Instance;
                if (deviceManager)
                    deviceManager.StopCoroutine(_activeRoutine);
            }
            LocationMapService.Instance.UnregisterLocatable(this);
            if (_onPipActivate != null)
                _eventHandler?.UnsubscribeToEvent(EventType.OPTICAL_PIP_ACTIVATE,
                    _onPipActivate);
            if (_onPipDeactivate != null)
                _eventHandler?.UnsubscribeToEvent(EventType.OPTICAL_PIP_DEACTIVATE,
                    _onPipDeactivate);
        }

        /// <summary>
        /// Does nothing when the map is invalid or the ghost is in bounds.
        /// </summary>
        public void LateUpdate()
        {
            if (!ghostLocationTransform) return;
            if (ActiveMap.IsInvalid || ActiveMap.Current.IsInBounds(ghostLocationTransform?.position ?? Vector3.zero))
                return;

            if (_activeRoutine == null) return;

            // The ghost is hidden whenever it lies outside the active map bounds while a fade
            // routine is running.
            _sharedMat.SetFloat(Alpha, 0f);
            ghostRenderer.SetActive(false);
            _connectionLine.gameObject.SetActive(false);
        }

        /// <summary>
        /// Ignored while the pip is active. The ghost starts on top of the device, and the device's
        /// manipulator is redirected so dragging moves the ghost instead of the device.
        /// </summary>
        public void EnableGhost()
        {
            if (_pip && _pip.IsPipActive) return;
            ghostRenderer.transform.position = deviceRenderer.transform.position;
            ghostRenderer.SetActive(true);
            _connectionLine.gameObject.SetActive(true);
            _deviceManipulator.HostTransform = ghostRenderer.transform;
            SwitchToGrabMaterial(null);
            StartGhostDrag();
        }

        /// <summary>
        /// Stopping the fade keeps it from hiding or resetting the ghost mid-drag. CLIENT_ONLY
        /// authority keeps the local drag position from being overwritten.
        /// </summary>
        public void StartGhostDrag()
        {
            if (_activeRoutine != null)
            {
                DeviceManager.Instance.StopCoroutine(_activeRoutine);
                _activeRoutine = null;
            }

            ActivateConfirmationMenu(false);
            LocationMapService.Instance.SetLocatableAuthority(this, ghostRenderer.transform,
                LocationAuthority.CLIENT_ONLY, true);
            SetAlpha(1f);
        }

        public void EndGhostDrag()
        {
            // Re-enables the device manipulator before the release is handled.
            _deviceManipulator.enabled = true;
            LocationMapService.Instance.SetLocatableAuthority(this, ghostRenderer.transform,
                LocationAuthority.SERVER_AND_CLIENT_ONLY, true);
            var altitude = MapCoords.RelativeAltitude;
            //move it up to deal with half-submerged boats
            if (altitude < 0f)
            {
                var newCoord = MapCoords;
                newCoord.RelativeAltitude -= altitude;
                newCoord.Altitude -= altitude;
                MapCoords = newCoord;
            }

            // Each popup branch returns. The fade, the request and the saved location are then
            // left to the popup's Ok action. With landingHeight 10, a relative altitude of 4 shows
            // the land popup. At 50, the go-to popup appears if there is no sensor receiver or the
            // state is Active or Unknown, and the takeoff popup appears if the state is Standby.
            // Any other state falls through to an immediate send.
            if (HasConfirmMenu)
            {
                ActivateConfirmationMenu(true);
                if (MapCoords.RelativeAltitude <= landingHeight)
                {
                    _landData.Show();
                    return;
                }
                else if (!_sensorState)
                {
                    _goToData.Show();
                    return;
                }
                else if (_sensorState.SensorState is State.Standby)
                {
                    _takeoffData.Show();
                    return;
                }
                else if (_sensorState.SensorState is State.Active or State.Unknown)
                {
                    _goToData.Show();
                    return;
                }
            }

            // Reached without a confirm menu, or from a sensor state that no popup branch handles.
            if (_activeRoutine == null)
            {
                _activeRoutine = DeviceManager.Instance.StartCoroutine(FadeAsApproach());
            }

            if (MapCoords.RelativeAltitude <= landingHeight)
            {
                _owner.SendLandRequest(MapCoords, false);
            }
            else
            {
                _owner.SendLocationRequest(this);
            }

            // The world position becomes the new accepted target, and MapCoords is saved so Start
            // can restore it.
            _lastValidLocation = ghostRenderer.transform.position;
            _owner.DeviceData.GhostLocation = MapCoords;
        }

        public void ResetGhost()
        {
            ResetGhost(false);
        }

        /// <summary>
        /// A full reset stops the fade, hides the ghost and forgets the target. Otherwise the ghost
        /// snaps back to its last accepted target, or to the world origin if there is none, and the
        /// fade routine is matched to that: stopped and hidden with no target, restarted and shown
        /// if a target exists but nothing is fading.
        /// </summary>
        public void ResetGhost(bool fullReset = false)
        {
            ActivateConfirmationMenu(false);
            if (fullReset)
            {
                if (_activeRoutine != null)
                    DeviceManager.Instance.StopCoroutine(_activeRoutine);
                SetAlpha(0f);
                _lastValidLocation = Vector3.negativeInfinity;
            }
            else
            {
                LocationMapService.Instance.SetLocatableAuthority(this, ghostRenderer.transform,
                    LocationAuthority.AUTHORITY_CAN_WRITE, true);
                ghostRenderer.transform.position = IsLastLocationValid ? _lastValidLocation : Vector3.zero;
                if (!IsLastLocationValid && _activeRoutine != null)
                {
                    DeviceManager.Instance.StopCoroutine(_activeRoutine);
                    _activeRoutine = null;
                    SetAlpha(0f);
                }
                else if (IsLastLocationValid && _activeRoutine == null)
                {
                    _activeRoutine = DeviceManager.Instance.StartCoroutine(FadeAsApproach());
                    SetAlpha(1f);
                }
            }

            // Final visibility follows whether an accepted target exists.
            ghostRenderer.SetActive(IsLastLocationValid);
            _connectionLine.gameObject.SetActive(IsLastLocationValid);
        }

        /// <summary>
        /// Waits for the map to finish loading, plus one frame, before measuring. With the default
        /// range of 0.5 to 0.05, a distance of 0.275 gives (0.275 - 0.05) / 0.45 = 0.5 alpha, and
        /// distances above 0.5 clamp to 1.
        /// </summary>
        private IEnumerator FadeAsApproach()
        {
            yield return new WaitUntil(() => ActiveMap.Current.IsMapFullyLoaded);
            yield return null;
            var dist = float.MaxValue;
            while (dist > fadeEndDistance)
            {
                dist = Vector3.Distance(ghostRenderer.transform.position, deviceRenderer.transform.position);
                SetAlpha(Mathf.Clamp01((dist - fadeEndDistance) / (fadeStartDistance - fadeEndDistance)));
                yield return null;
            }

            // On arrival the target is cleared. _activeRoutine is still set at this point, so
            // ResetGhost takes its no-target branch, clears _activeRoutine and hides the ghost.
            SetAlpha(0f);
            _lastValidLocation = Vector3.negativeInfinity;
            ResetGhost();
        }

        /// <summary>
        /// Alpha also drives visibility. Zero or less deactivates the ghost and its connection
        /// line, and anything above zero activates them.
        /// </summary>
        private void SetAlpha(float a)
        {
            _sharedMat.SetFloat(Alpha, a);
            // This sets the value on the material shared by those renderers, so every other user
            // of that material changes too.
            otherGhostRenderers.ForEach(x => x.sharedMaterial.SetFloat(Alpha, a));
            canvasGroups.ForEach(x => x.alpha = a);
            if (a <= 0f)
            {
                ghostRenderer.SetActive(false);
                _connectionLine.gameObject.SetActive(false);
            }
            else
            {
                ghostRenderer.SetActive(true);
                _connectionLine.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Ok action of the land popup. It accepts the current position as the target, starts the
        /// fade if idle and sends a land request.
        /// </summary>
        public void LandDrone()
        {
            _lastValidLocation = ghostRenderer.transform.position;
            _owner.DeviceData.GhostLocation = MapCoords;
            ActivateConfirmationMenu(false);
            if (_activeRoutine == null)
            {
                _activeRoutine = DeviceManager.Instance.StartCoroutine(FadeAsApproach());
            }

            _owner.SendLandRequest(MapCoords, false);
        }

        /// <summary>
        /// Ok action of the takeoff popup. It follows the same steps as MoveToLocation and also
        /// sends a location request.
        /// </summary>
        public void TakeoffDrone()
        {
            _lastValidLocation = ghostRenderer.transform.position;
            _owner.DeviceData.GhostLocation = MapCoords;
            ActivateConfirmationMenu(false);
            if (_activeRoutine == null)
            {
                _activeRoutine = DeviceManager.Instance.StartCoroutine(FadeAsApproach());
            }

            _owner.SendLocationRequest(this);
        }

        public void MoveToLocation()
        {
            _lastValidLocation = ghostRenderer.transform.position;
            _owner.DeviceData.GhostLocation = MapCoords;
            ActivateConfirmationMenu(false);
            if (_activeRoutine == null)
            {
                _activeRoutine = DeviceManager.Instance.StartCoroutine(FadeAsApproach());
            }

            _owner.SendLocationRequest(this);
        }

        /// <summary>
        /// Only false has an effect, closing all three popups. Showing a popup is done directly by
        /// EndGhostDrag.
        /// </summary>
        public void ActivateConfirmationMenu(bool state)
        {
            if (!state)
            {
                _landData.Close();
                _takeoffData.Close();
                _goToData.Close();
            }
        }

        /// <summary>
        /// The box is parented under the ghost and sized from the model's default bounds centre and
        /// scale. The ghost's manipulator then swaps the box material: grab while manipulating,
        /// hover on hover-enter and after manipulation ends.
        /// </summary>
        private void InitBoundingBox()
        {
            if (boundingBoxPrefab == null) return;
            _boundedBox = Instantiate(boundingBoxPrefab);
            var model = _owner.RenderContainer.GetComponentInChildren<AbsorberModel>();
            var boxBounds = model.DefaultBounds;
            var boxScale = model.DefaultScaleBounds;

            _boundedBox.transform.parent = this.ghostRenderer.transform;
            _boundedBox.transform.localPosition = boxBounds.center;
            _boundedBox.transform.localRotation = Quaternion.identity;
            _boundedBox.transform.localScale = boxScale;

            _boxRenderer = _boundedBox.GetComponentInChildren<MeshRenderer>(true);

            var manipulator = ghostRenderer.GetComponentInChildren<ObjectManipulator>(true);
            manipulator.OnHoverEntered.AddListener(SwitchToHoverMaterial);
            manipulator.OnManipulationStarted.AddListener(SwitchToGrabMaterial);
            manipulator.OnManipulationEnded.AddListener(SwitchToHoverMaterial);
        }

        /// <summary>
        /// Guarded because _boxRenderer is only set when a bounding box prefab exists.
        /// </summary>
        private void SwitchToHoverMaterial(object metadata)
        {
            if (boundingBoxPrefab == null) return;
            _boxRenderer.sharedMaterial = materialHover;
        }

        private void SwitchToGrabMaterial(object metadata)
        {
            if (boundingBoxPrefab == null) return;
            _boxRenderer.sharedMaterial = materialGrab;
        }
    }
}
