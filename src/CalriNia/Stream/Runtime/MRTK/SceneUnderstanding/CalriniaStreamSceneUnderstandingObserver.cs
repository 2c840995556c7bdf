using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Experimental.SpatialAwareness;
using Microsoft.MixedReality.Toolkit.SpatialAwareness;
using Microsoft.MixedReality.Toolkit.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Collections;
using Unity.Profiling;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SubsystemsImplementation;
using UnityEngine.XR;
using UnityEngine.XR.ARFoundation;
using UnityEngine.XR.ARSubsystems;
using UnityEngine.XR.Management;
using XRPlaneSubsystem = UnityEngine.XR.ARSubsystems.XRPlaneSubsystem;
using IsarXRPlaneSubsystem = CalriNia.Isar.ARSubsystems.IsarXRPlaneSubsystem;

namespace Calrinia.Stream.Runtime.MRTK.SceneUnderstanding
{
    /// <summary>
    /// The CalriniaStreamSceneUnderstandingObserver is a spatial awareness observer which leverages the XRMeshSubsystem under the Unity.XR.ARSubsystems namespace, which all
    /// XR platforms expose as their implementation for the spatial mapping and scene understanding features which HMDs require. The observer can run in two modes of operation:
    /// AutoUpdate enabled: the observer will internally update the scene understanding data at a regular interval, which is set in the observer's configuration profile via the Update Interval parameter.
    /// AutoUpdate disabled: the observer will internally update the scene understanding only when Update On Demand is called via scripting - refer to CalriniaStreamSceneUnderstandingObserver.UpdateOnDemand().
    /// Regardless of the mode in which the observer runs, the flow is as follows:
    /// 1) Request the Unity.XR.XRMeshSubsystem to get updated scene understanding data. The Mesh Subsystem keeps track of all new, updated and removed mesh data.
    /// 2) Request the Unity.XR.ARSubsystems.XRPlaneSubsystem to get updated scene understanding data. The Plane Subsystem keeps track of all new, updated and removed planar geometry.
    /// 3) Organize data into SpatialAwarenessSceneObjects for MRTK to use for spatial scene understanding. Mesh data and Planar geometry each get a scene object entry, with
    ///    no logic to correlate data between the two sources.
    /// </summary>
    public class CalriniaStreamSceneUnderstandingObserver : BaseSpatialObserver, IMixedRealitySceneUnderstandingObserver
    {
        public CalriniaStreamSceneUnderstandingObserver(IMixedRealitySpatialAwarenessSystem spatialAwarenessSystem, string name = null, uint priority = DefaultPriority, BaseMixedRealityProfile profile = null)
            : base(spatialAwarenessSystem, name, priority, profile)
        {
            ReadProfile();
        }

        private static readonly ProfilerMarker UpdatePerfMarker = new ProfilerMarker("[MRTK] CalriniaStreamSceneUnderstandingObserver.Update");
        private static readonly ProfilerMarker ResumePerfMarker = new ProfilerMarker("[MRTK] CalriniaStreamSceneUnderstandingObserver.Resume");
        private static readonly ProfilerMarker SuspendPerfMarker = new ProfilerMarker("[MRTK] CalriniaStreamSceneUnderstandingObserver.Suspend");
        private static readonly ProfilerMarker ClearObservationsPerfMarker = new ProfilerMarker("[MRTK] CalriniaStreamSceneUnderstandingObserver.ClearObservations");
        private static readonly ProfilerMarker UpdateObserverPerfMarker = new ProfilerMarker("[MRTK] CalriniaStreamSceneUnderstandingObserver.UpdateObserver");
        private static readonly ProfilerMarker UpdateMeshesPerfMarker = new ProfilerMarker("[MRTK] CalriniaStreamSceneUnderstandingObserver.UpdateMeshes");
        private static readonly ProfilerMarker UpdatePlanesPerfMarker = new ProfilerMarker("[MRTK] CalriniaStreamSceneUnderstandingObserver.UpdatePlanes");
        private static readonly ProfilerMarker RequestMeshPerfMarker = new ProfilerMarker("[MRTK] CalriniaStreamSceneUnderstandingObserver.RequestMesh");
        private static readonly ProfilerMarker RequestPlanePerfMarker = new ProfilerMarker("[MRTK] CalriniaStreamSceneUnderstandingObserver.RequestPlane");
        private static readonly ProfilerMarker RemoveSceneObjectPerfMarker = new ProfilerMarker("[MRTK] CalriniaStreamSceneUnderstandingObserver.RemoveSceneObject");
        private static readonly ProfilerMarker ReclaimSceneObjectPerfMarker = new ProfilerMarker("[MRTK] CalriniaStreamSceneUnderstandingObserver.ReclaimSceneObject");
        private static readonly ProfilerMarker MeshGenerationActionPerfMarker = new ProfilerMarker("[MRTK] CalriniaStreamSceneUnderstandingObserver.MeshGenerationAction");

        /// <summary>
        /// Event sent whenever a scene object is added.
        /// </summary>
        protected static readonly ExecuteEvents.EventFunction<IMixedRealitySpatialAwarenessObservationHandler<SpatialAwarenessSceneObject>> OnSceneObjectAdded =
            delegate (IMixedRealitySpatialAwarenessObservationHandler<SpatialAwarenessSceneObject> handler, BaseEventData eventData)
            {
                MixedRealitySpatialAwarenessEventData<SpatialAwarenessSceneObject> spatialEventData = ExecuteEvents.ValidateEventData<MixedRealitySpatialAwarenessEventData<SpatialAwarenessSceneObject>>(eventData);
                handler.OnObservationAdded(spatialEventData);
            };

        /// <summary>
        /// Event sent whenever a scene object is updated.
        /// </summary>
        protected static readonly ExecuteEvents.EventFunction<IMixedRealitySpatialAwarenessObservationHandler<SpatialAwarenessSceneObject>> OnSceneObjectUpdated =
            delegate (IMixedRealitySpatialAwarenessObservationHandler<SpatialAwarenessSceneObject> handler, BaseEventData eventData)
            {
                MixedRealitySpatialAwarenessEventData<SpatialAwarenessSceneObject> spatialEventData = ExecuteEvents.ValidateEventData<MixedRealitySpatialAwarenessEventData<SpatialAwarenessSceneObject>>(eventData);
                handler.OnObservationUpdated(spatialEventData);
            };

        /// <summary>
        /// Event sent whenever a scene object is removed.
        /// </summary>
        protected static readonly ExecuteEvents.EventFunction<IMixedRealitySpatialAwarenessObservationHandler<SpatialAwarenessSceneObject>> OnSceneObjectRemoved =
            delegate (IMixedRealitySpatialAwarenessObservationHandler<SpatialAwarenessSceneObject> handler, BaseEventData eventData)
            {
                MixedRealitySpatialAwarenessEventData<SpatialAwarenessSceneObject> spatialEventData = ExecuteEvents.ValidateEventData<MixedRealitySpatialAwarenessEventData<SpatialAwarenessSceneObject>>(eventData);
                handler.OnObservationRemoved(spatialEventData);
            };

        private SpatialAwarenessSurfaceTypes _surfaceTypes = SpatialAwarenessSurfaceTypes.Unknown;

        private bool _requestMeshData = false;
        private bool _requestPlaneData = false;
        private bool _requestWorldMesh = false;

        private float m_meshDensity = 0.0f;

        private bool _autoUpdate = false;
        private bool _updateOnDemand = false;

        private XRMeshSubsystem _meshSubsystem = null;
        private IsarXRPlaneSubsystem _planeSubsystem = null;

        private float _lastUpdated = 0;

        private readonly List<MeshInfo> _meshInfos = new List<MeshInfo>();

        private readonly Dictionary<int, SpatialAwarenessSceneObject> _sceneObjects = new Dictionary<int, SpatialAwarenessSceneObject>();

        private MixedRealitySpatialAwarenessEventData<SpatialAwarenessSceneObject> _sceneEventData;
        private SpatialAwarenessSceneObject _outstandingMeshObject = null;

        private GameObject _observedObjectParent = null;

        private IReadOnlyList<CalriniaStreamSceneUnderstandingObserver> _observersCache = null;

        private GameObject _spareSceneObject = null;
        private NativeArray<Vector2> _boundary;

        private readonly Queue<MeshInfo> _meshWorkQueue = new Queue<MeshInfo>();
        private readonly Queue<BoundedPlane> _planeWorkQueue = new Queue<BoundedPlane>();

        #region Public Properties

        /// <summary>
        /// Controls whether or not scene meshes or planes will be created through scripting
        /// If true, the CalriniaStreamSceneUnderstandingObserver will publish IDs and meshes/planes through SceneObjects
        /// If AlwaysUpdate is false, mesh data will not update automatically in this case.
        /// If false, the CalriniaStreamSceneUnderstandingObserver will publish IDs but not meshes/planes through SceneObjects
        /// </summary>
        public bool RequestMeshData
        {
            get => _requestMeshData;
            set
            {
                if (value)
                {
                    StartMeshSubsystem();
                }
                else
                {
                    StopMeshSubsystem();
                }

                // The subsystem is started or stopped before the flag is stored; a null subsystem
                // leaves only the flag changed.
                _requestMeshData = value;
            }
        }

        public bool RequestPlaneData
        {
            get => _requestPlaneData;
            set
            {
                if (value)
                {
                    StartPlaneSubsystem();
                }
                else
                {
                    StopPlaneSubsystem();
                }

                _requestPlaneData = value;
            }
        }

        /// <summary>
        /// Indicates if the SceneUnderstandingManager should create game objects or simply raise events for data providers to create objects. Defaults to true.
        /// </summary>
        public bool CreateGameObjects { get; set; }

        /// <summary>
        /// Get observed scene objects in the scene understanding observer by their point in time persistent unique ID.
        /// </summary>
        public IReadOnlyDictionary<int, SpatialAwarenessSceneObject> SceneObjects => _sceneObjects;

        /// <summary>
        /// When Auto Update is true, controls the radius around origin where the spatial observer will constrain scene understanding updates to.  
        /// </summary>
        public float QueryRadius
        {
            get => ObservationExtents.x;
            set
            {
                Vector3 volume = ObservationExtents;
                // Only the horizontal extents change; the height (y) of the observation volume is
                // kept.
                ObservationExtents = new Vector3(value, volume.y, value);
                MeshSubsystem?.SetBoundingVolume(ObserverOrigin, ObservationExtents);
            }
        }

        /// <summary>
        /// Defines which surface types the observer should respond to.
        /// Currently only supports SurfaceTypes.Floor, SurfaceTypes.Ceiling, SurfaceTypes.Wall, SurfaceTypes.Platform, SurfaceTypes.WorldMesh. Specific plane classification not (yet) available
        /// for Calrinia Stream will fail silently;.
        /// Example: to stop all plane updates, remove the corresponding flags from SurfaceTypes with observer.SurfaceTypes &= ~(SurfaceTypes.Floor | SurfaceTypes.Ceiling | SurfaceTypes.Wall | SurfaceTypes.Platform).
        /// </summary>
        public SpatialAwarenessSurfaceTypes SurfaceTypes
        {
            get => _surfaceTypes;
            set
            {
                _surfaceTypes = value;

                if (PlaneSubsystem != null)
                {
                    PlaneSubsystem.RequestedPlaneTypes = ToPlaneTypes(value);
                }

                // World mesh objects are requested and instantiated only while the World flag is
                // set, independently of RequestMeshData.
                _requestWorldMesh = _surfaceTypes.HasFlag(SpatialAwarenessSurfaceTypes.World);
            }
        }

        /// <summary>
        /// Controls the level of triangle density for generated surfaces.
        /// </summary>
        public SpatialAwarenessMeshLevelOfDetail WorldMeshLevelOfDetail
        {
            // The density maps back to an enum value by doubling: 0.5 gives (int)(1.01) = 1, and
            // 1.0 gives 2; the 0.01 guards against float values just below a whole number
            // truncating down.
            get => (SpatialAwarenessMeshLevelOfDetail)(int)((m_meshDensity * 2) + .01f);
            set
            {
                if (value == SpatialAwarenessMeshLevelOfDetail.Unlimited)
                {
                    m_meshDensity = 1f;
                }
                else
                {
                    // Level of detail values are halved into a 0 to 1 density: for example 1
                    // becomes 0.5 and 2 becomes 1.0, the same density Unlimited sets.
                    m_meshDensity = (int)value / 2f;
                }

                if (MeshSubsystem != null)
                {
                    MeshSubsystem.meshDensity = m_meshDensity;
                }
            }
        }

        /// <summary>
        /// When true, instances of mesh geometry returned by observer will not be recycled as the user moves through the environment.
        /// This should be true if you need per instance knowledge of individual surfaces created by the observer.
        /// This should be false if you don't need that information, as it will improve performance from more efficient mesh management in multiple subsystems.
        /// Scene Understanding does not support Persistent flag
        /// </summary>
        public bool UsePersistentObjects
        {
            get { return false; }
            set
            {
                if (value)
                {
                    Debug.Log("Scene Understanding Observer does not support Persistent Objects toggle.");
                }
            }
        }

        /// <summary>
        /// Limit how many objects are instantiated per frame to help with instantiation spikes.
        /// Must be > 0.
        /// Scene Understanding implementation does not expose quad instantiation, user instantiation of quads will fail silently, only 1 instantiation per frame supported.
        /// </summary>
        public int InstantiationBatchRate
        {
            get { return 1; }
            set
            {
                if (value != 1)
                {
                    Debug.Log("Scene Understanding Observer only supports 1 instantiation per frame.");
                }
            }
        }

        /// <summary>
        /// Scene Understanding does not support RequestOcclusionMask.
        /// </summary>
        public bool RequestOcclusionMask
        {
            get { return false; }
            set
            {
                if (value)
                {
                    Debug.Log("Scene Understanding Observer does not support Occlusion Mask.");
                }
            }
        }

        /// <summary>
        /// Scene Understanding does not support InferRegions.
        /// </summary>
        public bool InferRegions
        {
            get { return false; }
            set
            {
                if (value)
                {
                    Debug.Log("Scene Understanding Observer does not support Inferred Regions.");
                }
            }
        }

        /// <summary>
        /// Amount of time (in seconds) between initialization of the SU observer and the first update of scene data.
        /// Scene Understanding does not support firstAutoUpdateDelay.
        /// </summary>
        public float FirstAutoUpdateDelay
        {
            get { return 0; }
            set
            {
                if (value != 0)
                {
                    Debug.Log("Scene Understanding Observer does not support First Auto Update Delay.");
                }
            }
        }

        #endregion Public Properties

        #region Public methods

        /// <summary>
        /// Saves the scene in SuperSpatialMapper object mesh format.
        /// Scene Understanding does not support Scene Saving as the data set is generated on device.
        /// </summary>
        public void SaveScene(string filenamePrefix)
        {
            Debug.Log("Scene Understanding Observer does not support scene saving.");
        }

        /// <summary>
        /// Finds a placement position for an object on the quad with the given id.
        /// The position returned is the position of the scene object holding the quad.
        /// </summary>
        /// <param name="quadId">the id of the scene object holding the quad</param>
        /// <param name="objExtents">the extents of the object to place</param>
        /// <param name="placementPosOnQuad">the resulting placement position</param>
        /// <returns>true</returns>
        public bool TryFindCentermostPlacement(int quadId, UnityEngine.Vector2 objExtents, out Vector3 placementPosOnQuad)
        {
            // Throws KeyNotFoundException if no scene object has this id; objExtents is not used,
            // so the result is just the object position.
            placementPosOnQuad = _sceneObjects[quadId].Position;

            return true;
        }

        public bool AutoUpdate
        {
            get => _autoUpdate;
            set
            {
                if (value)
                {
                    StartMeshSubsystem();
                    StartPlaneSubsystem();
                }
                else
                {
                    StopMeshSubsystem();
                    StopPlaneSubsystem();
                }

                 // AutoUpdate starts and stops both subsystems, so turning it off also stops data
                 // for on-demand updates until something starts them again.
                 _autoUpdate = value;
            }
        }

        public bool UpdateOnceInitialized { get; set; }

        /// <summary>
        /// Triggers a manual update of scene understanding.
        /// </summary>
        public void UpdateOnDemand()
        {
            if (!MixedRealityToolkit.Instance.ActiveProfile.IsSpatialAwarenessSystemEnabled || Service == null)
            {
                return;
            }

            _updateOnDemand = true;
        }

        public override void Initialize()
        {
            base.Initialize();

            if (Service == null || MeshSubsystem == null || PlaneSubsystem == null)
            {
                return;
            }

            // The event data is created only if the service and both subsystems exist; methods
            // that raise events use it without a null check.
            _sceneEventData =new MixedRealitySpatialAwarenessEventData<SpatialAwarenessSceneObject>(EventSystem.current);

            if (UpdateOnceInitialized)
            {
                // The initial update runs only when both subsystems were available at
                // initialization.
                UpdateSubsystems();
                _lastUpdated = Time.time;
            }
        }

        public override void Enable()
        {
            // Before any loader decision is available, enabling is deferred until one exists and
            // then retried.
            if (!IsActiveLoader.HasValue)
            {
                IsEnabled = false;
                EnableIfLoaderBecomesActive();
                return;
            }

            if (!IsActiveLoader.Value)
            {
                IsEnabled = false;
                return;
            }

            base.Enable();
        }

        public override void Update()
        {
            using (UpdatePerfMarker.Auto())
            {
                if (!IsEnabled)
                {
                    return;
                }

                base.Update();

                if (AutoUpdate)
                {
                    UpdateObserver();
                }
                else if (_updateOnDemand)
                {
                    UpdateObserver();

                    // On-demand mode keeps running frames until both queues are empty, so one
                    // UpdateOnDemand call fetches changes and then builds every resulting object
                    // across several frames.
                    if (_meshWorkQueue.Count == 0 && _planeWorkQueue.Count == 0)
                    {
                        // Once we've generated all scene objects, we're done!
                        _updateOnDemand = false;
                    }
                }
            }
        }

        public override void Resume()
        {
            if (IsRunning)
            {
                Debug.LogWarning("The Scene Understanding observer is already running.");
                return;
            }

            using (ResumePerfMarker.Auto())
            {
                StartMeshSubsystem();
                StartPlaneSubsystem();

                _lastUpdated = 0f;
                // Resetting the buffer to default drops the reference disposed in Suspend, so
                // GetBoundary allocates a new one.
                _boundary = default;

                IsRunning = true;
            }
        }

        public override void Suspend()
        {
            if (!IsRunning)
            {
                Debug.LogWarning("Scene Understanding observer is already stopped.");
                return;
            }

            using (SuspendPerfMarker.Auto())
            {
                StopMeshSubsystem();
                StopPlaneSubsystem();

                if (_boundary.IsCreated)
                {
                    _boundary.Dispose();
                }
                IsRunning = false;

                // Queued work is dropped on suspend; changes already taken from the subsystems are
                // not fetched again.
                _meshWorkQueue.Clear();
                _planeWorkQueue.Clear();
            }
        }

        public override void ClearObservations()
        {
            using (ClearObservationsPerfMarker.Auto())
            {
                bool runningState = false;

                if (IsRunning)
                {
                    runningState = true;
                    // Suspending first stops the subsystems and empties the work queues so no
                    // queued entry refers to an object being cleared; the previous running state
                    // is restored afterwards.
                    Suspend();
                }

                CleanupInstantiatedSceneObjects();

                foreach (var sceneObjectEntry in _sceneObjects)
                {
                    SpatialAwarenessSceneObject observerObject = sceneObjectEntry.Value;

                    // Removal is announced with a null object, only the id, for every object that
                    // existed.
                    _sceneEventData.Initialize(this, observerObject.Id, null);
                    Service?.HandleEvent(_sceneEventData, OnSceneObjectRemoved);
                }

                _sceneObjects.Clear();

                if (runningState)
                {
                    Resume();
                }
            }
        }

        #endregion Public methods

        #region Private Methods

        enum ObserverState
        {
            Idle,
            GetScene,
            GetSceneTransform,
            Working
        };

        #region Accessors

        // It's unfortunate that XRMeshSubsystem's running value is not 100% accurate (ex. the instance will still have
        // running set to true despite a call to stop on the instance). This will return the null instance should  running state be
        // false.
        private XRMeshSubsystem MeshSubsystem => (_meshSubsystem?.running == true) ? _meshSubsystem : _meshSubsystem = IsActiveLoader.GetValueOrDefault() ? XRGeneralSettings.Instance.Manager.activeLoader.GetLoadedSubsystem<XRMeshSubsystem>() : null;

        /// <summary>
        /// The cast assumes the loaded plane subsystem is the IsarXRPlaneSubsystem type and throws
        /// otherwise.
        /// </summary>
        private IsarXRPlaneSubsystem PlaneSubsystem => (_planeSubsystem?.running == true) ? _planeSubsystem : _planeSubsystem = IsActiveLoader.GetValueOrDefault() ? (IsarXRPlaneSubsystem)XRGeneralSettings.Instance.Manager.activeLoader.GetLoadedSubsystem<XRPlaneSubsystem>() : null;

        public Material DefaultMaterial { get; set; }
        public Material DefaultWorldMeshMaterial { get; set; }

        /// <summary>
        /// The parent is created lazily on first use and cached afterwards.
        /// </summary>
        private GameObject ObservedObjectParent => (_observedObjectParent != null) ? _observedObjectParent : _observedObjectParent = Service?.CreateSpatialAwarenessObservationParent(nameof(CalriniaStreamSceneUnderstandingObserver));

        #endregion Accessors

        /// <summary>
        /// Read the observer's configuration profile, and set the observer parameters accordingly.
        /// </summary>
        private void ReadProfile()
        {
            if (ConfigurationProfile == null)
            {
                return;
            }

            if (ConfigurationProfile is not CalriniaStreamSceneUnderstandingObserverProfile profile)
            {
                Debug.LogError("Scene Understanding Observer's configuration profile must be a Calrinia Stream Scene Understanding Observer Profile.");
                return;
            }

            // Order matters: SurfaceTypes is set before the subsystems read it, and QueryRadius
            // last so the bounding volume uses the final extents.
            AutoUpdate = profile.AutoUpdate;
            UpdateOnceInitialized = profile.UpdateOnceInitialized;
            DefaultMaterial = profile.DefaultMaterial;
            DefaultWorldMeshMaterial = profile.DefaultWorldMeshMaterial;
            SurfaceTypes = profile.SurfaceTypes;
            RequestMeshData = profile.RequestMeshData;
            RequestPlaneData = profile.RequestPlaneData;
            CreateGameObjects = profile.CreateGameObjects;
            UpdateInterval = profile.UpdateInterval;
            WorldMeshLevelOfDetail = profile.WorldMeshLevelOfDetail;
            QueryRadius = profile.QueryRadius;
        }

        /// <summary>
        /// Waits for an XR manager to become active, then enables the observer.
        /// </summary>
        private async void EnableIfLoaderBecomesActive()
        {
            // Awaiting WaitUntil relies on an awaiter extension for Unity yield instructions, and
            // polls until the loader state is known.
            await new WaitUntil(() => IsActiveLoader.HasValue);

            if (IsActiveLoader.Value)
            {
                Enable();
            }
        }

        /// <summary>
        /// Takes the supplied scene object, creates a MRTK game object in the current scene.
        /// </summary>
        /// <param name="sceneObject">
        /// the scene object in Calrinia Stream format
        /// </param>
        private void InstantiateSceneObject(SpatialAwarenessSceneObject sceneObject)
        {
            sceneObject.GameObject.name = $"{sceneObject.SurfaceType} - {sceneObject.Id}";
            sceneObject.GameObject.layer = DefaultPhysicsLayer;

            sceneObject.GameObject.transform.SetParent(ObservedObjectParent.transform);
            sceneObject.GameObject.transform.position = sceneObject.Position;
            sceneObject.GameObject.transform.localRotation = sceneObject.Rotation;
            sceneObject.GameObject.transform.localScale = Vector3.one;

            // A mesh object is given a renderer and collider only when world meshes are both
            // requested and allowed by SurfaceTypes.
            if (RequestMeshData && _requestWorldMesh)
            {
                foreach (SpatialAwarenessSceneObject.MeshData meshData in sceneObject.Meshes)
                {
                    InstantiateMesh(meshData, sceneObject);
                }
            }

            // Plane objects get a renderer and box collider; the collider is 1 cm thick in local y
            // with x and z twice the plane's half-size extents.
            if (RequestPlaneData)
            {
                foreach (SpatialAwarenessSceneObject.QuadData quadData in sceneObject.Quads)
                {
                    InstantiatePlane(quadData, sceneObject);
                }
            }
        }

        /// <summary>
        /// Takes the supplied mesh data extracted from the current scene object, creates a mesh under MRTK in the current scene.
        /// </summary>
        /// <param name="meshData"> 
        /// the data describing the mesh data in the Calrinia Stream format.
        /// </param>
        /// <param name="sceneObject">
        /// the scene object in Calrinia Stream format the mesh data will fall under
        /// </param>
        private void InstantiateMesh(SpatialAwarenessSceneObject.MeshData meshData, SpatialAwarenessSceneObject sceneObject)
        {
            var meshObject = sceneObject.GameObject;
            meshObject.name = $"{sceneObject.SurfaceType} {sceneObject.Id}";
            meshData.GameObject = meshObject;

            MeshFilter filter = meshObject.GetComponent<MeshFilter>();
            // The filter already holds this same mesh; the assignment reads it through the mesh
            // property.
            filter.mesh = sceneObject.Filter.mesh;

            MeshRenderer renderer = meshObject.AddComponent<MeshRenderer>();
            renderer.sharedMaterial = DefaultWorldMeshMaterial;

            MeshCollider collider = meshObject.AddComponent<MeshCollider>();
            collider.sharedMesh = filter.mesh;
        }

        /// <summary>
        /// Takes the supplied quad data extracted from the current scene object, and creates a plane geometry under MRTK in the current scene.
        /// </summary>
        /// <param name="quadData"> 
        /// the data describing the quad data in the Calrinia Stream format
        /// </param>
        /// <param name="sceneObject">
        /// the scene object in Calrinia Stream format the quad data will fall under
        /// </param>
        private void InstantiatePlane(SpatialAwarenessSceneObject.QuadData quadData, SpatialAwarenessSceneObject sceneObject)
        {
            GameObject quadObject = sceneObject.GameObject;
            quadObject.name = $"{sceneObject.SurfaceType} {sceneObject.Id}";
            quadData.GameObject = quadObject;

            MeshFilter sourceFilter = quadObject.GetComponent<MeshFilter>();
            sourceFilter.mesh = sceneObject.Filter.mesh;

            MeshRenderer renderer = quadObject.AddComponent<MeshRenderer>();
            renderer.sharedMaterial = DefaultMaterial;

            BoxCollider collider = quadObject.AddComponent<BoxCollider>();
            collider.size = new Vector3(quadData.Extents.x * 2f, .01f, quadData.Extents.y * 2f);
        }

        /// <summary>
        /// Converts a calrinia stream plane classification into MRTK spatial awareness type for the plane observer.
        /// </summary>
        /// <param name="classification">
        /// the plane classification from the Calrinia Stream plane subsystem
        /// </param>
        /// <returns>
        /// MRTK spatial awareness surface type.
        /// </returns>
        private SpatialAwarenessSurfaceTypes ToSpatialAwarenessSurfaceType(PlaneClassification classification)
        {
            switch (classification)
            {
                // Any classification without a case here, including ones not yet known, becomes
                // Unknown.
                default:
                    return SpatialAwarenessSurfaceTypes.Unknown;
                case PlaneClassification.Floor:
                    return SpatialAwarenessSurfaceTypes.Floor;
                case PlaneClassification.Ceiling:
                    return SpatialAwarenessSurfaceTypes.Ceiling;
                case PlaneClassification.Wall:
                    return SpatialAwarenessSurfaceTypes.Wall;
                case PlaneClassification.Table:
                    // Tables are reported as MRTK platforms.
                    return SpatialAwarenessSurfaceTypes.Platform;
            }
        }

        private IsarXRPlaneSubsystem.PlaneTypes ToPlaneTypes(SpatialAwarenessSurfaceTypes types)
        {
            IsarXRPlaneSubsystem.PlaneTypes planeTypes = IsarXRPlaneSubsystem.PlaneTypes.None;
            if(types.HasFlag(SpatialAwarenessSurfaceTypes.Floor))
            {
                planeTypes |= IsarXRPlaneSubsystem.PlaneTypes.HorizontalDown;
            }
            if (types.HasFlag(SpatialAwarenessSurfaceTypes.Ceiling))
            {
                planeTypes |= IsarXRPlaneSubsystem.PlaneTypes.HorizontalUp;
            }
            if (types.HasFlag(SpatialAwarenessSurfaceTypes.Wall))
            {
                planeTypes |= IsarXRPlaneSubsystem.PlaneTypes.Vertical;
            }
            if (types.HasFlag(SpatialAwarenessSurfaceTypes.Platform))
            {
                planeTypes |= IsarXRPlaneSubsystem.PlaneTypes.Table;
            }
            // Unknown or Background asks the plane subsystem for every plane type without a
            // dedicated MRTK surface type.
            if (types.HasFlag(SpatialAwarenessSurfaceTypes.Unknown) || types.HasFlag(SpatialAwarenessSurfaceTypes.Background))
            {
                planeTypes |= IsarXRPlaneSubsystem.PlaneTypes.NoLabel;
                planeTypes |= IsarXRPlaneSubsystem.PlaneTypes.Seat;
                planeTypes |= IsarXRPlaneSubsystem.PlaneTypes.Bed;
            }
            return planeTypes;
        }

        private bool? IsActiveLoader
        {
            get
            {
                if (XRGeneralSettings.Instance != null
                   && XRGeneralSettings.Instance.Manager != null
                   && XRGeneralSettings.Instance.Manager.activeLoader != null)
                {
                    // The observer list is looked up only once the service is initialized, and
                    // retried while it is empty.
                    if ((_observersCache == null) || (_observersCache.Count == 0))
                    {
                        if (Service is IMixedRealityDataProviderAccess access && Service is IMixedRealityServiceState state && state.IsInitialized)
                        {
                            _observersCache = access.GetDataProviders<CalriniaStreamSceneUnderstandingObserver>();
                        }
                    }

                    // Outside of playmode tests, it should never be null. Inside of playtests, its useful to keep it null and it doesn't
                    // affect functionality because there's no way to have multiple observers while playtesting.
                    return (_observersCache == null) || _observersCache.Count(observer => (observer != this) && observer.IsActiveLoader.GetValueOrDefault()) == 0;
                }

                // No XR manager or no active loader means false, not null; null is returned only
                // through the branch above never, so Enable waits only when IsActiveLoader has no
                // value.
                return false;
            }
        }

        /// <summary>
        /// Periodically called to update mesh and plane data as well as instantiating requested scene data.
        /// </summary>
        private void UpdateObserver()
        {
            if (Service == null || MeshSubsystem == null || PlaneSubsystem == null)
            {
                return;
            }

            using (UpdateObserverPerfMarker.Auto())
            {
                if (!IsRunning)
                {
                    return;
                }

                if (_meshWorkQueue.Count > 0 || _planeWorkQueue.Count > 0)
                {
                    // At most one mesh and one plane are processed per frame, which spreads object
                    // creation over frames; a mesh waits while a previous generation is still
                    // outstanding.
                    if (_meshWorkQueue.Count > 0 && _outstandingMeshObject == null && RequestMeshData && _requestWorldMesh)
                    {
                        if (_meshWorkQueue.TryDequeue(out MeshInfo meshInfo))
                        {
                            RequestMesh(meshInfo);
                        }
                    }

                    if (_planeWorkQueue.Count > 0 && RequestPlaneData)
                    {
                        if (_planeWorkQueue.TryDequeue(out BoundedPlane boundedPlane))
                        {
                            RequestPlane(boundedPlane);
                        }
                    }

                    // While queued work remains, no new subsystem query is made, so the queues
                    // drain before fresh changes are fetched.
                    return;
                }

                // UpdateInterval is in the same units as Time.time (seconds); _lastUpdated is
                // reset to 0 on Resume so the first running update happens as soon as the interval
                // has passed since startup.
                if (Time.time - _lastUpdated >= UpdateInterval)
                {
                    UpdateSubsystems();
                    _lastUpdated = Time.time;
                }
            }
        }

        /// <summary>
        /// Updates all enabled subsystems (Meshing and Planes currently supported).
        /// </summary>
        private void UpdateSubsystems()
        {
            MeshSubsystem.SetBoundingVolume(ObserverOrigin, ObservationExtents);

            if (RequestMeshData)
            {
                if (MeshSubsystem.TryGetMeshInfos(_meshInfos))
                {
                    UpdateMeshes(_meshInfos);
                }
            }

            if (RequestPlaneData)
            {
                UpdatePlanes();
            }
        }

        /// <summary>
        /// Updates the meshes by checking for changes in XRMeshSubsystem's mesh manager, and requesting them as needed, or cleaning up
        /// updated/removed meshes as needed.
        /// </summary>
        private void UpdateMeshes(List<MeshInfo> meshInfos)
        {
            if (!IsRunning)
            {
                return;
            }

            using (UpdateMeshesPerfMarker.Auto())
            {
                foreach (MeshInfo meshInfo in meshInfos)
                {
                    // Switch cases fall through to next case unless break
                    switch (meshInfo.ChangeState)
                    {
                        //added
                        case MeshChangeState.Added:
                        //updated
                        case MeshChangeState.Updated:
                            _meshWorkQueue.Enqueue(meshInfo);
                            break;
                        //removed
                        case MeshChangeState.Removed:
                            // Ids are the hash of the MeshId, the same key RequestMesh stores
                            // under; removing an id that was never added does nothing.
                            RemoveSceneObject(meshInfo.MeshId.GetHashCode());
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Updates the planes representing significant geometry in the scene: this particular feature is likely exclusive to HoloLens and
        /// uses a 3rd party XRSubsystem.
        /// </summary>
        private void UpdatePlanes()
        {
            if (!IsRunning)
            {
                return;
            }

            using (UpdatePlanesPerfMarker.Auto())
            {
                // Get the changes since the last call.
                using (TrackableChanges<BoundedPlane> planeChanges = PlaneSubsystem.GetChanges(Allocator.Temp))
                {
                    // Iterate planes that have been added since the last call.
                    foreach (BoundedPlane newPlane in planeChanges.added)
                    {
                        _planeWorkQueue.Enqueue(newPlane);
                    }

                    // Iterate planes that have been updated since the last call.
                    foreach (BoundedPlane updatedPlane in planeChanges.updated)
                    {
                        _planeWorkQueue.Enqueue(updatedPlane);
                    }

                    // Iterate planes that have been removed since the last call.
                    foreach (TrackableId removedPlane in planeChanges.removed)
                    {
                        // Plane ids use the hash of the TrackableId, the same key RequestPlane
                        // stores under.
                        RemoveSceneObject(removedPlane.GetHashCode());
                    }
                }
            }
        }

        /// <summary>
        /// Requests the mesh data from XRMeshSubsystem.
        /// </summary>
        private void RequestMesh(MeshInfo mesh)
        {
            using (RequestMeshPerfMarker.Auto())
            {
                if (_sceneObjects.TryGetValue(mesh.MeshId.GetHashCode(), out SpatialAwarenessSceneObject value))
                {
                    _outstandingMeshObject = value;
                    // A scene object already exists for this id, so its existing mesh is
                    // regenerated in place and the completion reports an update rather than an
                    // add.
                    MeshSubsystem.GenerateMeshAsync(mesh.MeshId, _outstandingMeshObject.Filter.mesh, null, MeshVertexAttributes.Normals, (meshGenerationResult) => MeshGenerationAction(meshGenerationResult));
                }
                else
                {
                    SpatialAwarenessSceneObject.MeshData meshData = new SpatialAwarenessSceneObject.MeshData
                    {
                        Id = mesh.MeshId.GetHashCode()
                    };

                    // The id is the hash of the MeshId, matching the key used for lookups and
                    // removal; the object is not added to SceneObjects until generation succeeds.
                    SpatialAwarenessSceneObject newSceneObject = SpatialAwarenessSceneObject.Create(mesh.MeshId.GetHashCode(), SpatialAwarenessSurfaceTypes.World, Vector3.zero, Quaternion.identity, new List<SpatialAwarenessSceneObject.QuadData>(), new List<SpatialAwarenessSceneObject.MeshData>(new SpatialAwarenessSceneObject.MeshData[] { meshData }));
                    newSceneObject.GameObject = new GameObject();
                    newSceneObject.Filter = newSceneObject.GameObject.AddComponent<MeshFilter>();
                    newSceneObject.Filter.mesh = new Mesh();
                    // Only one mesh generation is in flight at a time: UpdateObserver dequeues no
                    // further mesh while this is non-null, and MeshGenerationAction clears it on
                    // every handled status.
                    _outstandingMeshObject = newSceneObject;

                    MeshSubsystem.GenerateMeshAsync(mesh.MeshId, newSceneObject.Filter.mesh, null, MeshVertexAttributes.Normals, (meshGenerationResult) => MeshGenerationAction(meshGenerationResult));
                }
            }
        }

        /// <summary>
        /// Requests the mesh data from ARPlaneSubsystem.
        /// </summary>
        private void RequestPlane(BoundedPlane plane)
        {
            using (RequestPlanePerfMarker.Auto())
            {
                if (_sceneObjects.TryGetValue(plane.trackableId.GetHashCode(), out SpatialAwarenessSceneObject value))
                {
                    // An existing plane object holds exactly one quad, created in the else branch
                    // below, so index 0 is the plane's quad; its pose and classification are not
                    // refreshed here.
                    value.Quads[0].Extents = plane.extents;

                    GeneratePlanes(value, plane);
                }
                else
                {
                    SpatialAwarenessSceneObject.QuadData quadData = new SpatialAwarenessSceneObject.QuadData
                    {
                        Id = plane.trackableId.GetHashCode(),
                        Extents = plane.extents
                    };

                    SpatialAwarenessSceneObject newSceneObject = SpatialAwarenessSceneObject.Create(plane.trackableId.GetHashCode(), ToSpatialAwarenessSurfaceType(plane.classification), plane.pose.position, plane.pose.rotation, new List<SpatialAwarenessSceneObject.QuadData>(new SpatialAwarenessSceneObject.QuadData[] { quadData }), new List<SpatialAwarenessSceneObject.MeshData>());
                    newSceneObject.GameObject = new GameObject();
                    newSceneObject.Filter = newSceneObject.GameObject.AddComponent<MeshFilter>();

                    GeneratePlanes(newSceneObject, plane);
                }
            }
        }

        /// <summary>
        /// Removes an existing scene object under MRTK.
        /// </summary>
        private void RemoveSceneObject(int id)
        {
            using (RemoveSceneObjectPerfMarker.Auto())
            {
                if (_sceneObjects.TryGetValue(id, out SpatialAwarenessSceneObject value))
                {
                    // The entry is removed before reclaiming so the id can be re-added by a later
                    // Added change without colliding.
                    _sceneObjects.Remove(id);

                    ReclaimSceneObject(value);

                    _sceneEventData.Initialize(this, id, null);
                    Service?.HandleEvent(_sceneEventData, OnSceneObjectRemoved);
                }
            }
        }

        /// <summary>
        /// Reclaims a scene object for removal and potential re-use.
        /// </summary>
        private void ReclaimSceneObject(SpatialAwarenessSceneObject availableSceneObject)
        {
            using (ReclaimSceneObjectPerfMarker.Auto())
            {
                availableSceneObject.Meshes.Clear();
                availableSceneObject.Quads.Clear();
                // Clearing the mesh keeps the Mesh instance itself, which stays attached to the
                // spare GameObject.
                availableSceneObject.Filter.mesh.Clear();

                // One removed GameObject is kept inactive as a spare; any further removals are
                // destroyed.
                if (_spareSceneObject == null)
                {
                    availableSceneObject.GameObject.name = "Unused Scene Object";
                    availableSceneObject.GameObject.SetActive(false);

                    _spareSceneObject = availableSceneObject.GameObject;
                }
                else
                {
                    UnityEngine.Object.Destroy(availableSceneObject.GameObject);
                }
            }
        }

        /// <summary>
        /// Destroy any existing, instantiated scene objects.
        /// </summary>
        private void CleanupInstantiatedSceneObjects()
        {
            if (CreateGameObjects)
            {
                foreach (KeyValuePair<int, SpatialAwarenessSceneObject> keyValuePair in _sceneObjects)
                {
                    UnityEngine.Object.Destroy(keyValuePair.Value.GameObject);
                    UnityEngine.Object.Destroy(keyValuePair.Value.GameObject);
                }
            }
        }

        /// <summary>
        /// Once the XRMeshSubsystem denotes a mesh is ready, this generates a scene object representing scene understanding generated meshes.
        /// </summary>
        private void MeshGenerationAction(MeshGenerationResult meshGenerationResult)
        {
            if (!IsRunning)
            {
                _outstandingMeshObject = null;
                return;
            }

            using (MeshGenerationActionPerfMarker.Auto())
            {
                // A callback that arrives after Suspend or ClearObservations, or with nothing
                // requested, has no object to fill, so it is dropped.
                if (_outstandingMeshObject == null)
                {
                    Debug.LogWarning($"MeshGenerationAction called for mesh id {meshGenerationResult.MeshId} while no request was outstanding.");
                    return;
                }

                switch (meshGenerationResult.Status)
                {
                    case MeshGenerationStatus.Success:
                        SpatialAwarenessSceneObject observerObject = _outstandingMeshObject;
                        _outstandingMeshObject = null;

                        // An id already present means this was a regeneration of an existing
                        // object, so it is neither re-added nor re-instantiated, and an Updated
                        // event is raised instead of Added.
                        bool wasUpdated = _sceneObjects.ContainsKey(observerObject.Id);

                        if (!wasUpdated)
                        {
                            _sceneObjects.Add(observerObject.Id, observerObject);

                            if (CreateGameObjects)
                            {
                                InstantiateSceneObject(observerObject);
                            }
                        }

                        _sceneEventData.Initialize(this, observerObject.Id, observerObject);

                        Service?.HandleEvent(_sceneEventData, wasUpdated ? OnSceneObjectUpdated : OnSceneObjectAdded);
                        break;

                    // On failure the request is abandoned and the slot freed so the next queued
                    // mesh can be requested; the mesh is not re-queued, so it returns only if the
                    // subsystem reports it again.
                    case MeshGenerationStatus.InvalidMeshId:
                    case MeshGenerationStatus.Canceled:
                    case MeshGenerationStatus.UnknownError:
                        _outstandingMeshObject = null;
                        break;
                }
            }
        }

        /// <summary>
        /// Converts native plane data from ARFoundation classification into spatial awareness data external to ARFoundation, wraps upstream events. 
        /// </summary>
        private void GeneratePlanes(SpatialAwarenessSceneObject planeObject, BoundedPlane plane)
        {
            // The boundary buffer is persistent and reused across calls; GetBoundary resizes it as
            // needed, and it is disposed only in Suspend.
            PlaneSubsystem.GetBoundary(plane.trackableId, Allocator.Persistent, ref _boundary);
            // Vertices closer than 1e-6 are treated as coincident when building the plane mesh
            // from the boundary.
            ARPlaneMeshGenerators.GenerateMesh(planeObject.Filter.mesh, plane.pose, _boundary, 1e-6f);

            // Plane objects are added and announced immediately, unlike meshes which wait for the
            // async callback.
            bool wasUpdated = _sceneObjects.ContainsKey(planeObject.Id);
            if (!wasUpdated)
            {
                _sceneObjects.Add(planeObject.Id, planeObject);

                if (CreateGameObjects)
                {
                    InstantiateSceneObject(planeObject);
                }
            }

            _sceneEventData.Initialize(this, planeObject.Id, planeObject);
            Service?.HandleEvent(_sceneEventData, wasUpdated ? OnSceneObjectUpdated : OnSceneObjectAdded);
        }

        /// <summary>
        /// Starts the Calrinia Stream mesh subsystem and prepares for mesh data requests
        /// </summary>
        private void StartMeshSubsystem()
        {
            if ((MeshSubsystem != null) && !MeshSubsystem.running)
            {
                MeshSubsystem.Start();
                // The bounding volume and density are applied after Start, each time the subsystem
                // is started.
                MeshSubsystem.SetBoundingVolume(ObserverOrigin, ObservationExtents);
                MeshSubsystem.meshDensity = m_meshDensity;
            }
        }

        /// <summary>
        /// Stops the Calrinia Stream mesh subsystem.
        /// </summary>
        private void StopMeshSubsystem()
        {
            if ((MeshSubsystem != null) && MeshSubsystem.running)
            {
                MeshSubsystem.Stop();
            }
        }

        /// <summary>
        /// Starts the Calrinia Stream plane subsystem and prepares for plane requests.
        /// </summary>
        private void StartPlaneSubsystem()
        {
            if ((PlaneSubsystem != null) && !PlaneSubsystem.running)
            {
                PlaneSubsystem.Start();
                // Both horizontal and vertical detection is requested; which classifications are
                // reported is then filtered by RequestedPlaneTypes.
                PlaneSubsystem.requestedPlaneDetectionMode = PlaneDetectionMode.Horizontal | PlaneDetectionMode.Vertical;
                PlaneSubsystem.RequestedPlaneTypes = ToPlaneTypes(_surfaceTypes);
            }
        }

        /// <summary>
        /// Stops the Calrinia Stream plane subsystem.
        /// </summary>
        private void StopPlaneSubsystem()
        {
            if ((PlaneSubsystem != null) && PlaneSubsystem.running)
            {
                PlaneSubsystem.Stop();
            }
        }

        #endregion Private Methods
    }
}
