/*
 * Drives VisionLib model tracking for the hierarchy elements marked as tracked. InitializeAndTrack
 * puts a TrackingAnchor on each root of the tracked elements' tree and registers tracking meshes
 * under those elements. It then records the anchors' starting poses and, in all-models mode, ties
 * other imported models to the first anchor with ParentConstraints before starting the tracking
 * configuration. TrackingManager and anchor events write running and tracking state into the
 * shared data model, whose property changes flow back here to switch modes. PauseTracking tears
 * down anchors, meshes and constraints, and ResetTracking first restores the recorded poses.
 */
using CalriNia.ARES.Runtime.GlobalGUI.DataBinding;
using CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.VeldeLin.Definitions.PlatformProvider;
using CalriNia.Services.HierarchyService;
using CalriNia.Services.MultiUser;
using Microsoft.MixedReality.Toolkit.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Visometry.VisionLib.SDK.Core;
using Visometry.VisionLib.SDK.Core.API;
using Visometry.VisionLib.SDK.Core.Details;
using Visometry.VisionLib.SDK.Core.Extensions;
using Zenject;
using CalriNia.ARES.Systems.SceneManagement;
using Microsoft.MixedReality.GraphicsTools;
using UnityEngine.Animations;




namespace CalriNia.ARES.Systems.ModelTracking
{
    public class VisionLibTrackingController : MonoBehaviour
    {
        /// <summary>
        /// World pose of each enabled anchor's transform, captured at initialization; ResetTracking
        /// writes these back so that tracking corrections are undone.
        /// </summary>
        private Dictionary<Transform,Pose> _initialAnchorPositions = new();
        /// <summary>
        /// World pose each model had just before it was tied to an anchor in all-models mode;
        /// ResetParentedModels restores these.
        /// </summary>
        private Dictionary<Transform, Pose> _parentedModelsPositions = new();

        // Holds all local running/started Anchors at the moment
        private List<TrackingAnchor> _allEnableTrackingAnchors = new List<TrackingAnchor>();
        /// <summary>
        /// Tracking meshes enabled by AddTrackingMesh, kept so that DisableAllTrackingMeshes can
        /// turn them off again.
        /// </summary>
        private List<TrackingMesh> _currentTrackingMeshes = new List<TrackingMesh>();
        /// <summary>
        /// ParentConstraints created in all-models mode; RemoveAllParentConstraint destroys them
        /// when tracking pauses.
        /// </summary>
        private List<ParentConstraint> _allParentContraints = new List<ParentConstraint>();


        /// <summary>
        /// Handed to every anchor through SetSLAMCamera when the anchor is activated.
        /// </summary>
        [Tooltip("Camera that defines the position of the devices camera")]
        [SerializeField]
        private Camera _slamCamera;

        /// <summary>
        /// Copied into each anchor's RenderedObject as its smoothTime.
        /// </summary>
        [SerializeField]
        private float _stabilizationSmoothTime = 0.1f;

        [SerializeField]
        private TrackingConfiguration _trackingConfiguration;
        [SerializeField]
        private TrackingManager _trackingManager;
        [SerializeField]
        private ModelTracker _modelTracker;

        [SerializeField]
        private VisionLibDTrackingDataModel _visionLibTrackingDataModel;



        /// <summary>
        /// Prefab instantiated as a child of this object in Awake and destroyed again in OnDestroy.
        /// </summary>
        [Tooltip("Camera that defines the position of the devices camera")]
        [SerializeField]
        private GameObject _trackingUiBar;

        private GameObject _instantiatedTrackingUiBar;

        private ICameraControl _cameraControl;
        private SceneManagementMediator _sceneManagementMediator;


        /// <summary>
        /// Set when a configuration starts or tracking resumes, cleared whenever the backend
        /// tracker is stopped.
        /// </summary>
        private bool _trackingStarted = false;
        /// <summary>
        /// Read only in InitializeTrackedModels, so a mode change takes effect at the next
        /// initialization.
        /// </summary>
        private TrackingMode _trackingMode = TrackingMode.Default;



        private MultiUserService _multiUserService;
        public bool TrackingStarted { get => _trackingStarted; }
        /// <summary>
        /// Builds a new list on every read, so callers get a snapshot and cannot change the enabled
        /// anchors through it.
        /// </summary>
        public List<Transform> AllAnchors { get => _allEnableTrackingAnchors.Select(x => x.transform).ToList(); }
        public List<ParentConstraint> AllParentContraints { get => _allParentContraints; }

        /// <summary>
        /// Called by Zenject; the injected data model replaces any inspector value, and its
        /// PropertyChanged subscription lets mode toggles reach this controller.
        /// </summary>
        [Inject]
        public void Inject(ICameraControl cameraControl, SceneManagementMediator sceneManagementMediator, VisionLibDTrackingDataModel visionLibDTrackingDataModel)
        {
            _sceneManagementMediator = sceneManagementMediator;
            _cameraControl = cameraControl;
            _visionLibTrackingDataModel = visionLibDTrackingDataModel;

            _visionLibTrackingDataModel.PropertyChanged += VisionLibTrackingDataModel_PropertyChanged;
        }

        private void Awake()
        {
            // TrackingManager events are static, so the matching removal in OnDestroy keeps a
            // destroyed controller from receiving them.
            SubscribeTrackingEvents();

            _instantiatedTrackingUiBar = Instantiate(_trackingUiBar, transform);
        }

        private void Start()
        {
            // Fetched in Start, so NormalizeScalingOnTrackingAnchor needs Start to have run before
            // InitializeAndTrack is called.
            _multiUserService = CalnoDex.GetService<MultiUserService>();
        }



        private void Update()
        {
            // Runs before the running check, so the data model learns about tracked elements even
            // while tracking is idle.
            CheckIfTrackingMeshesExist();

            if (!_visionLibTrackingDataModel.IsTrackingRunning)
            {
                return;
            }

            // While tracking runs, each enabled anchor is levelled every frame and its levelled
            // pose saved as the anchor's init pose.
            if (_visionLibTrackingDataModel.UseKeepUpright)
            {
                foreach (var anchor in _allEnableTrackingAnchors)
                {
                    if (anchor.enabled)
                    {
                        KeepUpright(anchor.transform, anchor.GetModelUpVector());  // Keep anchored models upright -> upVector/orientation of anchored model is treated the same as virtual model in VisionLib vl-studio
                        anchor.SetTransformAsInitPose();
                    }
                }
            }
        }


        private void OnDestroy()
        {
            UnsubscribeTackingEvents();

            if (_trackingUiBar)
            {
                Destroy(_instantiatedTrackingUiBar);
            }
        }


        /// <summary>
        /// Routes data model changes by property name; changes to other properties are ignored
        /// here.
        /// </summary>
        private void VisionLibTrackingDataModel_PropertyChanged(object sender, string propertyName)
        {
            switch (propertyName)
            {
                case nameof(VisionLibDTrackingDataModel.UseKeepUpright):
                    SetOnKeepUpright(_visionLibTrackingDataModel.UseKeepUpright);
                    break;

                case nameof(VisionLibDTrackingDataModel.TrackAllModels):
                    SetTrackAllModels(_visionLibTrackingDataModel.TrackAllModels);
                    break;
            }
        }

        /// <summary>
        /// Pausing without ResetTracking leaves the models at the pose tracking last gave them.
        /// </summary>
        public void ConfirmTracking()
        {
            PauseTracking();
        }

        public void StartTracking()
        {
            StartTracking(_trackingConfiguration);
        }

        /// <summary>
        /// Camera streaming is requested with this controller as owner, and StopTrackingInBackend
        /// releases it with the same owner.
        /// </summary>
        void StartTracking(TrackingConfiguration trackingConfiguration)
        {
            _cameraControl.ActivateCameraStreaming(this);

            if (trackingConfiguration == null)
            {
                LogHelper.LogError("Can not start tracking because no `TrackingConfiguration` is set.", null);
                return;
            }
            trackingConfiguration.StartTracking();

            _trackingStarted = true;
        }

        /// <summary>
        /// The restores must come before PauseTracking, because PauseTracking clears both the
        /// initial anchor poses and, through RemoveAllParentConstraint, the parented model poses.
        /// </summary>
        public void ResetTracking()
        {
            ResetParentedModels();

            // Revert modifications by restoring the inital position and rotation for anchored models.
            ResetInitialTrackingPositions();

            PauseTracking();
        }

        /// <summary>
        /// Order: anchors and meshes are switched off, the backend stops, constraints go, and the
        /// saved anchor poses are dropped, so a later ResetTracking has nothing to restore.
        /// </summary>
        public void PauseTracking()
        {
            DisableTrackingComponents();

            StopTrackingInBackend();

            RemoveAllParentConstraint();

            _initialAnchorPositions.Clear();
        }

        /// <summary>
        /// Also resets the shared tracking state to None, so the GUI shows no tracking status after
        /// a stop.
        /// </summary>
        private void StopTrackingInBackend() {
            _cameraControl.DeactivateCameraStreaming(this);

            VisionLib_PauseTracking();

            _visionLibTrackingDataModel.TrackingState = ModelTrackingState.None;
        }

        public void VisionLib_PauseTracking()
        {
            _trackingManager.StopTracking();
            _trackingStarted = false;
        }

        public void VisionLib_ResumeTracking()
        {
            _trackingManager.ResumeTracking();
            _trackingStarted = true;
        }

        public void VisionLib_ResetTrackingSoft()
        {
            _modelTracker.ResetTrackingSoft();
        }

        public void VisionLib_ResetTrackingHard()
        {
            _modelTracker.ResetTrackingHard();
        }

        /// <summary>
        /// Each anchor's current transform becomes its initial pose before the configuration
        /// starts, so tracking begins from where the models now sit.
        /// </summary>
        public void InitializeAndTrack() {
            InitializeTrackedModels();

            foreach (var anchor in _allEnableTrackingAnchors)
            {
                if (anchor)
                {
                    anchor.SetTransformAsInitPose();
                }
            }

            StartTracking();
        }


        /// <summary>
        /// Any anchors and meshes from a previous run are switched off first, so only the current
        /// selection is tracked.
        /// </summary>
        private void InitializeTrackedModels() {

            DisableTrackingComponents();

            List<HierarchyTreeElement> currentlySelectedModels = ElementTrackingProperty.AllTrackedElements;
            HierarchyTree tree = null;

            // make 100% sure that for all models that get (de-)activated always get the same framgenets and parts
            foreach (HierarchyTreeElement isarModel in currentlySelectedModels)
            {
                if (tree == null)
                {
                    tree = isarModel.HierarchyTree;
                }

                // Elements are handled only while they share the first element's tree; the loop
                // stops at the first element from another tree.
                if (tree != isarModel.HierarchyTree)
                {
                    break;
                }

                // Add anchor for every model independently.
                foreach (var isarModelRoot in isarModel.HierarchyTree.Roots)
                {
                    ActivateAnchorOnModelRoot(isarModelRoot);
                }


                if (isarModel.IsModelRoot)
                {
                    // assign the trackingmesh for object, which anchor was attachted to.
                    AddTrackingMeshesInSubTree(isarModel.ModelNode.gameObject);
                }
                else
                {
                    // assign the trackingmesh for object in subtree, which anchor was attachted to.
                    AddTrackingMeshesInSubTree(isarModel.ModelNode.gameObject);
                }
            }

            // Poses are taken after scaling was normalized, so a reset restores the normalized
            // transforms.
            SetInitializeTrackingPositions(currentlySelectedModels);

            // Other imported models are tied to the first anchor only after all anchors exist.
            if (_trackingMode == TrackingMode.AllModels)
            {
                AttachAllModelsToAnchor();
            }
        }

        #region GUI Controll & Value changes

        public void OpenGui(bool openUI)
        {
            _visionLibTrackingDataModel.IsGuiOpen = openUI;
        }


        public void SetOnKeepUpright(bool keepUpright)
        {
        }


        /// <summary>
        /// Tracking that is already running is reset and paused, so the new mode applies on the
        /// next InitializeAndTrack.
        /// </summary>
        public void SetTrackAllModels(bool trackAllModels)
        {
            _trackingMode = trackAllModels ? TrackingMode.AllModels : TrackingMode.Default;

            if (_visionLibTrackingDataModel.IsTrackingRunning)
            {
                ResetTracking();
            }
        }

        #endregion // GUI Controll & Value changes


        #region Track/Anchor Events Subscriptions


        void SubscribeTrackingEvents()
        {
            TrackingManager.OnTrackerRunning += TrackingManager_OnTrackerRunning;
            TrackingManager.OnTrackerPaused += TrackingManager_OnTrackerPaused;
            TrackingManager.OnTrackerStopped += TrackingManager_OnTrackingStopped;
            TrackingManager.OnTrackingStates += TrackingManager_OnTrackingStates;
        }

        private void UnsubscribeTackingEvents() {
            TrackingManager.OnTrackerRunning -= TrackingManager_OnTrackerRunning;
            TrackingManager.OnTrackerPaused -= TrackingManager_OnTrackerPaused;
            TrackingManager.OnTrackerStopped -= TrackingManager_OnTrackingStopped;
            TrackingManager.OnTrackingStates -= TrackingManager_OnTrackingStates;
        }

        /// <summary>
        /// The three tracker handlers mirror the backend's running state into the data model;
        /// paused and stopped both count as not running, and Update relies on that flag.
        /// </summary>
        private void TrackingManager_OnTrackerRunning()
        {
            _visionLibTrackingDataModel.IsTrackingRunning = true;
        }

        private void TrackingManager_OnTrackingStopped()
        {
            _visionLibTrackingDataModel.IsTrackingRunning = false;
        }

        private void TrackingManager_OnTrackerPaused()
        {
            _visionLibTrackingDataModel.IsTrackingRunning = false;
        }

        private void TrackingManager_OnTrackingStates(TrackingState state) {
        }

        /// <summary>
        /// The anchor handlers report the latest tracking quality of any anchor into the one shared
        /// state, so with several anchors the last event wins.
        /// </summary>
        private void TrackingAnchor_OnTracked()
        {
            _visionLibTrackingDataModel.TrackingState = ModelTrackingState.Tracking;
        }
        private void TrackingAnchor_OnTrackingCritical()
        {
            _visionLibTrackingDataModel.TrackingState = ModelTrackingState.Critical;
        }

        private void TrackingAnchor_OnTrackingLost()
        {
            _visionLibTrackingDataModel.TrackingState = ModelTrackingState.Lost;
        }



        #endregion Track / Anchor Events Subscriptions


        /// <summary>
        /// Normalizes scaling, ensures a TrackingAnchor and a RenderedObject on the element's model
        /// node, registers the anchor and hooks its events. The node's current world up is stored
        /// as the model up vector that KeepUpright later uses.
        /// </summary>
        void ActivateAnchorOnModelRoot(HierarchyTreeElement anchoredHierarchyTreeElement)
        {
            NormalizeScalingOnTrackingAnchor(anchoredHierarchyTreeElement);

            Transform gltfRootStartAnchor = anchoredHierarchyTreeElement.ModelNode;

            TrackingAnchor anchor = gltfRootStartAnchor.EnsureComponent<TrackingAnchor>();
            anchor.enabled = true;

            RenderedObject renderComp = gltfRootStartAnchor.EnsureComponent<RenderedObject>();


            // The RenderedObject renders the tracked model in hologram-optimized mode and smooths
            // its motion with the configured time.
            renderComp.renderMode = RenderedObject.RenderMode.OptimizedForHologram;
            renderComp.smoothTime = _stabilizationSmoothTime;
            _allEnableTrackingAnchors.Add(anchor);
            anchor.SetSLAMCamera(_slamCamera);

            anchor.OnTracked.AddListener(TrackingAnchor_OnTracked);
            anchor.OnTrackingCritical.AddListener(TrackingAnchor_OnTrackingCritical);
            anchor.OnTrackingLost.AddListener(TrackingAnchor_OnTrackingLost);


            anchor.SetModelUpVector(gltfRootStartAnchor.up);
        }

        void DisableTrackingComponents()
        {
            DisableExistingAnchors();
            DisableAllTrackingMeshes();
        }

        /// <summary>
        /// Destroyed anchors are skipped by Unity's null check, and the list is cleared so the next
        /// initialization rebuilds it from scratch.
        /// </summary>
        void DisableExistingAnchors()
        {
            foreach (var anchor in _allEnableTrackingAnchors)
            {
                if (anchor)
                {
                    anchor.enabled = false;
                    anchor.OnTracked.RemoveAllListeners();
                }

            }

            _allEnableTrackingAnchors.Clear();
        }

        void DisableAllTrackingMeshes()
        {
            foreach (var trackingMesh in _currentTrackingMeshes)
            {
                trackingMesh.enabled = false;
            }
            _currentTrackingMeshes.Clear();
        }

        /// <summary>
        /// ContainsKey keeps the first pose captured for a transform, so repeated anchors in the
        /// list do not overwrite it.
        /// </summary>
        void SetInitializeTrackingPositions(
            List<HierarchyTreeElement> currentlySelectedModels)
        {
            foreach (var anchor in _allEnableTrackingAnchors)
            {
                if (!_initialAnchorPositions.ContainsKey(anchor.transform))
                {
                    Transform modelTransform = anchor.transform;

                    _initialAnchorPositions.Add(modelTransform, new Pose(modelTransform.position, modelTransform.rotation));
                }
            }
        }


        /// <summary>
        /// Moves the node's scale onto its tree children so the node can have unit scale while the
        /// rendered model keeps its size. Example: a node scaled (2,2,2) with a child of scale
        /// (1,1,1) at local position (0.5,0,0) becomes scale one, and the child gets scale (2,2,2)
        /// at (1,0,0), the same world size and place. A second call sees scale one and changes
        /// nothing.
        /// </summary>
        void NormalizeScalingOnTrackingAnchor(HierarchyTreeElement anchoredHierarchyTreeElement)
        {
            // NOTE: Update anchors scaling of parent to one,
            // children scaling must also be changed and adjusted to fit the parent original scale
            Transform actualNodeWithScale = anchoredHierarchyTreeElement.ModelNode;
            Vector3 localScale = actualNodeWithScale.localScale;
            actualNodeWithScale.localScale = Vector3.one;

            foreach (var childHierachyTree in anchoredHierarchyTreeElement.HierarchyTreeChildren)
            {
                childHierachyTree.ModelNode.localScale = Vector3.Scale(childHierachyTree.ModelNode.localScale, localScale);
                childHierachyTree.ModelNode.localPosition = childHierachyTree.ModelNode.localPosition * localScale.x;

                // Changed children are flagged dirty through their property when they have one.
                ElementIsDirtyProperty dirtyProperty = childHierachyTree.GetProperty<ElementIsDirtyProperty>();

                if (dirtyProperty!= null)
                {
                    dirtyProperty.Value = true;
                }
            }

            List<Transform> childTransformsAndSelf = anchoredHierarchyTreeElement.HierarchyTreeChildren.Select(i => i.ModelNode).ToList();
            childTransformsAndSelf.Add(anchoredHierarchyTreeElement.ModelNode);

            // In a multi-user session the node and its children are pushed to the other users, so
            // their copies get the same rescaled transforms.
            if (_multiUserService.IsInSession)
            {
                _multiUserService.SyncTransformsHard(childTransformsAndSelf);
            }
        }

        /// <summary>
        /// In all-models mode, ties every root of every successfully imported model that has no
        /// enabled anchor to the first enabled anchor, so those models follow it as it is tracked.
        /// Roots with no TrackingAnchor yield null, which the list does not contain, so they are
        /// tied too.
        /// </summary>
        void AttachAllModelsToAnchor()
        {
            List<SceneFileInfo> allImportedModels = _sceneManagementMediator.GetSuccessfullyImportedModels();

            if (allImportedModels == null)
            {
                return;
            }

            foreach(var importedItem in allImportedModels)
            {
                foreach (var hierachyNode in importedItem.Tree.Roots)
                {
                    TrackingAnchor anchor = hierachyNode.ModelNode.GetComponent<TrackingAnchor>();

                    if (!_allEnableTrackingAnchors.Contains(anchor))
                    {

                        Transform anchorTransform = _allEnableTrackingAnchors[0].transform;
                        Transform modelTransform = hierachyNode.ModelNode.transform;

                        ParentConstraint parent = hierachyNode.ModelNode.EnsureComponent<ParentConstraint>();

                        ConstraintSource contraintSource = new ConstraintSource { sourceTransform = anchorTransform, weight = 1
                        };
                        // One source: a constraint kept from an earlier initialisation is pointed anew.
                        parent.SetSources(new List<ConstraintSource> { contraintSource });

                        // These hold world, not local, values; they feed both the offset math and
                        // the saved reset pose.
                        Vector3 localPosition = modelTransform.position;
                        Quaternion localRotation = modelTransform.rotation;


                        // The offsets are the model's pose in the anchor's space. Example: an
                        // unrotated, unscaled anchor at (1,0,0) and a model at (3,0,0) give an
                        // offset of (2,0,0), so the model keeps that distance when the anchor
                        // moves.
                        Vector3 targetLocalPosition = anchorTransform.InverseTransformPoint(localPosition);

                        Quaternion targetLocalRotation = anchorTransform.InverseTransformRotation(localRotation);

                        parent.SetTranslationOffset(0, targetLocalPosition);
                        parent.SetRotationOffset(0, targetLocalRotation.eulerAngles);

                        // Locking keeps the offsets set above instead of letting the constraint
                        // recompute them, and activation makes the model follow the anchor from
                        // now on.
                        parent.locked = true;
                        parent.constraintActive = true;



                        _allParentContraints.Add(parent);


                        // The world pose from before parenting is what ResetParentedModels
                        // restores. A model parented by an earlier initialisation keeps that pose.
                        Pose pose = new Pose(localPosition, localRotation);
                        _parentedModelsPositions.TryAdd(modelTransform, pose);
                        
                    }
                }
            }
        }


        /// <summary>
        /// Unity's Destroy takes effect at the end of the frame; the saved parented poses are
        /// dropped too, so ResetParentedModels must run before this.
        /// </summary>
        void RemoveAllParentConstraint()
        {
            foreach (var contraint  in _allParentContraints)
            {
                Destroy(contraint);
            }

            _allParentContraints.Clear();
            _parentedModelsPositions.Clear();
        }


        /// <summary>
        /// Each anchor transform gets back the world pose captured at initialization; the map is
        /// then emptied so a second reset does nothing.
        /// </summary>
        void ResetInitialTrackingPositions()
        {
            foreach (KeyValuePair<Transform, Pose> trackingGoPositionPair in _initialAnchorPositions)
            {
                trackingGoPositionPair.Key.SetPositionAndRotation(trackingGoPositionPair.Value.position, trackingGoPositionPair.Value.rotation);
            }
            _initialAnchorPositions.Clear();
        }

        /// <summary>
        /// Each parented model gets back its world pose from before it was tied to an anchor, then
        /// the map is emptied.
        /// </summary>
        void ResetParentedModels()
        {
            foreach (KeyValuePair<Transform, Pose> parentedModel in _parentedModelsPositions)
            {
                parentedModel.Key.SetPositionAndRotation(parentedModel.Value.position, parentedModel.Value.rotation);
            }
            _parentedModelsPositions.Clear();
        }


        /// <summary>
        /// Applies the data model's keep-upright setting to every enabled anchor.
        /// </summary>
        void SetKeepUprightOnAllAnchors()
        {
            foreach (TrackingAnchor anchor in _allEnableTrackingAnchors)
            {
                anchor.SetKeepUpright(_visionLibTrackingDataModel.UseKeepUpright);
            }

        }

        void AnchorAllLoadedModels(bool attach)
        {

        }

        /// <summary>
        /// Registers a tracking mesh for every MeshFilter the search returns under the given
        /// object. A missing or inactive object, or one with no mesh filters, is logged as a
        /// warning and adds nothing.
        /// </summary>
        public void AddTrackingMeshesInSubTree(GameObject addMeshesGO)
        {
            MeshFilter[] meshFilters;
            try
            {
                meshFilters = GetComponentsInChildrenWithValidation<MeshFilter>(addMeshesGO);
            }
            catch (TrackingObjectHelper.InvalidTargetException ex)
            {
                // An inactive element or one without meshes adds no tracking mesh.
                LogHelper.LogWarning(ex.Message, addMeshesGO);
                return;
            }

            foreach (MeshFilter meshFilter in meshFilters)
            {
                AddTrackingMesh(meshFilter.gameObject);
            }
        }

        /// <summary>
        /// Objects without a MeshFilter are skipped. A TrackingMesh is ensured even on an inactive
        /// object, but only active ones are enabled and recorded for later disabling.
        /// </summary>
        public void AddTrackingMesh(GameObject trackingMeshGO)
        {
            MeshFilter visionLibExportedMesh = trackingMeshGO.GetComponent<MeshFilter>();
            if (visionLibExportedMesh == null) return;

            TrackingMesh trackingMesh = trackingMeshGO.EnsureComponent<TrackingMesh>();
            if (trackingMeshGO.activeInHierarchy && trackingMesh)
            {
                _currentTrackingMeshes.Add(trackingMesh);
                trackingMesh.enabled = true;
            }


            // make sure that the models are imported as such, so tracking and higher layers can rely on certain keys

            try
            {
                // The serializability check runs after the mesh was enabled, so a failure is only
                // logged and does not undo the registration.
                visionLibExportedMesh.CheckSerializability();
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex, visionLibExportedMesh);
                return;
            }
        }

        /// <summary>
        /// Finds components of type ObjectType in the hierarchy underneath the provided GameObject.
        /// </summary>
        /// <typeparam name="ObjectType">The Type of the objects searched for.</typeparam>
        /// <param name="targetGameObject">The starting GameObject that is searched down from.</param>
        /// <exception cref="TrackingObjectHelper.InvalidTargetException">The GameObject provided was inactive or
        /// components of the given type were not found.</exception>
        /// <returns>An array of all components of given type found in the hierarchy underneath the provided
        /// GameObject.</returns>
        private static ObjectType[] GetComponentsInChildrenWithValidation<ObjectType>(GameObject targetGameObject)
        {
            if (!targetGameObject)
            {
                throw new TrackingObjectHelper.InvalidTargetException("No GameObject provided.");
            }

            if (!targetGameObject.activeInHierarchy)
            {
                throw new TrackingObjectHelper.InvalidTargetException("Inactive GameObject provided.");
            }

            // Searches include inactive children, because GetComponentsInChildren is called
            // without the include-inactive argument set to false… but this search was made only
            // after the inactive-root check above. AddTrackingMeshesInSubTree catches the
            // exceptions and skips the element.
            ObjectType[] objects = targetGameObject.GetComponentsInChildren<ObjectType>();

            if (objects.Length < 1)
            {
                throw new TrackingObjectHelper.InvalidTargetException(
                    "No objects of type " + typeof(ObjectType).Name +
                    " found in the hierarchy underneath the provided GameObject.");
            }

            return objects;
        }

        /// <summary>
        /// Keep the upvector of the model matched to the upvector of the camera.
        /// </summary>
        /// <param name="objectToRotate"> The object to rotate.</param>
        /// <param name="objectUpVector">Up vector of the objectToRotate.</param>
        void KeepUpright(Transform objectToRotate, Vector3 objectUpVector)
        {
            Quaternion originalRotation = objectToRotate.rotation;
            Quaternion initRotation = Quaternion.FromToRotation(originalRotation * objectUpVector, Vector3.up) *
                                      originalRotation;
            objectToRotate.rotation = initRotation;
        }


        /// <summary>
        /// The flag depends only on whether any element carries the tracking property, not on
        /// whether tracking meshes were actually registered.
        /// </summary>
        void CheckIfTrackingMeshesExist()
        {
            bool anyModelEnabledForTracking = ElementTrackingProperty.AllTrackedElements.Count > 0;
            _visionLibTrackingDataModel.AnyTrackingPropertyEnabled = anyModelEnabledForTracking;
        }
    }
}
