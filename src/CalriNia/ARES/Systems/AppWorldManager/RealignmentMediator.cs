/*
 * Lets the user confirm moving the app world to a chosen reference transform, and repositions
 * loaded models either by applying the app world or by snapping one model's roots onto the
 * reference. A caller stores callbacks and the reference through StartRealignmentConfirmation, and
 * a notification offers the choices. The button handlers call SetAppWorldToReference, which can
 * capture and restore the world poses of models, annotations, loading cubes, hand captures,
 * cross-section widgets and measurements so they stay put. Both paths end by raising
 * OnReAlignedDone, and OnModelsReAligned when model roots were moved or restored, locally and, in
 * a multi-user session, through matching remote calls on other devices.
 */
using CalriNia.ARES.Systems.ContentCreation.Measurement;
using CalriNia.ARES.Systems.HandMenu;
using CalriNia.ARES.Systems.Import.CADImport.Progress;
using CalriNia.ARES.Systems.Notifications;
using CalriNia.ARES.Systems.ObjectInteraction.Annotation;
using CalriNia.ARES.Systems.ObjectInteraction.CrossSection;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.ARES.Systems.Tools.HandCapture;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.GeneralImportService;
using CalriNia.VeldeLin.Definitions.NotificationService;
using CalriNia.VeldeLin.Utilities.TypeUtils;
using CalriNia.Services.HierarchyService;
using CalriNia.Services.MultiUser;
using Microsoft.MixedReality.Toolkit.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UtilityBox;
using Zenject;

namespace CalriNia.ARES.Systems.AppWorldManager
{
    /// <summary>
    /// Most methods read _multiUserService.Role, so Initialize must have run and resolved the
    /// multi-user service before any public method or button handler that confirms a realignment is
    /// used.
    /// </summary>
    public class RealignmentMediator : BaseCalnoDexMediator
    {
        #region FIELDS AND PROPERTIES

        #region INJECTED

        // Injects
        [Inject] private AnnotationManager _annotationManager;
        /// <summary>
        /// These injected collaborators are used only on the path that keeps everything in place:
        /// their objects' poses are captured and restored, annotations are re-synced, and the
        /// menubar is told to stay put.
        /// </summary>
        [Inject] private AnnotationSynchronisationMediator _annotationSynchronisationMediator;
        [Inject] private CrossSectionWidgetMediator _crossSectionWidgetMediator;
        [Inject] private HandCapturePanelGUIMediator _handCapturePanelGUIMediator;
        [Inject] private HandMenubarMediator _handMenubarMediator;

        #endregion

        #region SERIALIZED

        // SerializedField
        [SerializeField] private ARESCancelConfirmationNotificationContainer _setAppWorldCancelConfirmationContainer;
        /// <summary>
        /// Two-button prompt shown only to clients; every other role gets the three-button
        /// container above, which adds the stays-in-place option.
        /// </summary>
        [SerializeField] private ARESConfirmationNotificationContainer _setAppWorldConfirmationContainer;
        /// <summary>
        /// Supplies the loaded and confirmed scene files and records per-root transform changes.
        /// </summary>
        [SerializeField] private SceneManagementMediator _sceneManagementMediator;
        [SerializeField] private CADImportProgressHandler _cadImportProgressHandler;
        [SerializeField] private MeasurementManager _measurementManager;

        #endregion

        #region SERVICES

        /// <summary>
        /// Resolved in InitializeDependingServices with an as-cast, so it is null if the registered
        /// service is not a MultiUserService.
        /// </summary>
        private MultiUserService _multiUserService;

        #endregion

        #region ACTIONS

        //Notification callbacks
        private Action _notificationConfirmCallback;
        /// <summary>
        /// Both callbacks are set by StartRealignmentConfirmation and never cleared, so calling
        /// ShowSetAppWorldConfirmation on its own reuses the last pair; a null callback is skipped.
        /// </summary>
        private Action _notificationCancelCallback;

        #endregion

        #region PRIVATE FIELDS

        /// <summary>
        /// Reference the app world is applied to, or that a model is snapped onto; reset to null
        /// once OnReAlignedDone has been raised locally.
        /// </summary>
        private Transform _currentRealignmentTransform;

        #endregion

        #region PROPERTIES

        private ICalriNiaNotificationService _notificationService => CalnoDex.NotificationService;

        private IVeldeLinWorldService _appWorldService => CalnoDex.AppWorldService;

        #endregion

        #endregion

        #region EVENTS

        /// <summary>
        /// Raised with the moved model roots, locally and on remote devices, where the roots are
        /// resolved back from network ids.
        /// </summary>
        public event Action<ICollection<Transform>> OnModelsReAligned;

        /// <summary>
        /// Raised with the reference after a realignment; remote devices raise it through
        /// RPC_OnReAlignConfirmationOk with their own stored reference.
        /// </summary>
        public event Action<Transform> OnReAlignedDone;

        #endregion

        #region UNITY METHODS

        /// <summary>
        /// Base class function for initialization of mediator, this function is called when service container and application initializing sequence is done.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // Must run before any button can confirm, since the confirm paths end in code that
            // reads _multiUserService.Role.
            InitializeDependingServices();

            // Buttons map in order to apply, apply while keeping everything in place, and cancel.
            _setAppWorldCancelConfirmationContainer.AssignCallbacksToButtons(SetAppWorld,
                                                                             SetAppWorld_EverythingStaysInPlace,
                                                                             CancelSetAppWorld);
            _setAppWorldConfirmationContainer.AssignCallbacksToButtons(SetAppWorld, CancelSetAppWorld);
        }

        #endregion

        #region METHODS 

        #region PUBLIC METHODS

        /// <summary>
        /// The confirm callback runs before the app world is applied, and the cancel callback is
        /// the only thing a cancel does.
        /// </summary>
        public void StartRealignmentConfirmation(Transform newTransform, Action cancelCallback, Action confirmCallback)
        {
            _notificationConfirmCallback = confirmCallback;
            _notificationCancelCallback = cancelCallback;
            _currentRealignmentTransform = newTransform;
            ShowSetAppWorldConfirmation();
        }

        public void ShowSetAppWorldConfirmation()
        {
            // Hosts and users not in a session get the three-option prompt; only clients are
            // limited to apply or cancel.
            if (_multiUserService.Role != MultiUserRole.Client)
            {
                _notificationService.CreateNotification(_setAppWorldCancelConfirmationContainer);
                return;
            }

            _notificationService.CreateNotification(_setAppWorldConfirmationContainer);
        }

        public void RealignObjectToReference(Transform newRealignTransform, SceneFileContainer currentObjectContainer)
        {
            _currentRealignmentTransform = newRealignTransform;
            // A null container returns here without raising any event and leaves the reference
            // stored in the field.
            if (currentObjectContainer is null)
            {
                return;
            }

            // Every node of this file's hierarchy tree is marked dirty before its roots move.
            UpdateDirtyProperty(new[] { currentObjectContainer });
            UpVector upVectorSetByUser = currentObjectContainer.UpVector;

            // Each root takes the reference's world pose exactly, so several roots of one
            // container end up at the same position and rotation.
            foreach (Transform root in currentObjectContainer.Roots)
            {
                root.position = _currentRealignmentTransform.position;
                root.rotation = _currentRealignmentTransform.rotation;
            }

            // The up-vector correction follows the pose copy, so it is applied on top of the
            // reference rotation instead of being overwritten by it.
            RotateModelToNewUpVector(upVectorSetByUser, currentObjectContainer.Roots);

            // RealignObjectToReference needs to be able to be executed without setting the app world
            // So we need to update the change serializable manually since it is updated inside the app world service when setting it
            foreach (Transform root in currentObjectContainer.Roots)
            {
                ModelTransformUpdateInfo info = new ModelTransformUpdateInfo
                {
                    Root = root,
                    ChangedTransforms = new HashSet<Transform> { root },
                };

                _sceneManagementMediator.UpdateChangedTransforms(info);
            }

            // Raised only after the changed transforms are recorded; OnReAlignedDone then reports
            // the reference before the field is cleared.
            InvokeModelsReAligned(currentObjectContainer.Roots);
            InvokeReAlignDone(_currentRealignmentTransform);
            _currentRealignmentTransform = null;
        }

        /// <summary>
        /// Runs on the receiving device: ids that no longer resolve to a GameObject are dropped,
        /// and the event is raised directly rather than through InvokeModelsReAligned, so nothing
        /// is sent back.
        /// </summary>
        public void RPC_OnRealignModels(uint[] ids)
        {
            var transforms = new List<Transform>();
            foreach (var id in ids)
            {
                if (_multiUserService.TryGetReferenceById(id, out GameObject result_GameObject))
                {
                    transforms.Add(result_GameObject.transform);
                }
            }

            OnModelsReAligned?.Invoke(transforms);
        }

        #endregion

        #region PRIVATE METHODS

        private void InitializeDependingServices()
        {
            _multiUserService = CalnoDex.GetService<ICalriNiaMultiUserService>() as MultiUserService;
        }

        private void CancelSetAppWorld()
        {
            _notificationCancelCallback?.Invoke();
        }

        /// <summary>
        /// The menubar flag is set first so it is in place before the confirm callback and the app
        /// world change run.
        /// </summary>
        private void SetAppWorld_EverythingStaysInPlace()
        {
            _handMenubarMediator.SetMenusStaysInPlaceOnRealignment(true);
            _notificationConfirmCallback?.Invoke();
            SetAppWorldToReference(true);
        }

        private void SetAppWorld()
        {
            _notificationConfirmCallback?.Invoke();
            SetAppWorldToReference(false);
        }

        /// <summary>
        /// Files whose tree cannot be found are skipped after GetTreeByRootTransform logs an error;
        /// nodes without an ElementIsDirtyProperty are left unchanged.
        /// </summary>
        private void UpdateDirtyProperty(IEnumerable<SceneFileContainer> sceneFiles)
        {
            foreach (var item in sceneFiles)
            {
                //Get the tree for the file container
                HierarchyTree tree = GetTreeByRootTransform(item);
                if (tree is null)
                {
                    continue;
                }

                //Set Is Dirty Property for all elements in the tree to true
                foreach (HierarchyTreeElement element in tree.HierarchyNodes)
                {
                    if (element.TryGetProperty(out ElementIsDirtyProperty elementProperty))
                    {
                        elementProperty.Value = true;
                    }
                }
            }
        }

        /// <summary>
        /// Matches the Unity instance id of the container's first root against the first root model
        /// node of each confirmed scene file's tree and returns the first match; for example a
        /// container whose Roots[0] has id 1234 matches the tree whose Roots[0].ModelNode has id
        /// 1234. A container with an empty Roots list throws here.
        /// </summary>
        private HierarchyTree GetTreeByRootTransform(SceneFileContainer currentObjectContainer)
        {
            int id = currentObjectContainer.Roots[0].GetInstanceID();
            var hierarchyTrees = _sceneManagementMediator.GetConfirmedSceneFiles().Select(file => file.Tree);
            foreach (HierarchyTree tree in hierarchyTrees)
            {
                // currentID is null when the tree's first root entry is null, and such a tree is
                // passed over.
                int? currentID = tree.Roots[0]?.ModelNode.GetInstanceID();
                if (currentID.HasValue && id.Equals(currentID))
                {
                    return tree;
                }
            }

            Debug.LogError($"Could not find hierarchy tree associated with scene file container: {currentObjectContainer}");
            return null;
        }

        /// <summary>
        /// With keepAllInWorldPosition false only the app world is applied and only OnReAlignedDone
        /// is raised; with true every tracked object's world pose is captured before and written
        /// back after, so it stays where it was in the world.
        /// </summary>
        private void SetAppWorldToReference(bool keepAllInWorldPosition)
        {
            var transformsBeforeSetAppWorld_positions = new Dictionary<Transform, Vector3>();
            var transformsBeforeSetAppWorld_rotations = new Dictionary<Transform, Quaternion>();
            var rootList = new List<Transform>();

            if (keepAllInWorldPosition)
            {
                // Only containers in the loaded state take part, and their trees are marked dirty.
                IEnumerable<SceneFileContainer> sceneFiles =
                    _sceneManagementMediator.GetAllLoadedModelsContainers().Where(file => file.CurrentState == ContainerState.loaded);
                UpdateDirtyProperty(sceneFiles);
                foreach (var item in sceneFiles)
                {
                    rootList.AddRange(item.Roots);
                }

                // Keyed by Transform; a transform listed twice keeps the pose written last through
                // the indexer.
                foreach (Transform root in rootList)
                {
                    transformsBeforeSetAppWorld_positions[root] = root.position;
                    transformsBeforeSetAppWorld_rotations[root] = root.rotation;
                }

                // The capture helpers share the two dictionaries: annotation, loading-cube and
                // measurement capture use the indexer, while hand-capture and cross-section
                // capture use Add, which throws ArgumentException if a transform is already a key.
                GetAnnotationTransformBeforeRealign(transformsBeforeSetAppWorld_positions,
                                                    transformsBeforeSetAppWorld_rotations);
                GetLoadingCubeTransformBeforeRealign(transformsBeforeSetAppWorld_positions,
                                                     transformsBeforeSetAppWorld_rotations);
                GetHandsnapshotObjectsBeforeRealign(transformsBeforeSetAppWorld_positions,
                                                    transformsBeforeSetAppWorld_rotations);
                GetCrossSectionObjectsBeforeRealign(transformsBeforeSetAppWorld_positions,
                                                    transformsBeforeSetAppWorld_rotations);
                GetMeasurementTransformBeforeRealign(transformsBeforeSetAppWorld_positions,
                                                     transformsBeforeSetAppWorld_rotations);
            }


            // _currentRealignmentTransform must already be set here, normally by
            // StartRealignmentConfirmation.
            _appWorldService.ApplyAppWorld(_currentRealignmentTransform);


            if (keepAllInWorldPosition)
            {
                // Reassigning the captured world poses after ApplyAppWorld cancels any world-space
                // movement it caused for these roots.
                foreach (Transform root in rootList)
                {
                    root.position = transformsBeforeSetAppWorld_positions[root];
                    root.rotation = transformsBeforeSetAppWorld_rotations[root];
                }

                // Raised after the model roots are restored but before the other object groups
                // are.
                InvokeModelsReAligned(rootList);

                // The restore helpers query their objects again and read the dictionaries by key,
                // so any object that appeared after capture causes a KeyNotFoundException.
                SetAnnotationTransformAfterRealign(transformsBeforeSetAppWorld_positions,
                                                   transformsBeforeSetAppWorld_rotations);
                SetLoadingCubeTransformAfterRealign(transformsBeforeSetAppWorld_positions,
                                                    transformsBeforeSetAppWorld_rotations);
                SetHandsnapshotObjectsAfterRealign(transformsBeforeSetAppWorld_positions,
                                                   transformsBeforeSetAppWorld_rotations);
                SetCrossSectionObjectsAfterRealign(transformsBeforeSetAppWorld_positions,
                                                   transformsBeforeSetAppWorld_rotations);
                SetMeasurementTransformAfterRealign(transformsBeforeSetAppWorld_positions,
                                                    transformsBeforeSetAppWorld_rotations);
            }

            // Raised on both paths; the field is cleared only after listeners have seen the
            // reference.
            InvokeReAlignDone(_currentRealignmentTransform);
            _currentRealignmentTransform = null;
        }

        /// <summary>
        /// After the poses are written back, the annotation manager is notified in Update mode with
        /// no single annotation, and the annotations are synced to other users.
        /// </summary>
        private void SetAnnotationTransformAfterRealign(Dictionary<Transform, Vector3> beforePositions,
                                                        Dictionary<Transform, Quaternion> beforeRotations)
        {
            IEnumerable<Transform> transforms =
                _annotationManager.AllAnnotationObjects.Select(i => i.gameObject.transform);

            foreach (var item in transforms)
            {
                item.position = beforePositions[item];
                item.rotation = beforeRotations[item];
            }

            _annotationManager.OnAnnotationUpdated(null, AnnotationUpdateMode.Update);

            _annotationSynchronisationMediator.RPC_SyncAnnotationsOnRealign();
        }

        private void GetAnnotationTransformBeforeRealign(Dictionary<Transform, Vector3> beforePositions,
                                                         Dictionary<Transform, Quaternion> beforeRotations)
        {
            IEnumerable<Transform> transforms =
                _annotationManager.AllAnnotationObjects.Select(i => i.gameObject.transform);

            foreach (var item in transforms)
            {
                beforePositions[item] = item.position;
                beforeRotations[item] = item.rotation;
            }
        }

        private void GetMeasurementTransformBeforeRealign(Dictionary<Transform, Vector3> beforePositions,
                                                          Dictionary<Transform, Quaternion> beforeRotations)
        {
            IEnumerable<Transform> transforms =
                _measurementManager.Measurements.MeasurementObjects.Select(i => i.gameObject.transform);

            foreach (var item in transforms)
            {
                beforePositions[item] = item.position;
                beforeRotations[item] = item.rotation;
            }
        }

        private void SetMeasurementTransformAfterRealign(Dictionary<Transform, Vector3> beforePositions,
                                                         Dictionary<Transform, Quaternion> beforeRotations)
        {
            IEnumerable<Transform> transforms =
                _measurementManager.Measurements.MeasurementObjects.Select(i => i.gameObject.transform);

            foreach (var item in transforms)
            {
                item.position = beforePositions[item];
                item.rotation = beforeRotations[item];
            }

            // Notified in Reload mode with null arguments once every measurement pose is written
            // back.
            _measurementManager.OnMeasurementUpdated(null, null, UpdateMode.Reload, false);
        }

        private void GetLoadingCubeTransformBeforeRealign(Dictionary<Transform, Vector3> beforePositions,
                                                          Dictionary<Transform, Quaternion> beforeRotations)
        {
            // No loaders means nothing to capture; the matching restore helper checks the same
            // condition, so capture and restore cover the same objects.
            if (_cadImportProgressHandler.Loaders.Values.Count == 0)
            {
                return;
            }

            // Loaders is enumerated as key-value pairs, and each value's transform is captured.
            List<Transform> transforms =
                _cadImportProgressHandler.Loaders.Select(i => i.Value.transform).ToList();

            foreach (var item in transforms)
            {
                beforePositions[item] = item.position;
                beforeRotations[item] = item.rotation;
            }
        }

        private void SetLoadingCubeTransformAfterRealign(Dictionary<Transform, Vector3> beforePositions,
                                                         Dictionary<Transform, Quaternion> beforeRotations)
        {
            if (_cadImportProgressHandler.Loaders.Values.Count == 0)
            {
                return;
            }

            List<Transform> transforms =
                _cadImportProgressHandler.Loaders.Select(i => i.Value.transform).ToList();

            foreach (var item in transforms)
            {
                item.position = beforePositions[item];
                item.rotation = beforeRotations[item];
            }
        }

        private void GetHandsnapshotObjectsBeforeRealign(Dictionary<Transform, Vector3> beforePositions,
                                                         Dictionary<Transform, Quaternion> beforeRotations)
        {
            List<Transform> transformsToAdd = _handCapturePanelGUIMediator.GetSpawnedHandObjects();

            // IsValidList guards the call; the helper then adds each transform with Add.
            if (transformsToAdd.IsValidList())
            {
                AddTransformsBeforeRealign(beforePositions, beforeRotations, transformsToAdd);
            }
        }

        private void GetCrossSectionObjectsBeforeRealign(Dictionary<Transform, Vector3> beforePositions,
                                                         Dictionary<Transform, Quaternion> beforeRotations)
        {
            List<Transform> transformsToAdd = _crossSectionWidgetMediator.GetActiveWidgetObjects();

            if (transformsToAdd.IsValidList())
            {
                AddTransformsBeforeRealign(beforePositions, beforeRotations, transformsToAdd);
            }
        }

        private void SetCrossSectionObjectsAfterRealign(Dictionary<Transform, Vector3> beforePositions,
                                                        Dictionary<Transform, Quaternion> beforeRotations)
        {
            List<Transform> transformsToSetPositionAndRotation =
                _crossSectionWidgetMediator.GetActiveWidgetObjects().ToList();

            if (transformsToSetPositionAndRotation.IsValidList())
            {
                SetTransformsAfterRealign(beforePositions, beforeRotations, transformsToSetPositionAndRotation);
            }
        }

        private void SetHandsnapshotObjectsAfterRealign(Dictionary<Transform, Vector3> beforePositions,
                                                        Dictionary<Transform, Quaternion> beforeRotations)
        {
            List<Transform> transformsToSetPositionAndRotation =
                _handCapturePanelGUIMediator.GetSpawnedHandObjects();

            if (transformsToSetPositionAndRotation.IsValidList())
            {
                SetTransformsAfterRealign(beforePositions, beforeRotations, transformsToSetPositionAndRotation);
            }
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException for a transform that an earlier capture step
        /// already stored.
        /// </summary>
        private void AddTransformsBeforeRealign(Dictionary<Transform, Vector3> beforePositions,
                                                Dictionary<Transform, Quaternion> beforeRotations,
                                                List<Transform> transformsToAdd)
        {
            foreach (var item in transformsToAdd)
            {
                beforePositions.Add(item, item.position);
                beforeRotations.Add(item, item.rotation);
            }
        }

        private void SetTransformsAfterRealign(Dictionary<Transform, Vector3> beforePositions,
                                               Dictionary<Transform, Quaternion> beforeRotations, List<Transform> transformsToSet)
        {
            foreach (var item in transformsToSet)
            {
                item.position = beforePositions[item];
                item.rotation = beforeRotations[item];
            }
        }

        /// <summary>
        /// The rotation from GetOrientation is post-multiplied into localRotation, so it turns each
        /// root about its own axes after the reference pose was copied; UpVector.Y needs no
        /// correction.
        /// </summary>
        private void RotateModelToNewUpVector(UpVector upVectorSetByUser, List<Transform> modelRoots)
        {
            if (upVectorSetByUser == UpVector.Y) // we already have up Vector Y, no transform need to do.
            {
                return;
            }

            Quaternion rotation = upVectorSetByUser.GetOrientation();
            
            foreach (var item in modelRoots)
            {
                item.localRotation *= rotation;
            }
        }

        /// <summary>
        /// Raises the local event first; then, for a host or client, sends the network ids of the
        /// models that have one, leaving out models without an id.
        /// </summary>
        private void InvokeModelsReAligned(ICollection<Transform> models)
        {
            OnModelsReAligned?.Invoke(models);

            // If local user is not in session, there is no need to send remote method
            if (_multiUserService.Role == MultiUserRole.NotInSession)
            {
                return;
            }

            var ids = new List<uint>();
            foreach (Transform model in models)
            {
                if (_multiUserService.TryGetIdByReference(model.gameObject, out uint id))
                {
                    ids.Add(id);
                }
            }

            var parameters = new object[]
            {
                ids.ToArray(),
            };

            // The id array is wrapped in an object array so it arrives as the single uint[]
            // parameter of RPC_OnRealignModels.
            _multiUserService.RemoteMethod(this, nameof(RPC_OnRealignModels), parameters);
        }

        /// <summary>
        /// Sends a parameterless remote call whenever the user is in a session, whether as host or
        /// client.
        /// </summary>
        private void InvokeReAlignDone(Transform reference)
        {
            OnReAlignedDone?.Invoke(reference);

            if (_multiUserService.Role != MultiUserRole.NotInSession)
            {
                var parameters = new object[]
                {
                };

                _multiUserService.RemoteMethod(this, nameof(RPC_OnReAlignConfirmationOk), parameters);
            }
        }

        /// <summary>
        /// The RPC carries no reference, so the receiving device raises OnReAlignedDone with
        /// whatever its own _currentRealignmentTransform holds.
        /// </summary>
        private void RPC_OnReAlignConfirmationOk()
        {
            OnReAlignedDone?.Invoke(_currentRealignmentTransform);
        }

        #endregion

        #endregion
    }
}
