/*
 * Turns quick access menu button presses into outgoing Action callbacks and lets outside code
 * control how those buttons look. Initialize binds each CalriNiaAction button to a private
 * handler, and that handler invokes the matching public Action, so listeners subscribe to the
 * Actions rather than to the buttons. The three Update*Modes methods take lists of mode names and
 * choose which buttons are visible, their order, and whether each group panel shows. The
 * Set*ButtonOn, EnableDisable* and UpdateState methods then adjust toggled and enabled states.
 * Start enables the QR realign button and the view distance group only on a HoloLens 2 device.
 */
using System;
using System.Collections.Generic;
using CalriNia.ARES.GlobalGUI;
using CalriNia.ARES.Systems.ObjectInteraction;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.UserInterface;
using JetBrains.Annotations;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.QuickAccess
{
    public class QuickAccessMenu : CalriNiaGUIElement
    {
        /// <summary>
        /// Outgoing callbacks, one per button. Each is fired with ?.Invoke, so a button whose
        /// Action is unassigned does nothing when pressed.
        /// </summary>
        public Action StartRealignSpaceManually;
        public Action StartLoadSpace;
        public Action StartUndo;
        public Action StartLoadObject;
        public Action StartRealignSpaceByQR;

        public Action StartGrab;
        public Action StartBoundingBox;
        public Action StartMove;
        public Action StartRotate;
        public Action StartScale;
        public Action StartTapToPlace;

        public Action StartDeselectAll;
        public Action StartReplace;
        public Action StartAdd;
        public Action StartRemove;
        public Action StartInvert;
        public Action StartIntersect;
        public Action StartSelectRoot;
        public Action StartSelectAll;

        /// <summary>
        /// Invoked by SetUndoButtonEnableState before that method reads
        /// FeedbackToSetUndoButtonState, so a subscriber answers by setting that field during the
        /// call.
        /// </summary>
        public Action SetUndoButtonState;

        /// <summary>
        /// Fired by the toggle, scale-up and scale-down view distance buttons respectively.
        /// </summary>
        public Action EnableDisableViewDistance;
        public Action ScaleUpViewDistance;
        public Action ScaleDownViewDistance;
        

        // Option strings in Selection dropdown
        private const string SELECTION_SELECTROOT = "SelectRoot";
        private const string SELECTION_ADD = "Add";
        private const string SELECTION_REMOVE = "Remove";
        private const string SELECTION_INVERT = "Invert";
        private const string SELECTION_INTERSECT = "Intersect";
        private const string SELECTION_REPLACE = "Replace";
        private const string SELECTION_DESELECTALL = "DeselectAll";
        private const string SELECTION_SELECTALL = "SelectAll";

        // Option strings in Manipulation dropdown
        private const string MANIPULATION_MOVE = "Move";
        private const string MANIPULATION_ROTATE = "Rotate";
        private const string MANIPULATION_SCALE = "Scale";
        private const string MANIPULATION_BOUNDINGBOX = "BoundingBox";
        private const string MANIPULATION_GRAB = "Grab";
        private const string MANIPULATION_TAPTOPLACE = "TapToPlace";

        // Option strings in General dropdown
        private const string GENERAL_REALIGNSPACEMANUALLY = "RealignSpaceManually";
        private const string GENERAL_LOADSPACE = "LoadSpace";
        private const string GENERAL_UNDO = "Undo";
        private const string GENERAL_LOADOBJECT = "LoadObject";
        private const string GENERAL_REALIGNSPACEBYQR = "RealignSpaceByQR";

        /// <summary>
        /// Reply slot for SetUndoButtonState. It is read right after that Action returns, and it
        /// keeps its last value (false at first) when no subscriber writes it.
        /// </summary>
        [HideInInspector]
        public bool FeedbackToSetUndoButtonState;

        /// <summary>
        /// Inspector-assigned button references. Initialize calls SetAction on every one, so any
        /// left unassigned makes Initialize throw partway through.
        /// </summary>
        [SerializeField] private CalriNiaAction _realignSpaceManuallyButton;
        [SerializeField] private CalriNiaAction _loadSpaceButton;
        [SerializeField] private CalriNiaAction _undoButton;
        [SerializeField] private CalriNiaAction _loadObjectButton;
        [SerializeField] private CalriNiaAction _realignSpaceByQRButton;

        // Manipulation Buttons
        [SerializeField] private CalriNiaAction _grabButton;
        [SerializeField] private CalriNiaAction _boundingBoxButton;
        [SerializeField] private CalriNiaAction _moveButton;
        [SerializeField] private CalriNiaAction _rotateButton;
        [SerializeField] private CalriNiaAction _scaleButton;
        [SerializeField] private CalriNiaAction _tapToPlaceButton;

        // Selection Buttons
        [SerializeField] private CalriNiaAction _deselectAll;
        [SerializeField] private CalriNiaAction _replaceButton;
        /// <summary>
        /// Despite its name, this button is wired to SelectRoot and shown for the "SelectRoot" mode
        /// string.
        /// </summary>
        [SerializeField] private CalriNiaAction _replaceRootButton;
        [SerializeField] private CalriNiaAction _addButton;
        [SerializeField] private CalriNiaAction _removeButton;
        [SerializeField] private CalriNiaAction _invertButton;
        [SerializeField] private CalriNiaAction _intersectButton;
        [SerializeField] private CalriNiaAction _selectAllButton;

        // View Distance Buttons
        [SerializeField] private CalriNiaAction _enableDisableViewDistanceButtons;
        [SerializeField] private CalriNiaAction _scaleUpViewDistanceButton;
        [SerializeField] private CalriNiaAction _scaleDownViewDistanceButton;
        /// <summary>
        /// Last flags passed to EnableDisableViewDistanceButtons, kept so
        /// EnableDisableViewDistanceSavedState can reapply them. Both are false until that first
        /// call.
        /// </summary>
        private bool _isScaleUpViewDistanceButtonActive;
        private bool _isScaleDownViewDistanceButtonActive;
        
        // Panels to Developer Mode buttons
        [SerializeField] private GameObject _generalModePanel;
        [SerializeField] private GameObject _manipulationModePanel;
        [SerializeField] private GameObject _selectionModePanel;
        [SerializeField] private GameObject _viewDistanceModePanel;

        // Base panels
        [SerializeField] private GameObject _quickAccessBasePanel;
        /// <summary>
        /// Initialize hides this panel; other code reaches it through this read-only property to
        /// show it.
        /// </summary>
        public GameObject QuickAccessBasePanel => _quickAccessBasePanel;

        // Zenject component
        [Inject] private QuickAccessMenuMediator _quickAccessMenuMediator;

        /// <summary>
        /// Set only through SetHandedness; nothing in this class reads it.
        /// </summary>
        [UsedImplicitly]
        public Handedness MenuHandedness { get; private set; }

        /// <summary>
        /// Must run before the buttons are pressed. Until it runs, no button has an action bound.
        /// It binds all 22 buttons, then hides the base panel, so the menu starts closed.
        /// </summary>
        public void Initialize()
        {
            _realignSpaceManuallyButton.SetAction(RealignSpaceManually);
            _loadSpaceButton.SetAction(LoadSpace);
            _undoButton.SetAction(Undo);
            _loadObjectButton.SetAction(LoadObject);
            _realignSpaceByQRButton.SetAction(RealignSpaceByQr);
            _grabButton.SetAction(Grab);
            _boundingBoxButton.SetAction(BoundingBox);
            _moveButton.SetAction(Move);
            _rotateButton.SetAction(Rotate);
            _scaleButton.SetAction(Scale);
            _tapToPlaceButton.SetAction(TapToPlace);
            _deselectAll.SetAction(DeselectAll);
            _replaceButton.SetAction(Replace);
            _replaceRootButton.SetAction(SelectRoot);
            _addButton.SetAction(Add);
            _removeButton.SetAction(Remove);
            _invertButton.SetAction(Invert);
            _intersectButton.SetAction(Intersect);
            _selectAllButton.SetAction(SelectAll);
            _enableDisableViewDistanceButtons.SetAction(OnEnableDisableViewDistance);
            _scaleUpViewDistanceButton.SetAction(OnScaleUpViewDistance);
            _scaleDownViewDistanceButton.SetAction(OnScaleDownViewDistance);
            _quickAccessBasePanel.SetActive(false);
        }

        /// <summary>
        /// The QR button stays disabled, not hidden, off HoloLens 2. The view distance group shows
        /// only when the injected mediator reports view distance active. This needs Zenject to have
        /// filled _quickAccessMenuMediator before Start. UpdateViewDistanceMode checks the device
        /// again itself.
        /// </summary>
        private void Start()
        {
            bool isHololens =
                CalnoDex.AppWorldService.CurrentDeviceType == Isar.Native.IsarDeviceType.HoloLens2;
            _realignSpaceByQRButton.SetEnabledState(isHololens);
            
            bool shouldShowViewDistanceMode = _quickAccessMenuMediator.IsViewDistanceActive;
            UpdateViewDistanceMode(isHololens && shouldShowViewDistanceMode);
        }

        [UsedImplicitly]
        public void SetHandedness(Handedness handedness)
        {
            MenuHandedness = handedness;
        }

        /// <summary>
        /// This handler and those below it only forward a press to the matching public Action.
        /// Keeping them private lets Initialize bind fixed methods while subscribers can reassign
        /// the Actions at any time.
        /// </summary>
        private void LoadSpace()
        {
            StartLoadSpace?.Invoke();
        }

        private void Undo()
        {
            StartUndo?.Invoke();
        }

        private void LoadObject()
        {
            StartLoadObject?.Invoke();
        }

        private void RealignSpaceByQr()
        {
            StartRealignSpaceByQR?.Invoke();
        }

        private void Grab()
        {
            StartGrab?.Invoke();
        }

        private void BoundingBox()
        {
            StartBoundingBox?.Invoke();
        }

        private void Move()
        {
            StartMove?.Invoke();
        }

        private void Rotate()
        {
            StartRotate?.Invoke();
        }

        private void Scale()
        {
            StartScale?.Invoke();
        }

        private void TapToPlace()
        {
            StartTapToPlace?.Invoke();
        }

        private void DeselectAll()
        {
            StartDeselectAll?.Invoke();
        }

        private void Replace()
        {
            StartReplace?.Invoke();
        }

        private void SelectRoot()
        {
            StartSelectRoot?.Invoke();
        }

        private void Add()
        {
            StartAdd?.Invoke();
        }

        private void Remove()
        {
            StartRemove?.Invoke();
        }

        private void Invert()
        {
            StartInvert?.Invoke();
        }

        private void Intersect()
        {
            StartIntersect?.Invoke();
        }

        private void SelectAll()
        {
            StartSelectAll?.Invoke();
        }

        private void RealignSpaceManually()
        {
            StartRealignSpaceManually?.Invoke();
        }

        /// <summary>
        /// Each Set*ButtonOn method switches one button's colour-switchable toggled look through
        /// SetButtonToggledState. None of them fires the button's Action.
        /// </summary>
        public void SetReplaceRootButtonOn(bool value)
        {
            SetButtonToggledState(_replaceRootButton, value);
        }

        public void SetReplaceButtonOn(bool value)
        {
            SetButtonToggledState(_replaceButton, value);
        }

        public void SetAddButtonOn(bool value)
        {
            SetButtonToggledState(_addButton, value);
        }

        public void SetRemoveButtonOn(bool value)
        {
            SetButtonToggledState(_removeButton, value);
        }

        public void SetInvertButtonOn(bool value)
        {
            SetButtonToggledState(_invertButton, value);
        }

        public void SetIntersectButtonOn(bool value)
        {
            SetButtonToggledState(_intersectButton, value);
        }

        public void SetMoveButtonOn(bool value)
        {
            SetButtonToggledState(_moveButton, value);
        }

        public void SetRotateButtonOn(bool value)
        {
            SetButtonToggledState(_rotateButton, value);
        }

        public void SetScaleButtonOn(bool value)
        {
            SetButtonToggledState(_scaleButton, value);
        }

        public void SetTapToPlaceButtonOn(bool value)
        {
            SetButtonToggledState(_tapToPlaceButton, value);
        }

        public void SetGrabButtonOn(bool value)
        {
            SetButtonToggledState(_grabButton, value);
        }

        public void SetBoundingBoxButtonOn(bool value)
        {
            SetButtonToggledState(_boundingBoxButton, value);
        }

        /// <summary>
        /// Order matters here. The Action runs first so a listener can write
        /// FeedbackToSetUndoButtonState, and only then is the field applied as the Undo button's
        /// enabled state.
        /// </summary>
        public void SetUndoButtonEnableState()
        {
            SetUndoButtonState?.Invoke();
            _undoButton.SetEnabledState(FeedbackToSetUndoButtonState);
        }

        public void SetDeselectAllButtonEnable(bool isEnable)
        {
            _deselectAll.SetEnabledState(isEnable);
        }

        /// <summary>
        /// Precondition: the button's GameObject carries an ARESColorSwitchableButton. Otherwise
        /// GetComponent returns null and the SetOn or SetOff call throws.
        /// </summary>
        private void SetButtonToggledState(CalriNiaAction button, bool isToggled)
        {
            var properButton = button.GetComponent<ARESColorSwitchableButton>();
            if (isToggled)
            {
                properButton.SetOn();
            }
            else
            {
                properButton.SetOff();
            }
        }

        /// <summary>
        /// Turns off the toggled look of all six manipulation buttons, so a caller can then switch
        /// one on to show a single active mode.
        /// </summary>
        public void DeselectManipulationButtons()
        {
            SetGrabButtonOn(false);
            SetMoveButtonOn(false);
            SetBoundingBoxButtonOn(false);
            SetRotateButtonOn(false);
            SetScaleButtonOn(false);
            SetTapToPlaceButtonOn(false);
        }

        /// <summary>
        /// Clears the six toggleable selection buttons. Deselect All and Select All are not touched
        /// because they are never toggled here.
        /// </summary>
        public void DeselectSelectionButtons()
        {
            SetReplaceButtonOn(false);
            SetReplaceRootButtonOn(false);
            SetAddButtonOn(false);
            SetIntersectButtonOn(false);
            SetRemoveButtonOn(false);
            SetInvertButtonOn(false);
        }

        /// <summary>
        /// Applies to the same six buttons as DeselectSelectionButtons. Deselect All has its own
        /// SetDeselectAllButtonEnable, and Select All is not affected.
        /// </summary>
        public void EnableDisableSelectionButtons(bool isEnable)
        {
            _replaceRootButton.SetEnabledState(isEnable);
            _replaceButton.SetEnabledState(isEnable);
            _addButton.SetEnabledState(isEnable);
            _removeButton.SetEnabledState(isEnable);
            _invertButton.SetEnabledState(isEnable);
            _intersectButton.SetEnabledState(isEnable);
        }

        /// <summary>
        /// Enables or disables all six manipulation buttons together, leaving their toggled look
        /// unchanged.
        /// </summary>
        public void EnableDisableManipulationButtons(bool isEnable)
        {
            _grabButton.SetEnabledState(isEnable);
            _moveButton.SetEnabledState(isEnable);
            _boundingBoxButton.SetEnabledState(isEnable);
            _scaleButton.SetEnabledState(isEnable);
            _rotateButton.SetEnabledState(isEnable);
            _tapToPlaceButton.SetEnabledState(isEnable);
        }

        /// <summary>
        /// Hands this menu to the state object, which decides through the public setters which
        /// buttons are toggled or enabled.
        /// </summary>
        public void UpdateState(ObjectInteractionState newState)
        {
            newState.ApplyState(this);
        }

        /// <summary>
        /// This handler and the two below forward view distance presses to their Actions, like the
        /// handlers above.
        /// </summary>
        private void OnEnableDisableViewDistance()
        {
            EnableDisableViewDistance?.Invoke();
        }

        private void OnScaleUpViewDistance()
        {
            ScaleUpViewDistance?.Invoke();
        }

        private void OnScaleDownViewDistance()
        {
            ScaleDownViewDistance?.Invoke();
        }

        /// <summary>
        /// The toggle button follows isScaleUpEnabled, the scale-up state, not isScaleDownEnabled.
        /// </summary>
        public void EnableDisableViewDistanceButtons(bool isScaleUpEnabled, bool isScaleDownEnabled)
        {
            // The flags are cached before being applied so a later
            // EnableDisableViewDistanceSavedState can restore exactly this combination.
            _isScaleUpViewDistanceButtonActive = isScaleUpEnabled;
            _isScaleDownViewDistanceButtonActive = isScaleDownEnabled;
            _scaleUpViewDistanceButton.SetEnabledState(isScaleUpEnabled);
            _scaleDownViewDistanceButton.SetEnabledState(isScaleDownEnabled);
            SetButtonToggledState(_enableDisableViewDistanceButtons, isScaleUpEnabled);
        }

        /// <summary>
        /// Reapplies the cached view distance flags, for example after something else has changed
        /// these buttons. Before any EnableDisableViewDistanceButtons call, it leaves the toggle
        /// off and both scale buttons disabled.
        /// </summary>
        public void EnableDisableViewDistanceSavedState()
        {
            SetButtonToggledState(_enableDisableViewDistanceButtons, _isScaleUpViewDistanceButtonActive);
            _scaleUpViewDistanceButton.SetEnabledState(_isScaleUpViewDistanceButtonActive);
            _scaleDownViewDistanceButton.SetEnabledState(_isScaleDownViewDistanceButtonActive);
        }

        /// <summary>
        /// Rebuilds the selection group from a list of mode names. Names must equal the SELECTION_*
        /// constants exactly, because the switch compares strings ordinally. All eight buttons are
        /// hidden first, so any button missing from the list stays hidden. A null list throws at
        /// TrueForAll.
        /// </summary>
        public void UpdateActiveSelectionModes(List<string> activeSelectionModes)
        {
            _replaceRootButton.gameObject.SetActive(false);
            _addButton.gameObject.SetActive(false);
            _removeButton.gameObject.SetActive(false);
            _invertButton.gameObject.SetActive(false);
            _intersectButton.gameObject.SetActive(false);
            _replaceButton.gameObject.SetActive(false);
            _deselectAll.gameObject.SetActive(false);
            _selectAllButton.gameObject.SetActive(false);

            // An empty list also counts as all "Off", because TrueForAll is true for no elements,
            // and the panel is hidden. Any entry other than "Off", even an unknown name, shows the
            // panel, possibly with no buttons in it.
            bool allActiveSelectionModesAreOff = activeSelectionModes.TrueForAll(i => i == "Off");
            _selectionModePanel.SetActive(!allActiveSelectionModesAreOff);

            // The list index becomes the button's sibling index, so list order sets on-screen
            // order. Unmatched entries such as "Off" still use up an index. For
            // ["Add","Off","Remove"], Add goes to index 0 and Remove to index 2. With duplicates,
            // the later entry moves the same button again.
            for (int i = 0; i < activeSelectionModes.Count; i++)
            {
                switch (activeSelectionModes[i])
                {
                    case SELECTION_SELECTROOT:
                        _replaceRootButton.transform.SetSiblingIndex(i);
                        _replaceRootButton.gameObject.SetActive(true);
                        break;
                    case SELECTION_ADD:
                        _addButton.transform.SetSiblingIndex(i);
                        _addButton.gameObject.SetActive(true);
                        break;
                    case SELECTION_REMOVE:
                        _removeButton.transform.SetSiblingIndex(i);
                        _removeButton.gameObject.SetActive(true);
                        break;
                    case SELECTION_INVERT:
                        _invertButton.transform.SetSiblingIndex(i);
                        _invertButton.gameObject.SetActive(true);
                        break;
                    case SELECTION_INTERSECT:
                        _intersectButton.transform.SetSiblingIndex(i);
                        _intersectButton.gameObject.SetActive(true);
                        break;
                    case SELECTION_REPLACE:
                        _replaceButton.transform.SetSiblingIndex(i);
                        _replaceButton.gameObject.SetActive(true);
                        break;
                    case SELECTION_DESELECTALL:
                        _deselectAll.transform.SetSiblingIndex(i);
                        _deselectAll.gameObject.SetActive(true);
                        break;
                    case SELECTION_SELECTALL:
                        _selectAllButton.transform.SetSiblingIndex(i);
                        _selectAllButton.gameObject.SetActive(true);
                        break;
                }
            }
        }

        /// <summary>
        /// Same scheme as UpdateActiveSelectionModes for the six manipulation buttons and
        /// MANIPULATION_* names: hide all, show the panel unless every entry is "Off" or the list
        /// is empty, then place and show each matched button at its list index.
        /// </summary>
        public void UpdateActiveManipulationModes(List<string> activeManipulationModes)
        {
            _moveButton.gameObject.SetActive(false);
            _rotateButton.gameObject.SetActive(false);
            _scaleButton.gameObject.SetActive(false);
            _grabButton.gameObject.SetActive(false);
            _tapToPlaceButton.gameObject.SetActive(false);
            _boundingBoxButton.gameObject.SetActive(false);

            // Although named for selection modes, this flag covers the manipulation list and
            // controls the manipulation panel.
            bool allActiveSelectionModesAreOff = activeManipulationModes.TrueForAll(i => i == "Off");
            _manipulationModePanel.SetActive(!allActiveSelectionModesAreOff);

            for (int i = 0; i < activeManipulationModes.Count; i++)
            {
                switch (activeManipulationModes[i])
                {
                    case MANIPULATION_MOVE:
                        _moveButton.transform.SetSiblingIndex(i);
                        _moveButton.gameObject.SetActive(true);
                        break;
                    case MANIPULATION_ROTATE:
                        _rotateButton.transform.SetSiblingIndex(i);
                        _rotateButton.gameObject.SetActive(true);
                        break;
                    case MANIPULATION_SCALE:
                        _scaleButton.transform.SetSiblingIndex(i);
                        _scaleButton.gameObject.SetActive(true);
                        break;
                    case MANIPULATION_GRAB:
                        _grabButton.transform.SetSiblingIndex(i);
                        _grabButton.gameObject.SetActive(true);
                        break;
                    case MANIPULATION_BOUNDINGBOX:
                        _boundingBoxButton.transform.SetSiblingIndex(i);
                        _boundingBoxButton.gameObject.SetActive(true);
                        break;
                    case MANIPULATION_TAPTOPLACE:
                        _tapToPlaceButton.transform.SetSiblingIndex(i);
                        _tapToPlaceButton.gameObject.SetActive(true);
                        break;
                }
            }
        }

        /// <summary>
        /// Same scheme for the five general buttons and GENERAL_* names. Showing the QR button here
        /// does not enable it, since Start disables it off HoloLens 2.
        /// </summary>
        public void UpdateActiveGeneralModes(List<string> activeGeneralModes)
        {
            _realignSpaceManuallyButton.gameObject.SetActive(false);
            _loadSpaceButton.gameObject.SetActive(false);
            _undoButton.gameObject.SetActive(false);
            _loadObjectButton.gameObject.SetActive(false);
            _realignSpaceByQRButton.gameObject.SetActive(false);

            bool allActiveSelectionModesAreOff = activeGeneralModes.TrueForAll(i => i == "Off");
            _generalModePanel.SetActive(!allActiveSelectionModesAreOff);

            for (int i = 0; i < activeGeneralModes.Count; i++)
            {
                switch (activeGeneralModes[i])
                {
                    case GENERAL_REALIGNSPACEMANUALLY:
                        _realignSpaceManuallyButton.transform.SetSiblingIndex(i);
                        _realignSpaceManuallyButton.gameObject.SetActive(true);
                        break;
                    case GENERAL_LOADSPACE:
                        _loadSpaceButton.transform.SetSiblingIndex(i);
                        _loadSpaceButton.gameObject.SetActive(true);
                        break;
                    case GENERAL_UNDO:
                        _undoButton.transform.SetSiblingIndex(i);
                        _undoButton.gameObject.SetActive(true);
                        break;
                    case GENERAL_LOADOBJECT:
                        _loadObjectButton.transform.SetSiblingIndex(i);
                        _loadObjectButton.gameObject.SetActive(true);
                        break;
                    case GENERAL_REALIGNSPACEBYQR:
                        _realignSpaceByQRButton.transform.SetSiblingIndex(i);
                        _realignSpaceByQRButton.gameObject.SetActive(true);
                        break;
                }
            }
        }

        /// <summary>
        /// Shows or hides the view distance panel and its three buttons together. It only changes
        /// visibility; enabled and toggled states come from EnableDisableViewDistanceButtons.
        /// </summary>
        public void UpdateViewDistanceMode(bool isActive)
        {
            bool isHololens =
                CalnoDex.AppWorldService.CurrentDeviceType == Isar.Native.IsarDeviceType.HoloLens2;
            // The device check is repeated here, so passing true still hides the group on anything
            // other than HoloLens 2.
            bool value = isActive && isHololens;
            _viewDistanceModePanel.SetActive(value);
            _enableDisableViewDistanceButtons.gameObject.SetActive(value);
            _scaleUpViewDistanceButton.gameObject.SetActive(value);
            _scaleDownViewDistanceButton.gameObject.SetActive(value);
        }
    }
}
