/*
 * Publishes the map's cursor location, zoom level and camera altitude as change-notifying
 * properties for infobar child controllers. OnSerialize stores the controller in the root
 * element's userData, and GetParentInfobarController lets descendants find it there by walking up
 * the tree. Bind subscribes to the cursor-point and map-zoom signal streams, starts a polling loop
 * that recomputes CameraHeight, and seeds Location and CameraZoom from the active map. Unbind
 * detaches the handlers and cancels the loop. Each property raises its event only when its value
 * changes, so listeners can push the current value once and then rely on events.
 */
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Services.Camera;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Maps.Extensions;
using Cysharp.Threading.Tasks;
using static Doozy.Runtime.Signals.StreamId;
using Plugins.Doozy.Runtime.SignalUtility;
using System;
using System.Threading;
using Ulink.Runtime;
using UnityEngine;
using UnityEngine.UIElements;
using static _Absorber.Infrastructure.Maps.Extensions.ActiveMapExtensions;

namespace _Absorber.AppUI.Components.Composite.MainView.Infobar.Controllers
{
    public class InfobarController : IUlinkController
    {
        private SignalProcessor<DataStream, MapRaycastResult> _uIClientCursorPoint = new(DataStream.UIClientCursorPoint);
        private SignalProcessor<DataStream, float> _mapZoom = new(DataStream.MapZoom);
        /// <summary>
        /// Owns the polling loop's lifetime; Bind replaces it with a fresh source, so cancelling it
        /// stops only the loop started by the latest Bind.
        /// </summary>
        private CancellationTokenSource _updateSource = new();
        /// <summary>
        /// Polling interval for RecalculateCameraHeight is 250 ms, so the height readout updates
        /// about four times a second.
        /// </summary>
        private static readonly TimeSpan UpdateFrequencySeconds = TimeSpan.FromMilliseconds(250);

        private VisualElement _infobarRoot;
        private float _cameraHeight;

        public float CameraHeight
        {
            get => _cameraHeight;
            private set
            {
                // Mathf.Approximately suppresses events for float noise; for example, 100.00001
                // after 100 does not notify listeners.
                if (Mathf.Approximately(_cameraHeight, value)) return;
                _cameraHeight = value; 
                CameraHeightChanged?.Invoke(value);
            }
        }
        public event Action<float> CameraHeightChanged;

        private float _cameraZoom;

        public float CameraZoom
        {
            get => _cameraZoom;
            private set
            {
                if (Mathf.Approximately(_cameraZoom, value)) return;
                _cameraZoom = value; 
                CameraZoomChanged?.Invoke(CameraZoom);
            }
        }
        public event Action<float> CameraZoomChanged;

        private NetworkLocation _location;

        public NetworkLocation Location
        {
            get => _location; 
            private set
            {
                // The NetworkLocation equality check decides whether listeners are told; an equal
                // value raises nothing.
                if (_location == value) return;
                _location = value; 
                LocationChanged?.Invoke(_location);
            }
        }
        public event Action<NetworkLocation> LocationChanged;

        public bool RuntimeOnly { get; }
        public void OnSerialize(VisualElement element)
        {
            _infobarRoot = element;
            // Storing the controller on the root is what lets GetParentInfobarController find it
            // from descendant elements, so this must run before their Bind.
            _infobarRoot.userData = this;
        }

        public void Bind()
        {
            // With no valid map, nothing is subscribed and no polling starts; Unbind checks the
            // same condition before unsubscribing.
            if (ActiveMap.IsInvalid)
                return;
            
            _uIClientCursorPoint.DataReceived += OnPointerData;
            _mapZoom.DataReceived += OnZoomData;
            
            // Stops a loop left running by an earlier Bind, so only one loop writes CameraHeight
            // at a time.
            if (!_updateSource.IsCancellationRequested)
            {
                _updateSource.Cancel();
                _updateSource.Dispose();
            }

            _updateSource = new CancellationTokenSource();
            RecalculateCameraHeight(_updateSource.Token).Forget();

            // Seeding both values here raises the change events, so listeners that are already
            // subscribed show the map centre and zoom before any cursor or zoom signal arrives.
            Location = ActiveMap.Current.GetMapCenterLatLong();
            CameraZoom = ActiveMap.Current.GetZoomLevel();
        }

        public void Unbind()
        {
            if (!ActiveMap.IsInvalid)
            {
                _uIClientCursorPoint.DataReceived -= OnPointerData;
                _mapZoom.DataReceived -= OnZoomData;
            }
            
            _updateSource.Cancel();
        }

        private void OnZoomData(float zoom)
        {
            CameraZoom = zoom;
        }
        
        private void OnPointerData(MapRaycastResult raycastResult)
        {
            // Raycasts that miss the map carry no location, so the last valid location is kept
            // rather than cleared.
            if (!raycastResult.location.HasValue)
                return;
            
            Location = raycastResult.location.Value;
        }

        private async UniTaskVoid RecalculateCameraHeight(CancellationToken token)
        {
            if (ActiveMap.IsInvalid)
                return;

            // Runs until Unbind or a later Bind cancels the token; a missing main camera skips
            // that tick but keeps the loop alive.
            while (!token.IsCancellationRequested)
            {
                if (Camera.main != null)
                {
                    var camHeight = Camera.main.transform.position.y;
                    var mapCenter = ScriptableObjectSingleton<CamHeightData>.Instance.GetJobData().GetMidpointInWorldY();
                    var yDifferenceInWorld = camHeight - mapCenter.y;
                    var mapRatio = ActiveMap.Current.GetMapScalingRatio();
                    // Altitude is the camera's world height above the map midpoint, scaled to map
                    // units; for example, camera y 50, midpoint y 10 and ratio 2 give 80.
                    var altitude = yDifferenceInWorld * mapRatio;
                    CameraHeight = altitude;
                }

                await UniTask.Delay(UpdateFrequencySeconds, cancellationToken: token);
            }
        }
        
        public static InfobarController GetParentInfobarController(VisualElement element)
        {
            // The search starts at the parent, so the element itself is not checked; the nearest
            // ancestor holding an InfobarController in userData wins, and null means none was
            // found.
            for (var current = element.parent; current != null; current = current.parent)
            {
                if (current.userData is InfobarController mapViewController)
                    return mapViewController;
            }
            return null;
        }
    }
}
