/*
 * Turns a selected hierarchy element into a generated wire object, tracks that element's
 * generation state and wire in a dictionary, and publishes each state change through
 * GenerationStateUpdated, which Awake routes to the static hierarchy handler. TargetObject must be
 * set before generating or resetting, since the Can… checks and both operations read the state
 * stored for that element. Reset goes through a confirmation notification whose confirm and cancel
 * callbacks finish or undo it. The class also spawns wire clips into grid collections and, around
 * a model export, bakes every skinned wire into a static mesh that it destroys once saving
 * succeeds or fails.
 */
using Cysharp.Threading.Tasks;
using CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Core;
using CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Settings;
using CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Tools;
using CalriNia.ARES.Runtime.Systems.FlexibleParts.Scripts.Tools;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.ARES.Systems.ObjectInteraction.Visualization;
using CalriNia.ARES.Systems.SceneManagement;
using Microsoft.MixedReality.Toolkit.Utilities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UtilityBox;
using Object = UnityEngine.Object;
using CalriNia.Services.HierarchyService;
using CalriNia.ARES.Runtime.Systems.FlexibleParts.Scripts.UI;
using CalriNia.ARES.Systems.Notifications;
using Unity.Mathematics;
using Zenject;

namespace CalriNia.ARES.Runtime.Systems.FlexibleParts.Scripts
{
#pragma warning disable CS0067
    public class FlexiblePartsManager : MonoBehaviour
    {
        #region Constants

        /// <summary>
        /// Awake loads the wire prefab from Resources by this name, replacing any prefab assigned
        /// in the inspector.
        /// </summary>
        private const string WIRE_PREFAB_RESOURCE_NAME = "WirePrefab";

        #endregion

        #region Backing Fields

        [Header("Generation and Reset:")]
        [SerializeField]
        private GameObject _wirePrefab = null;
        /// <summary>
        /// Awake replaces this with a fresh instance, and the setting methods change that instance.
        /// GenerateAsync clones it for each wire, so a change only affects wires generated
        /// afterwards.
        /// </summary>
        [SerializeField]
        private WireSettings _wireSettings = null;
        /// <summary>
        /// Stores the state and wire object for each original element. Entries come from the
        /// TargetObject setter and from UpdateState.
        /// </summary>
        private Dictionary<HierarchyTreeElement, (FlexiblePartGenerationState GenerationState, GameObject WireObject)> _hierarchyElementToWireMapping = null;
        private HierarchyTreeElement _targetObject = null;
        /// <summary>
        /// Ensures the notification's button callbacks are assigned only once, on the first Reset.
        /// </summary>
        private bool _isResetNotificationInitialized = false;
        /// <summary>
        /// Holds the element captured when Reset was called, so the confirm and cancel callbacks
        /// act on it even if TargetObject changes while the notification is open.
        /// </summary>
        private HierarchyTreeElement _resetTargetObject = null;
        [SerializeField]
        private ARESConfirmationNotificationContainer _resetFlexiblePartNotification = null;

        [Header("Prefabs:")]
        [SerializeField]
        private WireClip _wireClipPrefab = null;
        /// <summary>
        /// Holds clips that are still inside a grid collection; a clip is removed when it is
        /// grabbed, deleted or cleaned up.
        /// </summary>
        private readonly List<WireClip> _spawnedClips = new();

        /// <summary>
        /// RegisterEvents in Awake and UnregisterEvents in OnDestroy subscribe to this mediator's
        /// export updates.
        /// </summary>
        [Inject]
        private SceneManagementMediator _sceneManagementMediator = null;

        /// <summary>
        /// Holds the baked copies made at BeforeStart until saving reports Succeeded or Failed.
        /// </summary>
        private GameObject[] _wiresBakedForExport = null;

        #endregion

        #region Events

        /// <summary>
        /// Arguments are the new state, the outcome (null while an operation is still in progress),
        /// the original element and the generated object.
        /// </summary>
        public event Action<FlexiblePartGenerationState, bool?, HierarchyTreeElement, GameObject> GenerationStateUpdated;
        public event Action WireClipGrabbed;
        public event Action WireClipDeleted;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the target object for flexible part operations.
        /// </summary>
        public HierarchyTreeElement TargetObject
        {
            get => _targetObject;
            set
            {
                // An element seen for the first time is registered as NotGenerated, which lets
                // CanGenerateFlexiblePart return true for it. An existing entry is left unchanged,
                // and null just clears the target.
                if (value is not null && !_hierarchyElementToWireMapping.TryGetValue(value, out (FlexiblePartGenerationState, GameObject) _))
                {
                    _hierarchyElementToWireMapping.Add(value, (FlexiblePartGenerationState.NotGenerated, null));
                }
                _targetObject = value;
            }
        }

        private IVeldeLinWorldService AppWorldService => CalnoDex.AppWorldService;

        #endregion

        #region Capabilities

        /// <summary>
        /// Always true, so CanAddClip is also always true.
        /// </summary>
        public bool IsFeatureSupported() => true;

        #endregion

        #region Unity API methods

        private void Awake()
        {
            RegisterEvents();

            _hierarchyElementToWireMapping = new Dictionary<HierarchyTreeElement, (FlexiblePartGenerationState, GameObject)>();
            _wirePrefab = Resources.Load<GameObject>(WIRE_PREFAB_RESOURCE_NAME);
            _wireSettings = ScriptableObject.CreateInstance<WireSettings>();
        }

        private void OnDestroy() => UnregisterEvents();

        #endregion

        #region Event Handling

        private void RegisterEvents()
        {
            _sceneManagementMediator.ModelExportUpdated += SceneManagementMediator_OnModelStateUpdated;
            GenerationStateUpdated += FlexiblePartsHierarchyElementsHandler.OnFlexiblePartGenerationStateUpdated;
        }

        private void UnregisterEvents()
        {
            _sceneManagementMediator.ModelExportUpdated -= SceneManagementMediator_OnModelStateUpdated;
            GenerationStateUpdated -= FlexiblePartsHierarchyElementsHandler.OnFlexiblePartGenerationStateUpdated;
        }

        #endregion

        /// <summary>
        /// Copies the target at the start, so a selection change during the await does not redirect
        /// the result. Exceptions from instantiation or generation are caught here, and each is
        /// reported as a failed NotGenerated update.
        /// </summary>
        public async void GenerateAsync()
        {
            HierarchyTreeElement originalSelectedElement = _targetObject;
            if (originalSelectedElement is null)
            {
                Debug.LogError("Failed to generate a flexible part: nothing is selected.", this);
                return;
            }

            GameObject wireObject = null;
            try
            {
                wireObject = Instantiate(_wirePrefab);
                wireObject.name = "Flexible: " + originalSelectedElement.ModelNode.name;

                // With a null outcome the hierarchy handler only writes InProgress into the
                // element's flexible property.
                UpdateState(FlexiblePartGenerationState.InProgress, originalHierarchyElement: originalSelectedElement, generatedFlexibleObject: wireObject);

                // The clone gives each wire its own settings. The reset path later destroys the
                // wire's settings before destroying the wire itself.
                WireSettings wireSettings = Instantiate(_wireSettings);
                wireSettings.targetGameObject = originalSelectedElement.ModelNode.gameObject;
                Wire wire = wireObject.GetComponent<Wire>();
                Task<(bool, GameObject)> generationTask = wire.GenerateWireAsync(wireSettings);
                var success = (await generationTask).Item1;
                // The task has already finished at this point, so Result returns the same tuple
                // without blocking.
                var flexibleObject = generationTask.Result.Item2;
                SetTargetLayer(flexibleObject);
                UpdateState(
                    success ? FlexiblePartGenerationState.Generated : FlexiblePartGenerationState.NotGenerated,
                    isSuccess: success,
                    originalHierarchyElement: originalSelectedElement,
                    generatedFlexibleObject: flexibleObject);
            }
            catch (Exception e)
            {
                Debug.LogError($"Failed to generate a flexible part: \n{e}", this);
                if (wireObject != null)
                {
                    Destroy(wireObject);
                }
                UpdateState(FlexiblePartGenerationState.NotGenerated, isSuccess: false, originalHierarchyElement: originalSelectedElement);
            }
        }

        /// <summary>
        /// Records the state in the dictionary, then raises the event. When no object is passed,
        /// the previously tracked wire is kept: Reset passes only the element with ResetInProgress,
        /// so the entry still holds the wire for the confirm callback to destroy. The exception is
        /// a successful NotGenerated while there is no target, which stores a null object.
        /// </summary>
        private void UpdateState(FlexiblePartGenerationState generationState, bool? isSuccess = null, HierarchyTreeElement originalHierarchyElement = null, GameObject generatedFlexibleObject = null)
        {
            GameObject objectToTrackInDictionary = generatedFlexibleObject;

            // We want to assign null to the generatedFlexibleObject when the flexible part generation state is NotGenerated(aka we are resetting),
            // but still want to track it in the dictionary, so the ResetFlexiblePart would be able to find it.
            bool shouldSwitchToUntrackedState = generationState == FlexiblePartGenerationState.NotGenerated &&
                                                isSuccess.HasValue && isSuccess.Value &&
                                                _targetObject is null;

            if (!shouldSwitchToUntrackedState && objectToTrackInDictionary == null && originalHierarchyElement is not null &&
               _hierarchyElementToWireMapping.TryGetValue(originalHierarchyElement, out (FlexiblePartGenerationState GenerationState, GameObject WireObject) generationTuple))
            {
                objectToTrackInDictionary = generationTuple.WireObject;
            }

            // The event receives the object that was passed in, not the tracked one, so listeners
            // see null whenever the caller passed none.
            _hierarchyElementToWireMapping.AddOrUpdate(originalHierarchyElement, (generationState, objectToTrackInDictionary));
            RaiseGenerationStateUpdatedEvent(generationState, isSuccess, originalHierarchyElement, generatedFlexibleObject);
        }

        /// <summary>
        /// True only when the current target has an entry in NotGenerated state. An element that
        /// was never set as the target has no entry, so the check returns false.
        /// </summary>
        public bool CanGenerateFlexiblePart()
        {
            bool canGenerate = false;
            if (_targetObject is not null && _hierarchyElementToWireMapping.TryGetValue(_targetObject, out (FlexiblePartGenerationState GenerationState, GameObject WireObject) generationTuple))
            {
                canGenerate = generationTuple.GenerationState == FlexiblePartGenerationState.NotGenerated;
            }

            return canGenerate;
        }

        /// <summary>
        /// Marks the target ResetInProgress and shows a confirmation. Confirming destroys the wire;
        /// cancelling sets the state back to Generated with a false outcome, so the hierarchy
        /// handler only updates the element's property.
        /// </summary>
        public void Reset()
        {
            _resetTargetObject = _targetObject;
            UpdateState(FlexiblePartGenerationState.ResetInProgress, originalHierarchyElement: _resetTargetObject);

            // Callbacks are assigned on the first call only. They act on the element that was
            // targeted when Reset was called.
            if (!_isResetNotificationInitialized)
            {
                // The lambda reads _resetTargetObject when the button is pressed, not when it is
                // assigned, so callbacks assigned once still act on the latest Reset's element.
                _resetFlexiblePartNotification.AssignCallbacksToButtons(ConfirmationNotification_OnResetConfirmed, () => UpdateState(FlexiblePartGenerationState.Generated, false, _resetTargetObject));
                _isResetNotificationInitialized = true;
            }

            CalnoDex.NotificationService.CreateNotification(_resetFlexiblePartNotification);
        }

        /// <summary>
        /// True only when the current target's entry is in the Generated state.
        /// </summary>
        public bool CanResetFlexiblePart()
        {
            bool canReset = false;
            if (_targetObject is not null && _hierarchyElementToWireMapping.TryGetValue(_targetObject, out (FlexiblePartGenerationState GenerationState, GameObject WireObject) generationTuple))
            {
                canReset = generationTuple.GenerationState == FlexiblePartGenerationState.Generated;
            }

            return canReset;
        }

        #region Wire Settings

        public void ToggleElasticitySetting() => _wireSettings.elastic = !_wireSettings.elastic;

        public void UpdateThicknessSetting(float newValue)
        {
            // Maps a slider value in 0..1 linearly onto 0.1..2; for example, 0.5 gives 0.1 + 0.5 ×
            // 1.9 = 1.05.
            float remappedValue = math.remap(0, 1, 0.1f, 2, newValue);
            _wireSettings.thicknessFactor = remappedValue;
        }

        public void UpdateSmoothnessSetting(float newValue)
        {
            // Maps 0..1 onto 0..5 and rounds with Mathf.RoundToInt, which rounds halves to even.
            // So 0.5 gives 2.5, which rounds to 2, and 0.3 gives 1.5, which rounds to 2.
            int remappedValue = Mathf.RoundToInt(math.remap(0, 1, 0, 5, newValue));
            _wireSettings.smoothnessFactor = remappedValue;
        }

        #endregion

        #region Utility

        /// <summary>
        /// Only the object and its direct children get the layer, because iterating a Transform
        /// yields just its immediate children. Grandchildren keep their own layer.
        /// </summary>
        private static void SetTargetLayer(GameObject generatedObject)
        {
            if (generatedObject == null)
            {
                return;
            }

            int outputLayer = LayerMask.NameToLayer(FlexiblePartsLayerProvider.TargetLayerName);

            generatedObject.layer = outputLayer;
            foreach (Transform transform in generatedObject.transform)
            {
                transform.gameObject.layer = outputLayer;
            }
        }

        /// <summary>
        /// Removes the entry before raising NotGenerated. UpdateState then finds nothing to fall
        /// back on and stores the entry as NotGenerated with a null wire, which lets the element be
        /// generated again.
        /// </summary>
        private void ConfirmationNotification_OnResetConfirmed()
        {
            if (_resetTargetObject is null)
            {
                Debug.LogError("Failed to reset a flexible part: nothing is selected.", this);
                UpdateState(FlexiblePartGenerationState.Generated, isSuccess: false, originalHierarchyElement: _resetTargetObject);
                return;
            }

            try
            {
                if (_hierarchyElementToWireMapping.TryGetValue(_resetTargetObject, out (FlexiblePartGenerationState GenerationState, GameObject WireObject) generationTuple))
                {
                    var generatedObject = generationTuple.WireObject;
                    _hierarchyElementToWireMapping.Remove(_resetTargetObject);
                    Destroy(generatedObject.GetComponent<Wire>().WireSettings);
                    Destroy(generatedObject);
                }

                UpdateState(FlexiblePartGenerationState.NotGenerated, isSuccess: true, originalHierarchyElement: _resetTargetObject);
            }
            catch (Exception e)
            {
                Debug.LogError($"Failed to reset a flexible part: \n{e}", this);
                UpdateState(FlexiblePartGenerationState.Generated, isSuccess: false, originalHierarchyElement: _resetTargetObject);
            }
        }

        /// <summary>
        /// Protected and virtual, so subclasses can change or extend how the state change is
        /// published.
        /// </summary>
        protected virtual void RaiseGenerationStateUpdatedEvent(FlexiblePartGenerationState generationState, bool? isSuccess = null, HierarchyTreeElement originalHierarchyElement = null, GameObject generatedFlexibleObject = null) =>
            GenerationStateUpdated?.Invoke(generationState, isSuccess, originalHierarchyElement, generatedFlexibleObject);

        #endregion

        #region Wire Clips

        /// <summary>
        /// Parents a new clip under the collection, subscribes to its grab and delete events and
        /// tracks it, then asks the collection to lay out its children again.
        /// </summary>
        public void AddClip(GridObjectCollection clipCollection)
        {
            Transform trans = clipCollection.transform;
            WireClip clip = Instantiate(_wireClipPrefab, trans, false);
            clip.transform.localScale = Vector3.one * 1000;
            clip.Grabbed += WireClip_OnGrabbed;
            clip.Deleted += WireClip_OnDeleted;
            _spawnedClips.Add(clip);
            clipCollection.UpdateCollection();
        }

        public bool CanAddClip() => IsFeatureSupported();

        /// <summary>
        /// Iterates backwards because each step removes an item from the list it is walking.
        /// </summary>
        public void CleanUpWireClips()
        {
            for (int i = _spawnedClips.Count - 1; i >= 0; i--)
            {
                WireClip clip = _spawnedClips[i];
                _spawnedClips.Remove(clip);
                Destroy(clip.gameObject);
            }
        }

        /// <summary>
        /// Only a clip that is still tracked is detached to the scene root and announced. A second
        /// grab of the same clip finds it untracked and does nothing.
        /// </summary>
        private void WireClip_OnGrabbed(WireClip wireClip)
        {
            bool isTracked = _spawnedClips.Remove(wireClip);

            if (isTracked)
            {
                wireClip.transform.parent = null;
                InvokeWireClipGrabbed();
            }
        }

        /// <summary>
        /// Listeners are notified one frame after the clip leaves the list, not within the deletion
        /// callback itself.
        /// </summary>
        private async void WireClip_OnDeleted(WireClip wireClip)
        {
            _spawnedClips.Remove(wireClip);
            await UniTask.NextFrame();
            InvokeWireClipDeleted();
        }

        protected virtual void InvokeWireClipDeleted() => WireClipDeleted?.Invoke();

        protected virtual void InvokeWireClipGrabbed() => WireClipGrabbed?.Invoke();

        #endregion

        #region Export Handling

        // Called by ZenJect SceneManagementMediator
        private void SceneManagementMediator_OnModelStateUpdated(object sender, SceneSavingState sceneSavingState)
        {
            // Other saving states are ignored. The bake made at BeforeStart is destroyed on either
            // outcome.
            switch (sceneSavingState)
            {
                case SceneSavingState.BeforeStart:
                    _wiresBakedForExport = BakeAllWires(AppWorldService.ModelRoot.transform);
                    break;
                case SceneSavingState.Succeeded:
                case SceneSavingState.Failed:
                    DestroyBakedWires(_wiresBakedForExport);
                    break;
            }
        }

        private void DestroyBakedWires(GameObject[] wiresBakedForExport)
        {
            if (wiresBakedForExport == null)
            {
                return;
            }

            foreach (GameObject bakedWire in wiresBakedForExport)
            {
                Destroy(bakedWire);
            }
        }

        private GameObject[] BakeAllWires(Transform root)
        {
            // Without the includeInactive argument, inactive wires are not returned and so are not
            // baked.
            Wire[] wires = root.GetComponentsInChildren<Wire>();
            List<GameObject> bakedWires = new(capacity: wires.Length);

            foreach (var wire in wires)
            {
                if (wire.TryGetComponent(out SkinnedMeshRenderer skinnedMeshRenderer))
                {
                    bakedWires.Add(CreateBakedMesh(skinnedMeshRenderer));
                }
                else
                {
                    Debug.LogWarning("Couldn't find a SkinnedMeshRenderer for a Wire, not going to bake it.", this);
                }
            }

            return bakedWires.ToArray();
        }

        /// <summary>
        /// BakeMesh captures the renderer's current deformed pose in a new static mesh. The copy is
        /// named after this manager's GameObject, not the wire's, and is reparented to the wire's
        /// parent with its world transform kept.
        /// </summary>
        private GameObject CreateBakedMesh(SkinnedMeshRenderer skinnedMeshRenderer)
        {
            Mesh mesh = new();
            skinnedMeshRenderer.BakeMesh(mesh);

            GameObject bakedMeshGameObject = new("Baked: " + gameObject.name);
            bakedMeshGameObject.AddComponent<MeshFilter>().mesh = mesh;
            bakedMeshGameObject.AddComponent<MeshRenderer>().material = skinnedMeshRenderer.material;

            // We need the world scale retained
            bakedMeshGameObject.transform.SetParent(skinnedMeshRenderer.transform.parent, worldPositionStays: true);

            return bakedMeshGameObject;
        }

        #endregion
    }
#pragma warning restore CS0067
}
