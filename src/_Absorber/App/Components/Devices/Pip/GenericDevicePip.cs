/*
 * Shows a device as a small pip pinned to a surface collider whenever its mesh leaves that
 * surface, and as its full mesh while it touches it. Awake and Start gather the owner, its
 * renderers, the surface collider and the sizes. Each frame Update measures the mesh's distance to
 * the surface, flips IsPipActive and places the pip, while SetOwnerVisibility swaps what is shown.
 * Focus and hover calls turn pip input into a map move or the owner's hover events.
 */
using System;
using System.Collections.Generic;
using static _Absorber.App.Components.Absorber.Model.Components.GrabToMoveComponent;
using _Absorber.App.Utility;
using _Absorber.Core.Events;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Network.MapLocatable;
using _Absorber.Core.Services.Camera;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.AbsorberApp;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Pip;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Universal;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using _Absorber.Infrastructure.Maps.ActiveMap;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using TMPro;
using Unity.Collections;
using UnityEngine;
using EventType = _Absorber.Core.Events.EventType;

namespace _Absorber.App.Components.Devices.Pip
{
    [AbsLog]
    public class GenericDevicePip : RepresentationPip
    {
        [SerializeField] private GameObject meshParent;
        [SerializeField] private Transform[] setToPipLocation;
        /// <summary>
        /// Objects shown with the full device and hidden while the pip is active; editable at run
        /// time through the add and remove methods below.
        /// </summary>
        [SerializeField] private List<GameObject> disableOnPip;
        
        [SerializeField] private Transform boundingBox;
        [SerializeField] private Transform namePlateContainer;
        [SerializeField] private TextMeshPro namePlateText;
        [SerializeField] private Transform visualHolder;
        public GameObject PipMesh
        {
            get
            {
                return _pipMesh;
            }
            set
            {
                _pipMesh = value;
            }
        }
        
        public Transform VisualHolder => visualHolder;
        public float maxPipHeight;
        [SerializeField] private float zoomDelta = .5f;
        [SerializeField] private float zoomEnd = 3F;
        private Renderer[] _deviceMeshes;
        private GameObject _pipMesh;
        private Collider _activeCol;
        private BoxCollider _interactionCol;

        private static readonly int _layerId = 6;
        /// <summary>
        /// Set once a hover start was sent, so OnPipHoverEnd can still send the matching end after
        /// the pip has turned off.
        /// </summary>
        private bool _hasHoverStarted;
        private BillboardTextToTransform _billboard;
        

        private void Awake()
        {
            _ownerMapLocatable = GetComponentInParent<UniversalDevice>();
            if (meshParent == null)
            {
                meshParent = _ownerMapLocatable.RenderContainer;
            }
            _deviceMeshes = meshParent.GetComponentsInChildren<Renderer>();
            _interactionCol = GetComponent<BoxCollider>();
            
            // Scans every collider in the loaded scene and keeps the first one on _layerId; with
            // none, _activeCol stays null and Update does nothing.
            foreach (var col in FindObjectsOfType<Collider>())
            {
                if (col.gameObject.layer != _layerId)
                {
                    continue;
                }
                _activeCol = col;
                break;
            }

            if (_ownerMapLocatable.TryGetMapLocatableComponent(out GrabToMoveBehavior grabToMove))
            {
                // The check passes only while the pip is inactive, so the device can be grabbed
                // only in its full form.
                grabToMove.RegisterGrabStartCheck(()=>!IsPipActive);
            }
            
            _ownerMapLocatable.LocatableProperties.OnPropertiesUpdated += UpdateName;
            UpdateName();
        }

        private void UpdateName()
        {
            if (namePlateText == null)
            {
                return;
            }

            if (_ownerMapLocatable.LocatableProperties.TryGetValueOfProperty<MapLocatableNameProperty>(out var data) && data.Name != null)
            {
                namePlateText.text = data.Name;
                return;
            }
            namePlateText.text = _ownerMapLocatable.baseBlueprint.BlueprintName;
        }

        public void SetScaleFactor(float scaleFactor)
        {
            // Counteracts this object's x scale so the plate keeps a steady size: a local x scale
            // of 0.5 gives 0.04 / 0.5 = 0.08.
            float newFactor = 1F / transform.localScale.x * (.04F);
            namePlateContainer.localScale = Vector3.one * newFactor;
        }

        private void Start()
        {
            ModelBounds modelBounds = _ownerMapLocatable.baseBlueprint.ModelData.ModelBounds;
            boundingBox.localPosition = modelBounds.Center;
            boundingBox.localScale = modelBounds.Size;
            _interactionCol.center = modelBounds.Center;
            _interactionCol.size = modelBounds.Size;
            // Puts the plate above the model at twice its height plus 0.01, so a model 0.2 tall
            // gets it at 0.41.
            namePlateContainer.localPosition = Vector3.up * (modelBounds.Size.y * 2 + .01F);

            if (_billboard == null)
            {
                _billboard = namePlateContainer.gameObject.AddComponent<BillboardTextToTransform>();
            }
        }

        private void Update()
        {
            if (_activeCol == null)
            {
                return;
            }
            
            var position = meshParent.transform.position;
            var rot = meshParent.transform.rotation;
            
            // ClosestPoint returns the position itself when it lies inside the collider, so being
            // inside or within 0.01 of the surface counts as touching.
            var closestPoint = _activeCol.ClosestPoint(position);
            bool isCollidingWithSurface = Vector3.Distance(closestPoint, position) < .01F;
            
            //Deciding to swap pip state here for snappiness on UI
            if (IsPipActive && isCollidingWithSurface)
            {
                IsPipActive = false;
                return;
            }

            if (!IsPipActive && !isCollidingWithSurface)
            {
                IsPipActive = true;
            }
            
            // Reached with the pip still inactive only when the mesh touches the surface, and then
            // nothing is placed.
            if (!IsPipActive || isCollidingWithSurface)
            {
                return;
            }
            
            var midPoint = ScriptableObjectSingleton<CamHeightData>.Instance.GetMidpointInWorldY();
            // Pushes the surface point 0.01 outward along the line from the camera-height midpoint
            // to the mesh, then keeps its height between the midpoint and the midpoint plus
            // maxPipHeight; with a midpoint y of 1 and maxPipHeight 0.5, a point at y 2 ends at
            // 1.5.
            var dirFromMidPointToActual = (position - midPoint).normalized;
            var onSurfaceExtended = closestPoint + dirFromMidPointToActual * .01F;
            float clampY = Mathf.Clamp(onSurfaceExtended.y, midPoint.y, midPoint.y + maxPipHeight);
            onSurfaceExtended.y = clampY;
            
            transform.position = onSurfaceExtended;
            transform.rotation = rot;
        }

        /// <summary>
        /// active true shows the full device: its renderers and disableOnPip objects go on while
        /// the interaction collider, pip mesh, bounding box and name plate go off; false does the
        /// reverse.
        /// </summary>
        protected override void SetOwnerVisibility(bool active)
        {
            _interactionCol.enabled = !active;
            _pipMesh?.SetActive(!active);
            boundingBox?.gameObject.SetActive(!active);
            namePlateContainer.gameObject.SetActive(!active);

            foreach (Renderer r in _deviceMeshes)
            {
                r.enabled = active;
            }

            foreach (GameObject go in disableOnPip)
            {
                go.SetActive(active);
            }
        }

        public void OnPipFocus()
        {
            if (_ownerMapLocatable == null)
            {
                Logger.Error(this,"Pip has no parent!");
                return;
            }
            
            Location coords = _ownerMapLocatable.MapCoords;
            // Zoom is derived from the device's relative altitude, and the map moves smoothly to
            // the device's latitude and longitude through a server RPC.
            var appropriateZoom = MonoBehaviourSingleton<LocationMapService>.Instance.GetZoomFromMetersAboveGround(coords.RelativeAltitude);
            ActiveMap.NetworkRPC.UpdateMapLocationSmooth_ServerRPC(coords.Latitude,coords.Longitude,appropriateZoom,true);
        }

        public void OnPipHover()
        {
            if (!IsPipActive)
            {
                return;
            }
            _hasHoverStarted = true;
            OwnerMapLocatable.EventHandler.InvokeEvent(EventType.OnHoverStart,null); 
        }

        public void OnPipHoverEnd()
        {
            // Sends the end event when the pip is active or a start was sent, so a hover that
            // began on the pip is closed even if the pip turned off meanwhile.
            if (!IsPipActive && !_hasHoverStarted)
            {
                return;
            }
            _hasHoverStarted = false;
            OwnerMapLocatable.EventHandler.InvokeEvent(EventType.OnHoverEnd,null); 
        }
        
        public void AddToDisableOnPip(GameObject go)
        {
            disableOnPip.Add(go);
        }
    
        public void RemoveFromDisableOnPip(GameObject go)
        {
            disableOnPip.Remove(go);
        }
        
        private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<GenericDevicePip>());
        
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            // After each scene load an already built logger is replaced by a fresh lazy one, so
            // the next use asks ZLog again.
            if (_loggerLazy.IsValueCreated) _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<GenericDevicePip>());
        }
        private static ILogger Logger => _loggerLazy.Value;
    }
}
