/*
 * Shows a toolbox item's 3D model and turns a grab-and-release into a placed, networked map
 * object. InitializeData stores the blueprint and item data and loads the model through an
 * AddressableContentLoader, and the load callback fits the model into its bounding boxes. OnGrab
 * turns the model to face the camera, records the unit count and asks the network bridge to build
 * a clone, whose callback fills _locatableBuiltSource. OnRelease waits on that source and then
 * either moves the clone to the released map location or destroys it when the position is outside
 * the camera-height box. ClearGrabbedItem resets the shared grab state afterwards, so OnGrab must
 * come before OnRelease for a placement to happen.
 */
using System;
using System.Threading;
using _Absorber.Core.Maps.Locatable;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Network;
using _Absorber.Core.Network.MapLocatable;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Services.Camera;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.AbsorberApp;
using _Absorber.Infrastructure.AbsorberApp.ToolBox.ToolBoxEntry;
using _Absorber.Infrastructure.Animations;
using _Absorber.Infrastructure.Managers.Absorber;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Managers.MapLocatables;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using _Absorber.Infrastructure.Managers.Network.Utility;
using _Absorber.Infrastructure.AddressableLoader;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Extensions.TransformUtility;
using _Absorber.Core.Utility.Enum.Location;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.ResourceManagement.AsyncOperations;
using ZLogger;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.Infrastructure.Network
{
    [AbsLog]
    public abstract class GrabAndCloneBase : MonoBehaviour
    {
        [SerializeField]
        protected GameObject modelVisuals;

        [SerializeField]
        protected GameObject grabPoint;

        [SerializeField]
        protected GameObject altitudeLine;
        
        [SerializeField]
        protected bool overrideLabel = true;
        
        
        [SerializeField]
        private bool overrideVisual;

        [SerializeField]
        protected MapLocatableFactoryBlueprint markerBlueprint;

        [SerializeField]
        protected GameObject hoverBoundingBoxPrefab;

        [SerializeField]
        protected GameObject grabbedBoundingBoxPrefab;

        /// <summary>
        /// Filled by OnModelLoaded with the loaded AbsorberVisual. While it is null, OnGrab refuses
        /// to grab, and the positioning helpers do nothing.
        /// </summary>
        [SerializeField]
        private AbsorberVisual visualReference;

        [SerializeField]
        protected TextMeshPro label;

        [SerializeField]
        protected UnityEvent releaseOutOfMapBounds;

        private Camera _camera;

        private const float DefaultScale = 0.01f;

        [SerializeField]
        private float centerOffset = 0.005f;
        
        /// <summary>
        /// Set by OnGrab before the build request and read in OnMapLocatableBuilt, so the count
        /// reaches the clone only if the grab happens first.
        /// </summary>
        private int _unitNumbers;

        /// <summary>
        /// Looks up Camera.main on first use and caches it in _camera for later grabs.
        /// </summary>
        private Camera MainCamera => _camera ?? (_camera = Camera.main);

        /// <summary>
        /// Null until InitializeData receives item data. When it has a value, it holds the
        /// transform that ResetVisuals and PositionItemInBoundingBox copy onto modelVisuals.
        /// </summary>
        private ToolBoxItemData.ToolBoxItemDataRecord? _toolBoxData;

        private readonly Vector3 _defaultVisualPosition = new Vector3(0, 0, (float)0.02);

        private ToolBoxItemData _toolBoxSoReference;

        private ModelData _modelData;
        
        /// <summary>
        /// Null from the start of each build request until the build callback creates it.
        /// GetMapLocatable reads null as "no build result yet" and gives up.
        /// </summary>
        private UniTaskCompletionSource<NetworkObjectReference> _locatableBuiltSource;

        /// <summary>
        /// The clone that the current grab will move or destroy. GetMapLocatable sets it, and
        /// ClearGrabbedItem clears it.
        /// </summary>
        private UniversalMapLocatable _currentLocatable;

        /// <summary>
        /// Raised with the built object once the server has built a clone for this item.
        /// </summary>
        protected event Action<NetworkObjectReference> LocatableBuilt;

        /// <summary>
        /// Used in GenerateClone to decide whether the clone snaps to the surface, and sent with
        /// the move RPC.
        /// </summary>
        private LocationAuthority _defaultAuthority;
        
        private AddressableContentLoader _loader;

        private const int UiLayerId = 5;

        private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<GrabAndCloneBase>());

        private static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// SubsystemRegistration runs before the first scene loads. When play mode starts without a
        /// domain reload, the static Lazy may still hold a logger from the earlier session, so a
        /// fresh Lazy is installed.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<GrabAndCloneBase>());
            }
        }

        /// <summary>
        /// hoverBoundingBoxPrefab and grabbedBoundingBoxPrefab are used without null checks, so
        /// both must be assigned. The component starts in hover state: hover box on, grabbed box
        /// off.
        /// </summary>
        protected virtual void Awake()
        {
            //Ensure base object template is set up correctly
            if (overrideVisual && markerBlueprint != null)
            {
                _defaultAuthority = markerBlueprint.defaultLocationAuthority;
            }

            if (overrideLabel && label != null && markerBlueprint != null)
            {
                label.text = markerBlueprint.BlueprintName;
            }
            
            hoverBoundingBoxPrefab.SetActive(true);
            grabbedBoundingBoxPrefab.SetActive(false);
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
            ClearGrabbedItem();
        }

        /// <summary>
        /// A null blueprint only logs a warning and changes nothing. A null itemData leaves
        /// _toolBoxData at its earlier value, and LoadVisualModel then warns instead of loading.
        /// </summary>
        public void InitializeData(MapLocatableFactoryBlueprint blueprint, ToolBoxItemData itemData)
        {
            if (blueprint == null)
            {
                Logger.ZLogWarning($"Tried to initialize with a null blueprint"); 
                return;
            }
            
            _toolBoxSoReference = itemData;
            if (itemData != null)
            {
                _toolBoxData = itemData.GetData();
            }
            
            markerBlueprint = blueprint;
            _defaultAuthority = blueprint.defaultLocationAuthority;

            // label is used without a null check here, unlike in Awake, so it must be assigned
            // when overrideLabel is set.
            if (overrideLabel)
            {
                label.text = blueprint.BlueprintName;
            }

            // With overrideVisual set and a visual already assigned, the serialized visual is kept
            // and no model is loaded.
            if (overrideVisual && visualReference != null)
            {
                return;
            }
            
            LoadVisualModel(blueprint, itemData);
        }

        private void LoadVisualModel(MapLocatableFactoryBlueprint blueprint, ToolBoxItemData itemData)
        {
            if (itemData == null)
            {
                Logger.ZLogWarning($"{blueprint} did not have a valid {typeof(ToolBoxItemData)}"); 
                return;
            }
            
            ToolBoxItemData.ToolBoxItemDataRecord data = itemData.GetData();
            
            // The item's own override model wins, and the blueprint's model is used only when the
            // item has none.
            _modelData = data.overrideModel ?? blueprint.ModelData;

            _loader = modelVisuals.GetOrAddComponent<AddressableContentLoader>();
            // Both handlers unsubscribe themselves once they run, so a reused loader does not call
            // them twice on later loads.
            _loader.Loaded += OnModelLoaded;
            _loader.Failed += OnModelFailedToLoad;
            _loader.LoadContent(_modelData.visual.AssetReference, modelVisuals.transform);
        }

        /// <summary>
        /// Runs when the addressable load completes. Null content or content without an
        /// AbsorberVisual logs a warning and leaves visualReference unset.
        /// </summary>
        private void OnModelLoaded(AsyncOperationHandle handle)
        {
            var content = handle.Result as GameObject;

            if (content == null)
            {
                Logger.ZLogWarning($"Failed to load content");
                return;
            }
            
            var absorberVisuals = content.GetComponentInChildren<AbsorberVisual>();
            
            if (absorberVisuals == null)
            {
                Logger.ZLogWarning($"Content loaded did not have expected component {typeof(AbsorberVisual)}");
                return;
            }
            
            // Layer 5 is Unity's built-in UI layer. The whole loaded visual is moved onto it.
            absorberVisuals.ChangeLayer(UiLayerId);
            visualReference = absorberVisuals;

            var mesh = visualReference.GetComponentInChildren<MeshRenderer>();
            
            PositionItemInBoundingBox(mesh, _toolBoxData);

            // Starts every animation controller found in the loaded content, so animated models
            // play while shown in the toolbox.
            foreach (IAnimationController controller in content.GetComponentsInChildren<IAnimationController>())
            {
                controller?.Play();
            }

            _loader.Loaded -= OnModelLoaded;
            _loader.Failed -= OnModelFailedToLoad;
        }

        private void OnModelFailedToLoad(Exception exception)
        {
            Logger.ZLogWarning($"Failed to load model: {exception}");
            
            _loader.Loaded -= OnModelLoaded;
            _loader.Failed -= OnModelFailedToLoad;
        }

        /// <summary>
        /// Without toolbox data, the model gets a default position and is scaled to fit the
        /// BoxCollider. With data, the stored transform is applied, this object is raised by
        /// centerOffset (0.005 by default), and the boxes are fitted to the model's recorded
        /// bounds.
        /// </summary>
        private void PositionItemInBoundingBox(Renderer mesh, ToolBoxItemData.ToolBoxItemDataRecord? data)
        {
            if (visualReference == null)
            {
                return;
            }
            
            if (data == null)
            {
                SetMeshPosition();
                
                if(mesh != null){
                    ScaleMeshToBox(mesh);
                }
                return;
            }
            
            modelVisuals.transform.CopyFrom(data.Value.TransformLocalData);

            transform.localPosition = Vector3.up * centerOffset;
            
            AlignBoundingBox(_modelData.ModelBounds.Center, _modelData.ModelBounds.Size);
        }

        private void SetMeshPosition()
        {
            if (visualReference == null)
            {
                return;
            }
            visualReference.transform.localPosition = _defaultVisualPosition;
        }
        
        /// <summary>
        /// Picks the smallest per-axis ratio of collider size to mesh size, so the whole mesh fits
        /// inside the box. For example, a box of (0.1, 0.1, 0.1) and a mesh of (0.2, 0.05, 0.4)
        /// give ratios (0.5, 2, 0.25), and the scale becomes 0.25.
        /// </summary>
        private void ScaleMeshToBox(Renderer mesh)
        {
            if (visualReference == null)
            {
                return;
            }
            
            var box = GetComponent<BoxCollider>();
            if (box == null)
            {
                Logger.ZLogWarning($"Object did not have a {typeof(BoxCollider)}"); 
                return;
            }
            
            Vector3 boxSize = box.size;
            Vector3 meshSize = mesh.bounds.size;
            
            Vector3 scaleFactors = new Vector3(
                boxSize.x / meshSize.x,
                boxSize.y / meshSize.y,
                boxSize.z / meshSize.z
            );

            float uniformScale = Mathf.Min(scaleFactors.x, Mathf.Min(scaleFactors.y, scaleFactors.z));
            
            // A zero-sized mesh axis makes its ratio infinite. The result is infinite only when
            // all three ratios are, and then the fixed 0.01 scale is used.
            if (float.IsInfinity(uniformScale))
            {
                uniformScale = DefaultScale;
            }
            
            visualReference.transform.localScale = Vector3.one * uniformScale;
            
            mesh.bounds.Encapsulate(box.transform.position + box.bounds.extents);
            mesh.bounds.Encapsulate(box.bounds);
            // Moves the collider's center to the mesh's position, expressed in this object's local
            // space.
            box.center = transform.InverseTransformPoint(mesh.transform.position);
        }

        protected virtual void OnGrab(Vector3 grabbedLocation, int numberOfUnits)
        {
            if (visualReference == null)
            {
                Logger.ZLogWarning($"Tried to grab before visuals were loaded"); 
                
                return;
            }

            // Keeps only the camera's yaw, so the model turns to the camera's horizontal facing
            // whatever the pitch. For a camera at Euler (30, 90, 0), the yaw is 90 and the model's
            // forward becomes world +X.
            Quaternion zeroYEulerRotation = Quaternion.Euler(new Vector3(0, MainCamera.transform.eulerAngles.y, 0));
            Vector3 modelFaceMe = zeroYEulerRotation * Vector3.forward;
            
            modelVisuals.transform.rotation = Quaternion.LookRotation(MainCamera.transform.forward, Vector3.up);
            Quaternion yawOnlyRotation = Quaternion.LookRotation(modelFaceMe, Vector3.up);
            
            modelVisuals.transform.SetPositionAndRotation(grabbedLocation, yawOnlyRotation);

            // Returns the visual to unit scale while grabbed, undoing the fit-to-box scale set by
            // ScaleMeshToBox.
            visualReference.transform.localScale = Vector3.one;
            
            grabbedBoundingBoxPrefab.SetActive(true);
            altitudeLine.SetActive(false);
            
            // The count must be stored before CloneMapLocatable, because the build callback reads
            // it.
            _unitNumbers = numberOfUnits;
            
            CloneMapLocatable();
        }


        /// <summary>
        /// Async void: exceptions are not returned to the caller.
        /// </summary>
        protected virtual async void OnRelease(Vector3 releasedPosition)
        {
            if (await GetMapLocatable() == false)
            {
                Logger.ZLogWarning($"Failed to load map locatable"); 
                return;
            }
            
            // A release inside the camera-height job box places the clone. Anywhere else, the
            // out-of-bounds event is raised and the clone is destroyed on the server.
            if (ScriptableObjectSingleton<CamHeightData>.Instance.GetJobData().IsPositionInBox(releasedPosition))
            {
                var targetTransform = ActiveMap.Current.transform;
                // The yaw of the grabbed box relative to the active map, measured around the map's
                // up axis. A box turned 45° clockwise from the map's forward gives Euler(0, 45,
                // 0).
                float angle = Vector3.SignedAngle(targetTransform.forward, grabbedBoundingBoxPrefab.transform.forward, targetTransform.up);
                
                GenerateClone(releasedPosition, Quaternion.Euler(0, angle, 0));
            }
            else
            {
                releaseOutOfMapBounds?.Invoke();
                
                if (_currentLocatable != null)
                {
                    AbsorberNetworkSingleton<MapLocatableFactoryNetworkBridge>.Instance.
                        DestroyGenerated_ServerRpc(new NetworkBehaviourReference(_currentLocatable.GetComponent<NetworkBehaviour>()));
                }
            }

            // Runs on both the placed and the out-of-bounds path so the next grab, or a release
            // with no grab of its own, starts without a current locatable or an earlier build.
            ClearGrabbedItem();
        }

        /// <summary>
        /// Called at the end of every release and when the component is disabled. A build callback
        /// that arrives later will still create a new source, because OnMapLocatableBuilt does not
        /// check for an active grab.
        /// </summary>
        private void ClearGrabbedItem()
        {
            _currentLocatable = null;
            _locatableBuiltSource = null;
            
            ResetVisuals();
            
            grabbedBoundingBoxPrefab.SetActive(false);
            altitudeLine.SetActive(false);
        }

        /// <summary>
        /// Called once per grab, so a grab that was never released has its clone removed before a
        /// new one is requested.
        /// </summary>
        private void CloneMapLocatable()
        {
            if (_currentLocatable != null)
            {
                //Destroy if we have an orphan
                MonoBehaviourSingleton<MapLocatableManager>.Instance.DestroyMapLocatable(_currentLocatable);
            }

            // Clearing the source first means a release made before this build reports back finds
            // null and aborts, instead of reusing the earlier build.
            _locatableBuiltSource = null;
            AbsorberNetworkSingleton<MapLocatableFactoryNetworkBridge>.Instance.BuildLocatable(
                markerBlueprint, 
                0, 
                OnMapLocatableBuilt
            );
        }
        
        /// <summary>
        /// Callback from the network bridge. The completion source is created and settled within
        /// this same call, so GetMapLocatable sees either null or a finished task.
        /// </summary>
        private void OnMapLocatableBuilt(long guid, NetworkObjectReference networkObjectReference)
        {
            _locatableBuiltSource = new UniTaskCompletionSource<NetworkObjectReference>();

            if (!networkObjectReference.TryGet(out var obj))
            {
                // On failure the source holds an exception, LocatableBuilt is not raised, and the
                // two unit-count steps below are skipped.
                _locatableBuiltSource.TrySetException(new NullReferenceException("Object was not a NetworkObject"));
                return;
            }

            if (!obj.TryGetComponent(out UniversalMapLocatable locatable))
            {
                _locatableBuiltSource.TrySetException(new NullReferenceException("Object did not a contain a UniversalMapLocatable component"));
                return;
            }

            // canContainMultiple sets the unit count on the networked bridge, and
            // allowMultipleUnits writes it as a count property. A blueprint with both flags gets
            // both updates.
            if (markerBlueprint?.canContainMultiple == true && 
               locatable.TryGetMapLocatableComponent(out UniversalNetworkedMapLocatableBridge bridge))
            {
                bridge.SetNumberOfUnits(_unitNumbers);
            }
            
            if (markerBlueprint?.allowMultipleUnits == true)
            {
                locatable.LocatableProperties.UpdateValueOfProperty(
                    new MapLocatableCountProperty{ Count = _unitNumbers }
                );
            }

            _locatableBuiltSource.TrySetResult(networkObjectReference);
            LocatableBuilt?.Invoke(networkObjectReference);
        }

        /// <summary>
        /// Polls once per Update until the build source reports success. It returns true only after
        /// setting _currentLocatable, and returns false when the source is missing or the built
        /// object lacks a UniversalMapLocatable.
        /// </summary>
        private async UniTask<bool> GetMapLocatable()
        {
            var source = new CancellationTokenSource();
            UniTask action = UniTask.WaitUntil(
                () => 
                {
                    // A null source means no build result has arrived yet; the grab state is
                    // rolled back and the wait is cancelled, which ends it without a result.
                    if (_locatableBuiltSource == null)
                    {
                        ResetVisuals();
                        
                        hoverBoundingBoxPrefab.SetActive(true);
                        grabbedBoundingBoxPrefab.SetActive(false);
                        
                        Logger.ZLogWarning($"Stopped waiting for null locatable source");
                        
                        source.Cancel();
                        return false; 
                    }
                    
                    return _locatableBuiltSource.Task.Status == UniTaskStatus.Succeeded;
                },
                PlayerLoopTiming.Update,
                source.Token);

            // The cancellation raised inside the wait ends it here without throwing, so the null
            // check below decides the outcome.
            await action.SuppressCancellationThrow();

            if (_locatableBuiltSource == null)
            {
                Logger.ZLogWarning($"Tried to release invalid MapLocatable"); 
                return false;
            }

            // A networked map locatable found under the loaded visual is used before the object
            // reported by the build.
            if (visualReference != null)
            {
                var networkedLocatable = visualReference.GetComponentInChildren<UniversalNetworkedMapLocatableBridge>();
                if (networkedLocatable != null)
                {
                    var mapLoc = networkedLocatable.GetComponent<UniversalMapLocatable>();
                    if (mapLoc != null)
                    {
                        _currentLocatable = mapLoc;
                        return true;
                    }
                }
            }

            // The task has already succeeded, so GetResult returns the stored reference without
            // blocking.
            if (!_locatableBuiltSource.GetResult(0).TryGet(out var networkObject))
            {
                Logger.ZLogWarning($"Locatable Source didn't"); 
                return false;
            }

            var locatable = networkObject.GetComponent<UniversalMapLocatable>();

            if (locatable == null)
            {
                Logger.ZLogWarning($"Received invalid MapLocatable"); 
                return false;
            }

            _currentLocatable = locatable;
            
            return true;
        }

        /// <summary>
        /// Puts the grab point back at its local origin and restores the model's stored toolbox
        /// transform. Without toolbox data, the model keeps its grabbed pose.
        /// </summary>
        protected virtual void ResetVisuals()
        {
            if (grabPoint != null)
            {
                grabPoint.transform.SetLocalPositionAndRotation(Vector3.zero, Quaternion.identity);
            }
            
            if (_toolBoxData != null)
            {
                modelVisuals.transform.CopyFrom(_toolBoxData.Value.TransformLocalData);
            }
        }
        
        protected virtual void GenerateClone(Vector3 centroidPos, Quaternion rotation)
        {
            // Converting into WorldContainer's local space and straight back gives the same world
            // point, within float rounding.
            var mapRelative = MonoBehaviourSingleton<AbsorberSceneManager>.Instance.WorldContainer.transform.InverseTransformPoint(centroidPos);
            var worldPos = MonoBehaviourSingleton<AbsorberSceneManager>.Instance.WorldContainer.transform.TransformPoint(mapRelative);
            
            var updatedMapLoc = MonoBehaviourSingleton<LocationMapService>.Instance.WorldToMapLocation(worldPos);

            var surface = MonoBehaviourSingleton<LocationMapService>.Instance.GetSurfaceLocationAtLocation(updatedMapLoc);  
            
            // Clamps placement to the surface. For example, a release at altitude 4 over ground at
            // altitude 10 is raised to 10, and a Surface-authority item always snaps to the ground
            // whatever its altitude.
            if (updatedMapLoc.Altitude < surface.Altitude)
            {
                updatedMapLoc = surface;
            }
            else if(_defaultAuthority == LocationAuthority.Surface)
            {
                updatedMapLoc = surface;
            }
            
            var sendLocation = new NetworkLocation(updatedMapLoc);
            
            // Without a clone from this grab, the location is computed but nothing is moved or
            // sent.
            if (_currentLocatable == null)
            {
                return;
            }
            
            // Applies the move locally before the server RPC below, so the placement shows without
            // waiting for the server.
            SpoofVisualMove(sendLocation.ToLocation(), rotation);
            
            AbsorberNetworkSingleton<MapLocatableFactoryNetworkBridge>.Instance.
                MoveGeneratedLocatable_ServerRpc(_currentLocatable.NetworkBridge, _defaultAuthority, sendLocation, rotation);
        }
        
        protected virtual void SpoofVisualMove(Location location, Quaternion rotation)
        {
            if (_currentLocatable == null)
            {
                return;
            }
            
            var locatable = _currentLocatable;
                
            // Only the yaw of the requested rotation is kept, so the render container stays
            // upright.
            var rot = Quaternion.Euler(0, rotation.eulerAngles.y, 0);
            locatable.RenderContainer.transform.localRotation = rot;
            
            if (locatable.RenderContainer.TryGetComponent(out NetworkRotationSync rotationSync))
            {
                rotationSync.ForceSync(rot);
            }
            
            locatable.ChaserTarget.transform.position = MonoBehaviourSingleton<LocationMapService>.Instance.MapToWorldPosition(location);
            
            // A locatable not yet registered with the map service only gets its transforms
            // updated, with no change to its authority or location.
            if (!MonoBehaviourSingleton<LocationMapService>.Instance.IsLocatableRegistered(locatable))
            {
                return;
            }
            
            MonoBehaviourSingleton<LocationMapService>.Instance.SetLocatableAuthority(locatable, _defaultAuthority);
            
            // Check if we are trying to place the object below the surface and adjust accordingly
            var surface = MonoBehaviourSingleton<LocationMapService>.Instance.GetSurfaceLocationAtLocation(location);
            if (location.Altitude < surface.Altitude)
            {
                //Invalid spot to drop, reset to surface level
                location = surface;
                location.RelativeAltitude = 0;
            }
            else
            {
                // Stores the height above ground. An altitude of 25 over ground at 10 gives a
                // relative altitude of 15.
                location.RelativeAltitude = location.Altitude - surface.Altitude;
            }

            MonoBehaviourSingleton<LocationMapService>.Instance.UpdateLocation(locatable, location);
        }
        
        /// <summary>
        /// Both boxes share the model's center and are 15% larger than its size. A size of (0.2,
        /// 0.1, 0.3) gives a scale of (0.23, 0.115, 0.345).
        /// </summary>
        protected virtual void AlignBoundingBox(Vector3 center, Vector3 extends)
        {
            hoverBoundingBoxPrefab.transform.localPosition = center;
            hoverBoundingBoxPrefab.transform.localScale = extends * 1.15f;
            
            grabbedBoundingBoxPrefab.transform.localPosition = center;
            grabbedBoundingBoxPrefab.transform.localScale = extends * 1.15f;
        }

        private void Editor_UpdateSoToVisuals()
        {
        }
    }
}
