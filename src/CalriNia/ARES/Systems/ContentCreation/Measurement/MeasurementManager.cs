/*
 * Creates and tracks spatial measurements. Initialize reads the unit system from settings and
 * builds a MeasurementMap from the active GUI container's profile. While active, each qualifying
 * controller input adds a point at the cursor position to that map. Every add, delete or position
 * change goes through OnMeasurementUpdated, which raises MeasurementUpdated and mirrors adds and
 * deletes into the hierarchy service under the measurement root. Activate opens the GUI, which
 * creates the cursor, and subscribes to input; Deactivate reverses this. Per-mode counters hand
 * out increasing numbers and reset once no measurement of that mode remains.
 */
namespace CalriNia.ARES.Systems.ContentCreation.Measurement
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Cysharp.Threading.Tasks;
    using CalriNia.ARES.Systems.ObjectInteraction.Manipulation;
    using CalriNia.VeldeLin.Core.Application;
    using CalriNia.VeldeLin.Core.GUI;
    using CalriNia.VeldeLin.Core.Services;
    using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
    using CalriNia.VeldeLin.Definitions.InputService;
    using CalriNia.VeldeLin.Definitions.Transforms;
    using CalriNia.VeldeLin.Utilities.FloatUtilities;
    using CalriNia.Services.ApplicationSettingsProvider;
    using Microsoft.MixedReality.Toolkit;
    using Microsoft.MixedReality.Toolkit.Input;
    using Microsoft.MixedReality.Toolkit.UI;
    using Microsoft.MixedReality.Toolkit.Utilities;
    using UnityEngine;
    using UnityEngine.Localization;
    using UnityEngine.Serialization;
    using Zenject;
    using Services.HierarchyService;
    using ARES.Systems.ContentCreation;

    public class MeasurementManager : CalriNia.VeldeLin.Core.Mediators.BaseCalriNiaGUIMediator
    {
        /// <summary>
        /// Raised by OnMeasurementUpdated for every add, delete, position update and the refresh in
        /// Activate; the panel mediator listens to it to redraw its list and forward local changes.
        /// </summary>
        public event Action<MeasurementUpdateArgs> MeasurementUpdated;
        /// <summary>
        /// Raised with the new system each time settings load or change, just before every existing
        /// measurement object refreshes its text.
        /// </summary>
        public event Action<FloatUtilities.System> UnitsSystemChanged;
        /// <summary>
        /// Raised with true by TryToAddPoint before a point is dispatched; the false case comes
        /// only from outside callers of OnIsCreatingMeasurement.
        /// </summary>
        public event System.EventHandler<bool> IsCreatingMeasurement;
        [Inject]
        private MeasurementSynchronisationMediator _measurementSynchronisationMediator;
        [SerializeField]
        private List<MeasurementManagerGUIContainer> _GUIContainers;
        /// <summary>
        /// Picked from _GUIContainers by InitializeGuiParameters; its MeasurementProfile supplies
        /// the modes InitializeMeasurements exposes.
        /// </summary>
        private MeasurementManagerGUIContainer _activeGuiContainer;

        /// <summary>
        /// Set in Initialize; creates the cursor and measurement objects and destroys their game
        /// objects.
        /// </summary>
        private IMeasurementManagerGUIController _guiController;

        [SerializeField]
        [FormerlySerializedAs("_measurementPanelGUIMediator")]
        private MeasurementPanelMediator _measurementPanelMediator;

        [SerializeField]
        private ContentCreatorInputManager _contentCreatorInputManager;

        [SerializeField]
        private SettingsIOMediator _settingsIOMediator;

        [SerializeField]
        private LocalizedString _angleNameString;

        [SerializeField]
        private LocalizedString _distanceNameString;

        [SerializeField]
        private LocalizedString _angleDistanceNameString;

        [SerializeField]
        private ManipulationPanelMediator _manipulationPanelMediator;
        public IMeasurementManagerGUIController Controller => _guiController;
        /// <summary>
        /// Resolved through CalnoDex.AppWorldService on every access rather than cached.
        /// </summary>
        private Transform _measurementRoot => CalnoDex.AppWorldService.MeasurementRoot.transform;
        /// <summary>
        /// Records the last value passed to EnableMeasurementObjectManipulation, even when no
        /// measurements exist.
        /// </summary>
        public bool IsPanelOpened { get; private set; }
        public MeasurementMap Measurements { get; private set; }

        public bool IsMeasurementModeActive { get; private set; }
        public MeasurementCursorObject CursorObject { get; private set; }
        public FloatUtilities.System UnitSystem => _currentUnitsSystem;
        /// <summary>
        /// False before Initialize creates the map, as well as when the map holds no objects.
        /// </summary>
        public bool HasMeasurements => Measurements != null && Measurements.MeasurementObjects != null && Measurements.MeasurementObjects.Count > 0;
        public Handedness CurrentMeasurementHandType { get; set; }

        private FloatUtilities.System _currentUnitsSystem;

        private ICalnoDexSettingsProvider _settingsProvider;
        private const string SETTINGS_SCENEMANAGEMENT_UNITSYSTEM_KEY = "UnitsSystem";
        private IHierarchyService _hierarchyService;
        /// <summary>
        /// Next number to hand out per mode, starting at 1; GetMeasurementCounter returns and
        /// post-increments it, and UpdateMeasurementCounter puts a mode back to 1 once none of its
        /// measurements remain.
        /// </summary>
        private Dictionary<MeasurementMode, int> _measurementCounterMap = new Dictionary<MeasurementMode, int> { { MeasurementMode.Distance, 1 }, { MeasurementMode.Angle, 1 }, { MeasurementMode.AngleDistance, 1 } };

        public FloatUtilities.System GetCurrentUnitsSystem() => _currentUnitsSystem;

        /// <summary>
        /// Without a provider it logs and returns before subscribing, so the unit system keeps the
        /// enum's default value.
        /// </summary>
        private void InitializeSettingsProvider()
        {
            _settingsProvider = CalnoDex.ApplicationSettingsProvider;
            if (_settingsProvider == null)
            {
                Debug.LogError($"Couldn't get ApplicationSettingsProvider!", this);
                return;
            }

            _settingsIOMediator.AllSettingsLoaded += Settings_UpdatedSettings;
            _settingsProvider.SettingsDataChanged += SettingsProvider_SettingsDataChanged;

            // Reads the stored value once immediately instead of waiting for AllSettingsLoaded.
            // During Initialize the map does not exist yet, which UpdateExistingMeasurementObjects
            // tolerates.
            Settings_UpdatedSettings();
        }

        private void SettingsProvider_SettingsDataChanged(IParsedSettingsContainer container, bool isDirty)
        {
            // Reacts only to the Display category and looks the setting up by key. The value is
            // cast to int and then to the enum, so a stored 1 becomes the member whose value is 1.
            if (container.Category == SettingsCategory.Display.ToString())
            {
                var unitsSystemSetting = container.Settings.FirstOrDefault((i) => i.Key == SETTINGS_SCENEMANAGEMENT_UNITSYSTEM_KEY);
                _currentUnitsSystem = (FloatUtilities.System)(int)unitsSystemSetting.Value;
                OnUnitsSystemChanged();
            }
        }

        private void Settings_UpdatedSettings()
        {
            // Reads the key from the "SceneManagement" category. On failure it falls back to
            // Millimeter and additionally asks the map, if it exists, to update its unit system.
            if (!_settingsProvider.TryGetValueFromSettings<int>("SceneManagement", SETTINGS_SCENEMANAGEMENT_UNITSYSTEM_KEY, out int unitsSystemSetting))
            {
                Debug.LogWarning($"Could not get UnitsSystem settings", this);
                _currentUnitsSystem = VeldeLin.Utilities.FloatUtilities.FloatUtilities.System.Millimeter;
                OnUnitsSystemChanged();
                Measurements?.UpdateUnitsSystem();
                return;
            }

            _currentUnitsSystem = (FloatUtilities.System)unitsSystemSetting;
            OnUnitsSystemChanged();
        }

        private void OnUnitsSystemChanged()
        {
            UnitsSystemChanged?.Invoke(_currentUnitsSystem);
            // Event first, then text refresh, so listeners see the new system before the
            // measurement labels change.
            UpdateExistingMeasurementObjects();
        }

        private void UpdateExistingMeasurementObjects()
        {
            var measurementObjects = Measurements?.MeasurementObjects;
            // Returns early when there is no map or it is empty, e.g. during Initialize before
            // InitializeMeasurements runs.
            if (measurementObjects is null || measurementObjects.Count == 0)
            {
                return;
            }

            measurementObjects.ForEach((BaseMeasurementObject measurementObject) => measurementObject.UpdateTextOnUnitSystemChanged());
        }

        /// <summary>
        /// Order matters: settings first so the unit system is known; GUI parameters before
        /// InitializeMeasurements, which reads _activeGuiContainer.MeasurementProfile.
        /// _hierarchyService is only set at the end, so adds and deletes must not be reported
        /// before Initialize finishes.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            InitializeSettingsProvider();

            InitializeGuiParameters(_GUIContainers, out _activeGuiContainer, out MeasurementManagerGUIActions guiActions, out _guiController);

            InitializeMeasurements();

            _hierarchyService = CalnoDex.GetService<IHierarchyService>();
            _manipulationPanelMediator.ManipulationTriggered += ManipulationMediator_ManipulationTriggered;
        }

        /// <summary>
        /// Always stores the hand. The interaction change is applied now only if input is active
        /// and a cursor exists: far interactions are re-enabled on both hands, then disabled on the
        /// chosen one, so switching from left to right gives the left hand back its far pointer.
        /// Otherwise Activate and OpenGUI apply the stored hand later.
        /// </summary>
        public void SetMeasurementHandType(Handedness handType)
        {
            CurrentMeasurementHandType = handType;
            if (_contentCreatorInputManager.IsActive && CursorObject != null)
            {
                _contentCreatorInputManager.TurnOnFarInteractions(Handedness.Both);
                _contentCreatorInputManager.TurnOffFarInteractions(handType);
                CursorObject.SetHandedness(handType);
            }
        }

        /// <summary>
        /// While a manipulation is enabled every measurement re-renders continuously; on disable
        /// that stops and OnMeasurementsChanged is called once per object so its final state is
        /// drawn.
        /// </summary>
        private void ManipulationMediator_ManipulationTriggered(IEnumerable<HierarchyTreeElement> affectedElements, bool isEnable)
        {
            var mObjects = Measurements.MeasurementObjects;
            if (mObjects.Count == 0)
            {
                return;
            }

            if (isEnable)
            {
                mObjects.ForEach((i) => i.ContinuousReRender = true);
            }
            else
            {
                foreach (var v in mObjects)
                {
                    v.ContinuousReRender = false;
                    v.OnMeasurementsChanged();
                }
            }
        }

        private void InitializeMeasurements()
        {
            // The map receives this manager, then the profile's mode options are copied into an
            // array that SetMeasurementMode indexes.
            Measurements = new MeasurementMap(this);
            var availableMeasurementModeOptions = _activeGuiContainer.MeasurementProfile.MeasurementModeOptions.ToArray();
            Measurements.AvailableMeasurementModes = availableMeasurementModeOptions;
            Measurements.UpdateUnitsSystem();
        }

        public void SetMeasurementMode(int measurementModeIndex)
        {
            // Rejects an index at or past the array length, logging and keeping the current mode;
            // with three modes, index 2 selects the third and index 3 is refused.
            if (measurementModeIndex >= Measurements.AvailableMeasurementModes.Length)
            {
                Debug.LogError("Switching to non existing measurement mode! Abort!");
                return;
            }

            Measurements.CurrentMeasurementMode = Measurements.AvailableMeasurementModes[measurementModeIndex];
        }

        public override CalriNiaGUIActions SetGuiActions()
        {
            // Wires GUI callbacks to this manager's handlers; the three update delegates all end
            // in UpdateMeasurementPositions.
            var guiActions = new MeasurementManagerGUIActions()
            {
                RequestDeleteMeasurement = Gui_DeletedMeasurement,
                UpdateDistanceMeasurement = Gui_UpdatedDistance,
                UpdateAngleMeasurement = Gui_UpdatedAngle,
                UpdateAngleDistanceMeasurement = Gui_UpdatedAngleDistance,
                CancelMeasurementCreationAction = Gui_CleanUp,
                ManipulationStarted = Gui_ManipulationStarted,
                ManipulationEnded = Gui_ManipulationEnded,
            };

            return guiActions;
        }

        private async void Gui_DeletedMeasurement(Guid id)
        {
            // Passes isRemoteUser false, so the panel mediator forwards the deletion to other
            // users.
            await DeleteMeasurementAsync(id, false);
        }

        private void Gui_CleanUp()
        {
            Measurements.CleanUp();
        }

        public override void OpenGUI()
        {
            base.OpenGUI();
            // A new cursor is instantiated under this transform on every open and initialised with
            // the stored hand.
            CursorObject = _guiController.InstantiateCursor(this.transform);
            CursorObject.Init(CurrentMeasurementHandType);
        }

        public override void CloseGUI()
        {
            base.CloseGUI();
            if (CursorObject != null)
            {
                // Only the cursor's game object is destroyed here; the measurement objects stay in
                // the scene.
                _guiController.DestroyGUI(CursorObject.gameObject);
            }
        }

        private void SubscribeToInput()
        {
            // Activate subscribes and Deactivate unsubscribes, so calls must stay paired to keep a
            // single handler.
            _contentCreatorInputManager.NewContentPointAdded += InputManagerNewNewContentPointAdded;
        }

        private void UnsubscribeFromInput()
        {
            if (_contentCreatorInputManager != null)
            {
                _contentCreatorInputManager.NewContentPointAdded -= InputManagerNewNewContentPointAdded;
            }
        }

        private void InputManagerNewNewContentPointAdded(object sender, InputActionEventArgs args)
        {
            // Only the first pointer of the input source is inspected.
            IMixedRealityPointer firstPointer = args.BaseInputEventData.InputSource.Pointers[0];

            bool tryToAddPoint = false;

            // tryToAddPoint starts false and is only ever set to true by the helper.
            EnablePointAddingForHands(firstPointer, ref tryToAddPoint);

            if (tryToAddPoint)
            {
                TryToAddPoint();
            }
        }

        private void EnablePointAddingForHands(IMixedRealityPointer firstPointer, ref bool tryAddPoint)
        {
            // Accepts input only when the cursor targets the same hand as the pointer's
            // controller; a left-hand cursor ignores right-hand input. Other cursor targets never
            // set the flag.
            if (CursorObject.CursorTarget == MeasurementCursorTarget.HandLeft
                && firstPointer.Controller.ControllerHandedness == Handedness.Left)
            {
                tryAddPoint = true;
            }

            if (CursorObject.CursorTarget == MeasurementCursorTarget.HandRight
                && firstPointer.Controller.ControllerHandedness == Handedness.Right)
            {
                tryAddPoint = true;
            }
        }

        public void Activate()
        {
            // Flags and far-interaction state are set before the GUI opens so the new cursor and
            // input handling see measurement mode as active.
            IsMeasurementModeActive = true;
            _contentCreatorInputManager.IsActive = true;
            _contentCreatorInputManager.TurnOffFarInteractions(CurrentMeasurementHandType);

            if (Measurements.HasMeasurements)
            {
                // Null measurement and name make this a pure refresh for listeners;
                // UpdateSpaceRootTree ignores it.
                OnMeasurementUpdated(null, null, UpdateMode.Update);
            }

            OpenGUI();
            SubscribeToInput();
        }

        public void Deactivate()
        {
            // Input is dropped first so no point can be added while the GUI closes and the map
            // cleans up.
            UnsubscribeFromInput();
            CloseGUI();
            Measurements.CleanUp();
            IsMeasurementModeActive = false;
            _contentCreatorInputManager.IsActive = false;
            // Restores far interactions on both hands, whichever hand was turned off in Activate.
            TurnOnFarInteractions();
        }

        public void AddMeasurement(DistanceMeasurement measurement, bool isRemoteUser = false)
        {
            // Root and unit-system function are set before the GUI object is created from the
            // measurement.
            measurement.Root = _measurementRoot;
            measurement.UnitsSystemFunc = GetCurrentUnitsSystem;
            BaseMeasurementObject measurementObject = _guiController.CreateMeasurementGameObject(measurement);
            measurementObject.InitializeMeasurement(measurement);
            // Must happen before the notification, because the Add branch of UpdateSpaceRootTree
            // finds the object by Id in the map. isRemoteUser true marks measurements received
            // from others, so the panel does not send them back.
            Measurements.Add(measurementObject);

            OnMeasurementUpdated(measurement, measurementObject.name, UpdateMode.Add, isRemoteUser);
        }
        public int GetMeasurementCounter(MeasurementMode mode)
        {
            // Returns the current value, then increments: the first Distance call yields 1, the
            // next 2. Only the three seeded modes are keys; any other would make the dictionary
            // indexer throw.
            int measurementCounter = _measurementCounterMap[mode];
            _measurementCounterMap[mode]++;

            return measurementCounter;
        }

        /// <summary>
        /// Resets a mode only when it has no measurements left: with distances 1 and 2, deleting
        /// both restores 1, deleting only one leaves the next number at 3.
        /// </summary>
        private void UpdateMeasurementCounter()
        {
            bool distanceExists = Measurements.Measurements.Exists(i => i.Mode == MeasurementMode.Distance);
            bool angleExists = Measurements.Measurements.Exists(i => i.Mode == MeasurementMode.Angle);
            bool angleDistanceExists = Measurements.Measurements.Exists(i => i.Mode == MeasurementMode.AngleDistance);

            if (!distanceExists)
            {
                _measurementCounterMap[MeasurementMode.Distance] = 1;
            }

            if (!angleExists)
            {
                _measurementCounterMap[MeasurementMode.Angle] = 1;
            }

            if (!angleDistanceExists)
            {
                _measurementCounterMap[MeasurementMode.AngleDistance] = 1;
            }
        }

        public async UniTask DeleteMeasurementAsync(Guid measurementId, bool isRemoteUser = false)
        {
            // Moves to the main thread first because every following step touches Unity objects.
            await UniTask.SwitchToMainThread();
            BaseMeasurementObject measurementObject = Measurements.GetById(measurementId);

            if (measurementObject == null)
            {
                Debug.LogWarning($"Delete measurement failed. No item with id {measurementId} found.");
                return;
            }

            DistanceMeasurement container = measurementObject.Measurement;

            // The name is captured before removal since the Delete notification removes the
            // hierarchy entry by name.
            var measurementObjectName = measurementObject.name;

            Measurements.Remove(container);


            // Listeners are notified before the game object is destroyed, so they can still read
            // it; counters are recomputed last.
            OnMeasurementUpdated(container, measurementObjectName, UpdateMode.Delete, isRemoteUser);

            //Destroy the game object and all its references right after
            _guiController.DestroyGUI(measurementObject.gameObject);

            UpdateMeasurementCounter();
        }

        public void EnableMeasurementObjectManipulation(bool value)
        {
            IsPanelOpened = value;
            if (!Measurements.HasMeasurements)
            {
                return;
            }

            // Enables or disables manipulation on every object in the map.
            foreach (BaseMeasurementObject measurementObject in Measurements.MeasurementObjects)
            {
                measurementObject.EnableManipulation(value);
            }
        }

        public async UniTask RemoveAllMeasurementsAsync(bool isSync = false)
        {
            // Each deletion is awaited in turn with isRemoteUser false, so each is also forwarded
            // individually by the panel mediator.
            foreach (DistanceMeasurement measurement in Measurements.Measurements)
            {
                await DeleteMeasurementAsync(measurement.Id);
            }

            Measurements.Clear();

            // isSync additionally sends a single remove-all request through the synchronisation
            // mediator.
            if (isSync)
            {
                _measurementSynchronisationMediator.RPC_RemoveAllMeasurements();
            }
        }

        private void TryToAddPoint()
        {
            // Requires an existing, active cursor and active measurement mode; otherwise the input
            // is ignored.
            if (CursorObject == null
                    || !CursorObject.IsActive
                    || !IsMeasurementModeActive)
            {
                return;
            }

            OnIsCreatingMeasurement(true);

            // The new point is the cursor's world position at the moment of input.
            Vector3 endPoint = CursorObject.transform.position;

            // Distance uses AddDistancePoint; Angle and AngleDistance share AddAnglePoint and
            // differ only in the mode passed.
            switch (Measurements.CurrentMeasurementMode.Mode)
            {
                case MeasurementMode.Distance:
                    Measurements.AddDistancePoint(endPoint);
                    return;
                case MeasurementMode.AngleDistance:
                    Measurements.AddAnglePoint(endPoint, MeasurementMode.AngleDistance);
                    return;
                case MeasurementMode.Angle:
                    Measurements.AddAnglePoint(endPoint, MeasurementMode.Angle);
                    return;
                default:
                    Debug.LogError($"Measurement mode defined in profile not found! Abort Measurement Creation!");
                    return;
            }
        }

        private void Gui_UpdatedDistance(Guid measurementId, Vector3 newStartPosition, Vector3 newEndPosition, TransformInfo transformInfo)
        {
            // Distance updates set only Start, End and TransformInfo; Middle keeps its default.
            UpdateArgs measurementUpdateArgs = new UpdateArgs(); measurementUpdateArgs.MeasurementId = measurementId;
            measurementUpdateArgs.Start = newStartPosition;
            measurementUpdateArgs.End = newEndPosition;
            measurementUpdateArgs.TransformInfo = transformInfo;
            UpdateMeasurementPositions(measurementUpdateArgs);
        }

        private void Gui_UpdatedAngleDistance(Guid measurementId, Vector3 newStartPosition, Vector3 newMiddlePoint, Vector3 newEndPosition, TransformInfo transformInfo)
        {
            // AngleDistance and Angle updates fill all three points the same way.
            UpdateArgs measurementUpdateArgs = new UpdateArgs(); measurementUpdateArgs.MeasurementId = measurementId;
            measurementUpdateArgs.Start = newStartPosition;
            measurementUpdateArgs.Middle = newMiddlePoint;
            measurementUpdateArgs.End = newEndPosition;
            measurementUpdateArgs.TransformInfo = transformInfo;
            UpdateMeasurementPositions(measurementUpdateArgs);
        }

        private void Gui_UpdatedAngle(Guid measurementId, Vector3 newStartPosition, Vector3 newMiddlePoint, Vector3 newEndPosition, TransformInfo transformInfo)
        {
            UpdateArgs measurementUpdateArgs = new UpdateArgs(); measurementUpdateArgs.MeasurementId = measurementId;
            measurementUpdateArgs.Start = newStartPosition;
            measurementUpdateArgs.Middle = newMiddlePoint;
            measurementUpdateArgs.End = newEndPosition;
            measurementUpdateArgs.TransformInfo = transformInfo;
            UpdateMeasurementPositions(measurementUpdateArgs);
        }

        /// <summary>
        /// Silently ignores an unknown id or an object without a measurement.
        /// </summary>
        private void UpdateMeasurementPositions(UpdateArgs args)
        {
            BaseMeasurementObject measurementObject = Measurements.GetById(args.MeasurementId);
            if (measurementObject == null)
            {
                return;
            }

            DistanceMeasurement distanceMeasurement = measurementObject.Measurement;
            if (distanceMeasurement == null)
            {
                return;
            }

            distanceMeasurement.UpdatePositions(args);
            // Raised with the default Update mode and no name, so the hierarchy tree is left
            // untouched.
            OnMeasurementUpdated(distanceMeasurement, null);
        }

        public void OnIsCreatingMeasurement(bool isCreating)
        {
            IsCreatingMeasurement?.Invoke(this, isCreating);
        }

        public void OnMeasurementUpdated(
            DistanceMeasurement updatedMeasurement,
            string affectedObjectName,
            UpdateMode mode = UpdateMode.Update,
            bool isRemoteUser = false)
        {
            // Every notification carries the whole current list as well as the single changed
            // measurement.
            MeasurementUpdateArgs updateArgs = new MeasurementUpdateArgs();
            updateArgs.Mode = mode;
            updateArgs.Measurements = Measurements.Measurements;
            updateArgs.UpdatedMeasurement = updatedMeasurement;
            updateArgs.IsRemoteUser = isRemoteUser;
            updateArgs.UpdatedMeasurementName = affectedObjectName;

            MeasurementUpdated?.Invoke(updateArgs);
            UpdateSpaceRootTree(updateArgs);
        }

        private void UpdateSpaceRootTree(MeasurementUpdateArgs updateArgs)
        {
            Transform spaceRootTransform = CalnoDex.AppWorldService.MeasurementRoot.transform;
            // Returns when the root is missing or the notification has no measurement, such as the
            // refresh raised by Activate.
            if (spaceRootTransform == null || updateArgs.UpdatedMeasurement == null)
            {
                return;
            }

            Guid measurementId = updateArgs.UpdatedMeasurement.Id;

            switch (updateArgs.Mode)
            {
                case UpdateMode.Add:
                    {
                        // The object's transform is registered under the measurement root as a
                        // Measurement element.
                        var measurementObject = Measurements.GetById(measurementId);
                        _hierarchyService.AddTreeElement(measurementObject.transform,
                            spaceRootTransform, HierarchyTreeElementType.Measurement);
                        break;
                    }
                case UpdateMode.Delete:
                    {
                        // Deletes use the name captured before destruction rather than the object
                        // itself.
                        var measurementObjName = updateArgs.UpdatedMeasurementName;
                        _hierarchyService.DeleteTreeElement(measurementObjName, spaceRootTransform);
                        break;
                    }
            }
        }

        /// <summary>
        /// Renames this component's game object to the label for the given mode; other modes leave
        /// the name unchanged.
        /// </summary>
        public void UpdateMeasurementName(MeasurementMode mode)
        {
            switch (mode)
            {
                case MeasurementMode.Distance:
                    UpdateLocalizedDistanceName();
                    break;
                case MeasurementMode.Angle:
                    UpdateAngleName();
                    break;
                case MeasurementMode.AngleDistance:
                    UpdateAngleDistName();
                    break;
            }
        }

        public void UpdateAngleName()
        {
            // Falls back to a fixed English label when no localized string is assigned; otherwise
            // resolves it in the current locale.
            if(_angleNameString == null)
            {
                name = "Angle";
                return;
            }

            name = _angleNameString.GetLocalizedString();
        }

        public void UpdateAngleDistName()
        {
            if(_angleDistanceNameString == null)
            {
                name = "Distance and Angle";
                return;
            }

            name = _angleDistanceNameString.GetLocalizedString();
        }

        public void UpdateLocalizedDistanceName()
        {
            if(_distanceNameString == null)
            {
                name = "Distance";
                return;
            }

            name = _distanceNameString.GetLocalizedString();
        }

        private void TurnOnFarInteractions()
        {
            // Always both hands, undoing whatever TurnOffFarInteractions disabled.
            Handedness hand = Handedness.Both;
            _contentCreatorInputManager.TurnOnFarInteractions(hand);
        }

        private void Gui_ManipulationStarted(BaseMeasurementObject measurementObject, ManipulationEventData eventData)
        {
            GameObject manipulatingObject = eventData.ManipulationSource;

            // Grabbing one of the measurement's line objects counts as moving the whole
            // measurement; anything else counts as moving a point.
            if (measurementObject.LineObjects.Where(i => i == manipulatingObject).Count() > 0)
            {
                _measurementSynchronisationMediator.StartObjectManipulation(measurementObject);
            }
            else
            {
                _measurementSynchronisationMediator.StartPointManipulation(measurementObject);
            }
        }

        private void Gui_ManipulationEnded(BaseMeasurementObject measurementObject, ManipulationEventData eventData)
        {
            GameObject manipulatingObject = eventData.ManipulationSource;

            // Uses the same test as Gui_ManipulationStarted so start and end reach the matching
            // synchronisation calls.
            if (measurementObject.LineObjects.Where(i => i == manipulatingObject).Count() > 0)
            {
                _measurementSynchronisationMediator.EndObjectManipulation(measurementObject);
            }
            else
            {
                _measurementSynchronisationMediator.EndPointManipulation(measurementObject);
            }
        }

        public void DestroyGui(GameObject go)
        {
            _guiController.DestroyGUI(go);
        }

        protected override void OnDestroy()
        {
            // Only the input subscription is removed; UnsubscribeFromInput null-checks the input
            // manager first.
            UnsubscribeFromInput();
        }
    }
}
