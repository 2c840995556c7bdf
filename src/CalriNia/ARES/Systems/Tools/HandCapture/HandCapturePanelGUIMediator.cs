/*
 * Manages hand snapshots captured from tracked rigged hands. GUI actions set the side and color,
 * and the capture action bakes each matching visible hand mesh into a snapshot. The snapshot is
 * placed under the active space's snapshot root, added to the hierarchy tree and sent to other
 * users through the synchronisation mediator. Add and delete keep _handSnapshotList, the data
 * container and _handCounterMap in step, and a side's name counter restarts at 1 once none of that
 * side remain. It also toggles rigged-hand mesh visibility from a stored flag and the collision
 * visual type, and keeps per-animation colors as JSON in the settings. Initialize must run first,
 * since it sets up the GUI controller, hierarchy service and color dictionary.
 */
using Cysharp.Threading.Tasks;
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.ARES.Systems.ContentCreation.Measurement;
using CalriNia.ARES.Systems.HandMenuSettings;
using CalriNia.ARES.Systems.HandToolVisualizer;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.Services.HierarchyService;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using Microsoft.MixedReality.Toolkit.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Localization.Components;
using UtilityBox;
using Zenject;
using CalriNia.ARES.Systems.ApplicationSettings;

namespace CalriNia.ARES.Systems.Tools.HandCapture
{
    public class HandCapturePanelGUIMediator : BasePanelMediator
    {
        /// <summary>
        /// Both are filled by InitializeGuiParameters in Initialize and stay null until then.
        /// </summary>
        private IPanelController _guiController;
        private HandCapturePanelGUIContainer _guiContainer;

        [Header("Settings")]
        [SerializeField, Tooltip("List of GUIContainers for configuring different GUI settings for different target devices")]
        private List<HandCapturePanelGUIContainer> _guiContainers;

        [SerializeField] private SceneManagementMediator _sceneManagementMediator;
        [SerializeField] private AudioSource _handCaptureSound;
        [SerializeField] private HandCaptureSynchronisationMediator _handCaptureSynchronisationMediator;
        [SerializeField] private HandMenuSettingsGUIMediator _handMenuSettingsGUIMediator;

        [SerializeField] private HandSnapshot _handSnapshotPrefab;

        [SerializeField] private LocalizeStringEvent _noHandsDetectedStrEvent;
        [SerializeField] private LocalizeStringEvent _wrongHandSettingStrEvent;
        [SerializeField] private LocalizeStringEvent _only5HandsAllowedStrEvent;

        [Inject] private MeshCollisionVisualMediator _meshCollisionVisualMediator;

        /// <summary>
        /// Set only through the SelectHandSide GUI action. Both matches either side in
        /// IsHandednessSelectedInUi.
        /// </summary>
        private Handedness _selectedHandedness;

        /// <summary>
        /// Added to only by AddHandSnapshot and removed from only by DeleteHandSnapshot and
        /// RemoveAllHandSnapshots. Tree updates and selection lookups find snapshots here by id or
        /// instance ID.
        /// </summary>
        private readonly List<HandSnapshot> _handSnapshotList = new();
        public IReadOnlyList<HandSnapshot> HandSnapshotList => _handSnapshotList;

        /// <summary>
        /// Initialize subscribes the RPC deletion sync, so invoking this tells other users about a
        /// deletion. Local removal is a separate step.
        /// </summary>
        public Action<string> DeleteButtonClicked;
        public Action<string, bool> LockButtonClicked;

        /// <summary>
        /// Maps an animation file name to a color stored as a JSON string. It is loaded in
        /// Initialize and written back to settings on every add or remove.
        /// </summary>
        private Dictionary<string, string> HandAnimationColors { get; set; }
        public Color CurrentAnimatedHandColor { get; set; }
        private Color _selectedHandColor;
        private readonly string _settingsCategory = "MY_SETTINGS";

        [Inject] private SettingsManager _settingsManager;

        /// <summary>
        /// Read from the scene mediator on every access, so HandSnapshotRoot always follows the
        /// current space.
        /// </summary>
        private AresSpace _activeSpace => _sceneManagementMediator.ActiveSpace;
        public Transform HandSnapshotRoot => _activeSpace.HandSnapshotRoot;

        private HandCaptureDataContainer _handCaptureDataContainer;

        public HandCaptureDataContainer HandCaptureDataContainer
        {
            get => _handCaptureDataContainer;
            set => _handCaptureDataContainer = value;
        }

        /// <summary>
        /// Counts children of the scene root rather than _handSnapshotList, so the two counts can
        /// differ.
        /// </summary>
        public bool HasHandSnapShots => HandSnapshotRoot != null && HandSnapshotRoot.childCount > 0;

        private IHierarchyService _hierarchyService;

        /// <summary>
        /// Holds the next number for snapshot names on each side, starting at 1. Only Left and
        /// Right are keys, so indexing with any other Handedness throws KeyNotFoundException.
        /// </summary>
        private Dictionary<Handedness, int> _handCounterMap = new()
        {
            { Handedness.Left, 1 },
            { Handedness.Right, 1 }
        };

        public override void Initialize()
        {
            base.Initialize();

            // The actions output is discarded; only the container and controller are kept for
            // later GUI calls.
            base.InitializeGuiParameters(_guiContainers, out _guiContainer, out HandCapturePanelGUIActions _,
                out _guiController);


            // With this subscription, every OnDeleteButtonClicked also sends the deletion RPC.
            // OnDestroy removes it.
            DeleteButtonClicked += HandMeshObject_DeleteButtonClicked;

            InitializeHandAnimationColors();

            // Selection registration and tree updates use this service, so they need Initialize to
            // have run.
            _hierarchyService =
                CalnoDex.GetService<IHierarchyService>(null, showLogs: true);

            // Lets hand mesh visibility follow collision visual changes. OnDestroy unsubscribes.
            _meshCollisionVisualMediator.CollisionVisualTypeChanged += MeshCollisionVisualMediator_CollisionVisualTypeChanged;
        }

        private void Gui_HandColorSelected(Color handColor)
        {
            _selectedHandColor = handColor;
        }

        /// <summary>
        /// Only broadcasts the deletion. DeleteHandSnapshot removes the local object.
        /// </summary>
        private void HandMeshObject_DeleteButtonClicked(string handId)
        {
            _handCaptureSynchronisationMediator.RPC_SyncHandObjectDeletion(handId);
        }

        public override void PassContentToController(Transform contentParent)
        {
            _guiController.PassContentBody(contentParent);
        }

        /// <summary>
        /// The capture button maps to Gui_CaptureHandSnapshot, and the color and side callbacks
        /// store the values that capture uses.
        /// </summary>
        public override CalriNiaGUIActions SetGuiActions()
        {
            return new HandCapturePanelGUIActions
            {
                CloseGUI = Gui_Close,
                HandColorSelectionClickAction = Gui_HandColorSelected,
                CaptureHandMeshUiButtonClick = Gui_CaptureHandSnapshot,
                SelectHandSide = Gui_HandSideSelected
            };
        }

        private void Gui_HandSideSelected(Handedness handedness)
        {
            _selectedHandedness = handedness;
        }

        public override void OpenGUI()
        {
            base.OpenGUI();

            _guiController.OpenGUI();
        }

        private void Gui_Close()
        {
            CloseGUI();
        }

        public override void CloseGUI()
        {
            base.CloseGUI();

            _guiController.CloseGui();
        }

        /// <summary>
        ///     Adds an object to the list of object to be saved
        /// </summary>
        /// <param name="handSnapshot"></param>
        public HandCaptureData AddHandSnapshot(HandSnapshot handSnapshot)
        {
            // The snapshot must be in the list before the tree update, because
            // UpdateSpaceRootTreeAsync looks it up there by id and returns without adding
            // otherwise. The task is not awaited, so tree registration can finish after this
            // returns.
            _handSnapshotList.Add(handSnapshot);
            UpdateSpaceRootTreeAsync(UpdateMode.Add, handSnapshot.HandId);
            return handSnapshot.ToHandCaptureData();
        }

        /// <summary>
        /// Subscribes to both the element's own selected property and its ancestor-selected
        /// property, so selecting a parent node also highlights the snapshot.
        /// </summary>
        private void RegisterSelection(HandSnapshot handSnapshot)
        {
            HierarchyTreeElement hierarchyTreeElement =
                _hierarchyService.SpaceRootTree.GetHierarchyNode(handSnapshot.transform);

            if (hierarchyTreeElement == null)
            {
                Debug.LogError($"Could not find hierarchy tree element for hand snapshot with id: {handSnapshot.HandId}");
                return;
            }

            ElementSelectedProperty elementSelectedProperty =
                hierarchyTreeElement.GetProperty<ElementSelectedProperty>();

            AncestorSelectedProperty ancestorSelectedProperty =
                hierarchyTreeElement.GetProperty<AncestorSelectedProperty>();

            ancestorSelectedProperty.OnPropertyChanged += OnSelectionChanged;
            elementSelectedProperty.OnPropertyChanged += OnSelectionChanged;
        }

        private void OnSelectionChanged(object sender, PropertyEventArgs args)
        {
            HierarchyTreeElement element = args.Result.Reference;

            // Selected when the element is selected directly or through one of its ancestors.
            bool isSelected = ElementSelectedProperty.AllSelectedElements.Contains(element) ||
                              AncestorSelectedProperty.AllSelectedElements.Contains(element);

            // Matches the tree element to a snapshot by comparing GameObject instance IDs.
            HandSnapshot handSnapshot =
                _handSnapshotList.FirstOrDefault(i => i.gameObject.GetInstanceID() == element.ModelNode.gameObject.GetInstanceID());


            if (!handSnapshot)
            {
                Debug.LogError($"Could not find Hand snapshot for the hierarchy tree element: {element.ModelNode.name}");
                return;
            }

            handSnapshot.EnableSelectionVisuals(isSelected);
        }

        public List<Transform> GetSpawnedHandObjects()
        {
            return TransformUtil.GetChildren(HandSnapshotRoot);
        }

        /// <summary>
        /// Broadcasts first through the event, then removes the snapshot locally.
        /// </summary>
        public void OnDeleteButtonClicked(string handId)
        {
            DeleteButtonClicked?.Invoke(handId);
            DeleteHandSnapshot(handId);
        }

        public void DeleteHandSnapshot(string handId)
        {
            if (HandCaptureDataContainer != null) HandCaptureDataContainer.RemoveData(handId);

            // Deregistration comes before the tree update, and the tree update before list
            // removal. The tree lookup needs the transform, and UpdateSpaceRootTreeAsync finds the
            // snapshot in the list by id.
            HandSnapshot handSnapshot = GetHandSnapshotById(handId);

            DeregisterSelection(handSnapshot);
            UpdateSpaceRootTreeAsync(UpdateMode.Remove, handId);
            _handSnapshotList.Remove(handSnapshot);

            Destroy(handSnapshot.gameObject);

            // Resets a side's counter to 1 only when no snapshot of that side remains. With the
            // left counter at 3 and one left snapshot left, it stays 3, so numbers are not reused.
            UpdateHandCounterMap();
        }

        private void DeregisterSelection(HandSnapshot handSnapshot)
        {
            HierarchyTreeElement hierarchyTreeElement =
                _hierarchyService.SpaceRootTree.GetHierarchyNode(handSnapshot.transform);

            if (hierarchyTreeElement == null)
            {
                Debug.LogError($"Could not find hierarchy tree element for hand snapshot with id: {handSnapshot.HandId}");
                return;
            }

            ElementSelectedProperty elementSelectedProperty =
                hierarchyTreeElement.GetProperty<ElementSelectedProperty>();

            AncestorSelectedProperty ancestorSelectedProperty =
                hierarchyTreeElement.GetProperty<AncestorSelectedProperty>();

            elementSelectedProperty.OnPropertyChanged -= OnSelectionChanged;
            ancestorSelectedProperty.OnPropertyChanged -= OnSelectionChanged;
        }

        /// <summary>
        ///     Adds the hand snapshot to or removes it from the space root hierarchy tree
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="handId"></param>
        private async Task UpdateSpaceRootTreeAsync(UpdateMode mode, string handId)
        {
            // Tree nodes are placed under the app world's HandCaptureRoot, not under the space's
            // HandSnapshotRoot.
            Transform modelRoot = CalnoDex.AppWorldService.HandCaptureRoot.transform;

            HandSnapshot handObject = _handSnapshotList.FirstOrDefault(i => i.HandId == handId);

            // Returns silently when the id is not in _handSnapshotList.
            if (modelRoot == null || handObject == null)
                return;

            switch (mode)
            {
                case UpdateMode.Add:
                    await _hierarchyService.AddTreeElement(handObject.transform, modelRoot,
                        HierarchyTreeElementType.HandSnapshot);
                    // Registered after the awaited add so the tree node already exists for
                    // GetHierarchyNode.
                    RegisterSelection(handObject);
                    break;
                case UpdateMode.Remove:
                    // The Remove path has no await before this call, so it runs at once and finds
                    // the node by the object's name.
                    _hierarchyService.DeleteTreeElement(handObject.name, modelRoot);
                    break;
            }
        }

        /// <summary>
        /// Returns true and shows the localized toast with duration 3 when no rigged hands are
        /// tracked. Otherwise it returns false without a message.
        /// </summary>
        public bool IsHandsNotFound()
        {
            // Check if there are any tracked hands
            if (ActiveRiggedHandObjects.IsNullOrEmptyList())
            {
                string localizedString = _noHandsDetectedStrEvent.LocalizedString();
                HudNotification.Instance.ToastMessageWorldspace.Show(localizedString, duration: 3);

                return true;
            }

            return false;
        }

        private void Gui_CaptureHandSnapshot()
        {
            HudNotification.Instance.EnableHudText(false);

            // Turns on the meshes of non-animated rigged hands before the loop. Both the
            // wrong-side path and CreateAllHandMeshSnapshots restore IsHandMeshVisible afterwards.
            ApplyHandMeshVisibilitySetting(true);

            List<RiggedHandObject> capturedHandList = new();

            bool isCapturedHand = false;

            // A hand is captured only if its side matches the UI selection and its
            // SkinnedMeshRenderer is enabled. For example, with Right selected and both hands
            // tracked, only the right hand is captured.
            foreach (RiggedHandObject handObject in ActiveRiggedHandObjects)
            {
                SkinnedMeshRenderer skinnedMesh = handObject.GetComponentInChildren<SkinnedMeshRenderer>();

                if (handObject.GetHandedness == Handedness.Left && IsHandednessSelectedInUi(Handedness.Left) && skinnedMesh.enabled)
                {
                    capturedHandList.Add(handObject);
                    isCapturedHand = true;
                }
                else if (handObject.GetHandedness == Handedness.Right && IsHandednessSelectedInUi(Handedness.Right) && skinnedMesh.enabled)
                {
                    capturedHandList.Add(handObject);
                    isCapturedHand = true;
                }
            }

            // Warns only when exactly one hand is tracked and it did not match. With zero or two
            // tracked hands and no match, the flow goes on with an empty list, making no snapshots
            // but still restoring visibility and playing the sound.
            if (ActiveRiggedHandObjects.Count == 1 && !isCapturedHand)
            {
                string localizedString = _wrongHandSettingStrEvent.LocalizedString();
                HudNotification.Instance.ToastMessageWorldspace.Show(localizedString, duration: 3);

                // Re-apply default visibility setting
                ApplyHandMeshVisibilitySetting(IsHandMeshVisible);

                return;
            }

            // Create hand snapshots depending on the setting from the HandManager and append to the hand container
            CreateAllHandMeshSnapshots(capturedHandList);
        }

        private bool IsHandednessSelectedInUi(Handedness handSide)
        {
            // Both counts as a match for either side.
            return handSide == _selectedHandedness || _selectedHandedness == Handedness.Both;
        }

        public bool IsHandsMaxCountReached()
        {
            // Returns true and shows the localized limit toast once five or more snapshots exist.
            // It only checks and never removes anything.
            if (_handSnapshotList.Count >= 5)
            {
                string localizedString = _only5HandsAllowedStrEvent.LocalizedString();
                HudNotification.Instance.ToastMessageWorldspace.Show(localizedString, duration: 3);

                return true;
            }

            return false;
        }

        private void CreateAllHandMeshSnapshots(List<RiggedHandObject> capturedHandList)
        {
            // Created on the first capture when none has been set, so later deletion and
            // serialization have a container to use.
            if (_handCaptureDataContainer == null) _handCaptureDataContainer = new HandCaptureDataContainer();

            foreach (RiggedHandObject capturedHand in capturedHandList)
            {
                CreateHandSnapshotFromTrackedHands(capturedHand);
            }

            ApplyHandMeshVisibilitySetting(IsHandMeshVisible);

            // Plays once per capture call, whatever the number of snapshots made.
            _handCaptureSound.Play();
        }

        public HandSnapshot CreateHandFromPrefab()
        {
            // The new object has no parent yet, and callers parent it. The serializer also uses
            // this when rebuilding saved snapshots.
            HandSnapshot handSnapshot = Instantiate(_handSnapshotPrefab.gameObject).GetComponent<HandSnapshot>();
            handSnapshot.GetComponentInChildren<HandSnapshotUi>().Initialize();
            return handSnapshot;
        }

        private void CreateHandSnapshotFromTrackedHands(RiggedHandObject capturedHand)
        {
            SkinnedMeshRenderer skinnedMesh = capturedHand.GetComponentInChildren<SkinnedMeshRenderer>();
            Mesh mesh = new Mesh();

            // BakeMesh copies the skinned mesh's current pose into a static Mesh, freezing the
            // captured shape.
            skinnedMesh.BakeMesh(mesh);

            HandSnapshot handSnapshot = CreateHandFromPrefab();

            handSnapshot.SetMesh(mesh);
            handSnapshot.HandColor = _selectedHandColor;

            Handedness handSide = capturedHand.GetHandedness;
            // Takes a number and advances that side's counter, so each capture consumes one number
            // per side.
            int handSnapshotCounter = GetHandSnapshotCounter(handSide);

            handSnapshot.SetHandedness(handSide);

            // A fresh id is made locally. Other users get it through the RPC data.
            handSnapshot.GenerateId();
            handSnapshot.GenerateName(handSnapshotCounter);

            // NOTE: This is for captured hand models so regardless of its current local y-axis position,
            // it will be sync'ed with the hand's current y-axis world position.
            handSnapshot.transform.localPosition = capturedHand.transform.localPosition;
            handSnapshot.transform.position = capturedHand.transform.position;
            // Assigning transform.parent keeps the world position just set, so the snapshot stays
            // where the hand was.
            handSnapshot.transform.parent = HandSnapshotRoot;

            // Each snapshot is sent on its own as a one-item list.
            HandCaptureData newHandCaptureData = AddHandSnapshot(handSnapshot);

            List<HandCaptureData> data = new List<HandCaptureData>
            {
                newHandCaptureData
            };

            _handCaptureSynchronisationMediator.RPC_SendHandSnapshots(data);
        }

        /// <summary>
        ///     Gets the current counter  and increment.
        /// </summary>
        /// <param name="handedness"></param>
        public int GetHandSnapshotCounter(Handedness handedness)
        {
            // Returns the current value and then increments it. The first left capture gets 1 and
            // leaves 2 for the next.
            int counter = _handCounterMap[handedness];
            _handCounterMap[handedness]++;
            return counter;
        }

        private void UpdateHandCounterMap()
        {
            // Recomputed from the list after every removal.
            bool rightHandExists = _handSnapshotList.Exists(i => i.Handedness == Handedness.Right);
            bool leftHandExists = _handSnapshotList.Exists(i => i.Handedness == Handedness.Left);

            if (!rightHandExists) _handCounterMap[Handedness.Right] = 1;

            if (!leftHandExists) _handCounterMap[Handedness.Left] = 1;
        }

        public HandSnapshot GetHandSnapshotById(string handId)
        {
            // Linear search by HandId. It logs an error and returns null when no snapshot has that
            // id.
            foreach (HandSnapshot handSnapshot in _handSnapshotList)
                if (handSnapshot.HandId == handId)
                    return handSnapshot;

            Debug.LogError($"Could not find HandSnapshot with id: {handId}");
            return null;
        }

        public void RemoveAllHandSnapshots(bool isSync = false)
        {
            foreach (HandSnapshot handMesh in _handSnapshotList)
            {
                // The list is cleared only after this loop, so the tree update can still find each
                // snapshot by id. Destroy is deferred by Unity, so the object's name is still
                // readable for the removal.
                UpdateSpaceRootTreeAsync(UpdateMode.Remove, handMesh.HandId);
                Destroy(handMesh.gameObject);
            }

            // Other users are told only when isSync is true.
            if (isSync) _handCaptureSynchronisationMediator.RPC_SyncAllHandsDeletion();

            if (_handCaptureDataContainer != null) _handCaptureDataContainer.ClearData();

            _handSnapshotList.Clear();

            // The list is now empty, so both counters return to 1.
            UpdateHandCounterMap();
        }

        protected override void OnDestroy()
        {
            DeleteButtonClicked -= HandMeshObject_DeleteButtonClicked;
            _meshCollisionVisualMediator.CollisionVisualTypeChanged -= MeshCollisionVisualMediator_CollisionVisualTypeChanged;

            base.OnDestroy();
        }

        /// <summary>
        /// Kept current by AddRiggedHand and RemoveRiggedHand. Capture and visibility changes act
        /// on this list.
        /// </summary>
        public List<RiggedHandObject> ActiveRiggedHandObjects { get; } = new ();
        /// <summary>
        /// Changed only by SetHandMeshVisibilitySetting, which does not apply it.
        /// SetActiveAnimatedHands or a later capture or collision event applies it.
        /// </summary>
        public bool IsHandMeshVisible { get; private set; }

        public void AddRiggedHand(RiggedHandObject riggedHand)
        {
            ActiveRiggedHandObjects.Add(riggedHand);

            // Ensure the latest rigged hands match the visibility settings from other rigged hands
            CollisionVisualType curCollisionType = _meshCollisionVisualMediator.CurrentHandCollisionVisualType;

            // Visible when the user setting is on. Otherwise it is visible only when the collision
            // visual type is not Standard, so a new hand matches the hands already shown.
            bool isEnabled = IsHandMeshVisible ? IsHandMeshVisible : curCollisionType != CollisionVisualType.Standard;

            ApplyHandMeshVisibilitySetting(isEnabled);
        }

        public void RemoveRiggedHand(RiggedHandObject riggedHand)
        {
            ActiveRiggedHandObjects.Remove(riggedHand);
        }

        public void SetActiveAnimatedHands()
        {
            ApplyHandMeshVisibilitySetting(IsHandMeshVisible);
        }

        public void ApplyHandMeshVisibilitySetting(bool active)
        {
            // Does nothing when no rigged hands are tracked.
            if (ActiveRiggedHandObjects.Count == 0) return;

            // Only set the mesh visibility NOT the hand animations
            var filteredHands = ActiveRiggedHandObjects.Where(i => !i.IsAnimatedHands());

            foreach (var handObject in filteredHands)
            {
                if (handObject != null)
                {
                    // Toggles the active state of the GameObject that holds the
                    // SkinnedMeshRenderer, not the renderer's enabled flag that capture checks.
                    handObject.SkinnedMeshRenderer.gameObject.gameObject.SetActive(active);
                }
            }
        }

        private void MeshCollisionVisualMediator_CollisionVisualTypeChanged(CollisionVisualType visualType, bool isHandMesh, bool isRemoteUser)
        {
            // Ignores events that are not about hand meshes. Standard restores the user setting,
            // and any other type forces meshes on.
            if (!isHandMesh) return;
            if(visualType == CollisionVisualType.Standard)
            {
                ApplyHandMeshVisibilitySetting(IsHandMeshVisible);
                return;
            }

            ApplyHandMeshVisibilitySetting(true);
        }

        /// <summary>
        /// Set the mesh visibility
        /// </summary>
        /// <param name="isVisible"></param>
        public void SetHandMeshVisibilitySetting(bool isVisible)
        {
            IsHandMeshVisible = isVisible;
        }

        /// <summary>
        /// Initialize Animation Color Dictionary from settings service
        /// </summary>
        private void InitializeHandAnimationColors()
        {
            // Reads the "MY_SETTINGS" category and scans every pair. If the key appears more than
            // once, the last match wins.
            var parsedSettingsContainer = CalnoDex.ApplicationSettingsProvider.GetParsedSettingsContainer(_settingsCategory);

            string handAnimationColorKey = "HandAnimationColors";
            string handAnimationColorValueJson = null;
            foreach (var pair in parsedSettingsContainer.Settings)
            {
                if (pair.Key == handAnimationColorKey)
                {
                    handAnimationColorValueJson = pair.Value as string;
                }
            }

            HandAnimationColors = JsonUtil.JsonToDictionary(handAnimationColorValueJson);
        }

        /// <summary>
        /// Save Animation Color Dictionary to the settings service
        /// </summary>
        private void SaveHandAnimationColors()
        {
            var key = "HandAnimationColors";
            var json = JsonUtil.DictionaryToJson(HandAnimationColors);

            // Stores the JSON as a string, then asks the hand menu settings mediator to save all
            // settings.
            _settingsManager.SetSettingsValue(_settingsCategory, key, json, typeof(string));

            _handMenuSettingsGUIMediator.SaveAllSettings();
        }

        public void AddHandAnimationColor(string animationFileName, Color color)
        {
            var colorJsonStr = color.ToJson();
            // Dictionary.Add throws ArgumentException if the file name already has a color.
            HandAnimationColors.Add(animationFileName, colorJsonStr);

            SaveHandAnimationColors();
        }

        public void RemoveHandAnimationColor(string animationFileName)
        {
            HandAnimationColors.RemoveIfExist(animationFileName);

            // Settings are saved even when nothing was removed.
            SaveHandAnimationColors();
        }

        public Color GetHandAnimationColor(string animationFileName)
        {
            // Gray is returned for unknown names and passed as the fallback when parsing the
            // stored color.
            Color color = Color.gray;
            if (HandAnimationColors.ContainsKey(animationFileName))
            {
                color = ColorUtil.JsonToColor(HandAnimationColors[animationFileName], Color.gray);
            }
            return color;
        }
    }
}
