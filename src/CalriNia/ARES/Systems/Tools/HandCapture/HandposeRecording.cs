/*
 * Records hand input through the mixed-reality input recording service and manages the list of
 * saved recordings. When idle, a record-button click starts a countdown whose length comes from
 * the timer drop-down, and recording begins when it ends, with hand meshes forced visible. When a
 * recording is active, the click stops it and saves it as a .bin file in the serializer's folder,
 * tagged with the color last picked in the color selector. After each save the file list is
 * reloaded through the serializer and pushed into a scrollable list. Its rows call back through
 * HandposeRecordingListItemActionContainer to play, stop or delete a recording using the
 * HandposePlayback on this GameObject.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Cysharp.Threading.Tasks;
using CalriNia.ARES.GlobalGUI.DropDowns;
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using CalriNia.ARES.Systems.SceneManagement;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization.Components;
using UtilityBox;
using Zenject;
using MRTKHandedness = Microsoft.MixedReality.Toolkit.Utilities.Handedness;

namespace CalriNia.ARES.Systems.Tools.HandCapture
{
    using CalriNia.VeldeLin.Core.GUI;
    using CalriNia.VeldeLin.Definitions.UserInterface;
    using Microsoft.MixedReality.Toolkit;
    using Microsoft.MixedReality.Toolkit.Input;
    using Microsoft.MixedReality.Toolkit.UI;
    using System.Linq;
    using UnityEngine.UI;
    using UtilityBox.MixedReality;
    using Debug = UnityEngine.Debug;

    public class HandposeRecording : MonoBehaviour
    {
        [SerializeField] private Interactable _recordButton = default;
        [SerializeField] private AresScrollableList _scrollableList = default;
        [SerializeField] private CanvasRegularDropDown _selectTimerDropDown = default;
        [SerializeField] private LocalizeStringEvent _recordLocalizedString = default;
        [SerializeField] private LocalizeStringEvent _stopLocalizedString = default;
        [SerializeField] private ColorSelectorHandler _colorSelectionHandler = default;

        /// <summary>
        /// Resolved from the injected mediator on every access, so it works only after injection
        /// has run.
        /// </summary>
        private HandCaptureSerializer _handCaptureSerializer => _sceneManagementMediator.HandCaptureSerializer;

        /// <summary>
        /// Full paths of saved recordings, in the same order as the scroll list's rows.
        /// UpdateListItems replaces the whole list and DeleteItemAsync removes single paths, and
        /// both rebuild the rows from it.
        /// </summary>
        private List<string> _handRecordingFilePathList = new List<string>();

        private InputRecordingService _recordingService;
        private TextMeshProUGUI _recordButtonText;
        private CoroutineHandler _coroutineHandler;
        private Color _curSelectedColor;

        /// <summary>
        /// Countdown length in seconds before recording begins. It stays 3 until the timer
        /// drop-down reports a selection.
        /// </summary>
        private float _timerTime = 3f;

        [Inject] private HandCapturePanelGUIMediator _handCaptureMediator;
        [Inject] private SceneManagementMediator _sceneManagementMediator;

        /// <summary>
        /// Looks up the recording data provider lazily and caches it. The 'as' cast yields null
        /// when the provider is another type, and a null result is not cached, so later accesses
        /// retry the lookup.
        /// </summary>
        private InputRecordingService RecordingService => _recordingService ?? (_recordingService = CoreServices.GetInputSystemDataProvider<IMixedRealityInputRecordingService> () as InputRecordingService);

        private void OnEnable()
        {
            // The listener is added on each enable and removed in OnDisable, so enable cycles do
            // not register it twice.
            _recordButton.OnClick.AddListener(RecordButton_Clicked);

            // The label is looked up once under the button and then reused.
            if (_recordButtonText is null)
            {
                _recordButtonText = _recordButton.transform.GetComponentInChildren<TextMeshProUGUI>();
            }
            UpdateRecordButtonText();
        }

        private void OnDisable()
        {
            _recordButton.OnClick.RemoveListener(RecordButton_Clicked);
            // Any pending countdown is stopped, then an active recording is ended through
            // StopRecordingAsync(false), so nothing is saved when the panel is disabled.
            _coroutineHandler.Stop();

            CancelRecordingAsync();
        }

        private void Start()
        {
            // Initialize must run first, because it fills _recordingService and sets up the
            // serializer that the block below and later clicks rely on.
            Initialize();

            if (_recordingService.IsValid())
            {
                _recordingService.Initialize();
                _recordingService.Enable();
                // Turns off the service's time limit on its recording buffer.
                _recordingService.UseBufferTimeLimit = false;
            }
            else
            {
                Debug.LogError("RecordingService is null at Start()");
            }

            // Each picked color is cached here and applied to the next saved recording.
            _colorSelectionHandler.ColorSelectionChanged += ColorSelectorHandler_ColorChanged;
            UpdateRecordButtonText();
        }

        private void Initialize()
        {
            if (_handposePlayback == null)
            {
                // Play and stop requests from list rows are served by this HandposePlayback.
                _handposePlayback = GetComponent<HandposePlayback>();
            }

            _coroutineHandler = new CoroutineHandler(this);
            _recordingService = RecordingService;

            _handCaptureSerializer.Initialize(_sceneManagementMediator);

            _selectTimerDropDown.InitializeDropDown(SelectTimerDropDown_TimeChanged);
            InitializeScrollList();
            // The saved-file scan runs in the background. Forget means its result and errors are
            // not awaited here.
            UpdateScrollListAsync().Forget();
        }

        private async UniTask UpdateScrollListAsync()
        {
            // Waits one frame and then moves to a thread-pool thread, so the file-list lookup runs
            // off the main thread. UpdateListItems receives the result.
            await UniTask.Yield();
            await UniTask.SwitchToTaskPool();

            await _handCaptureSerializer.UpdateHandRecordingFileList(UpdateListItems);
        }

        private void UpdateListItems(List<string> newItems)
        {
            _handRecordingFilePathList = newItems;
            // When IsValidList rejects the new list, the field still takes it, but the scroll list
            // keeps showing its previous rows.
            if (_handRecordingFilePathList.IsValidList())
            {
                var newObjectItems = _handRecordingFilePathList.ToObjectList();
                _scrollableList.UpdateListItems(newObjectItems, 0, _handRecordingFilePathList.Count);
            }
        }

        private void ColorSelectorHandler_ColorChanged(Color selectedColor) => _curSelectedColor = selectedColor;

        /// <summary>
        /// The selected item's text is parsed as an integer. For example, text from which 5 is read
        /// sets a 5-second countdown.
        /// </summary>
        private void SelectTimerDropDown_TimeChanged(DropDownItemContainer itemContainer, int index) => _timerTime = StringUtil.GetIntFromString(itemContainer.Text).Value;

        private void RecordButton_Clicked()
        {
            // A click while recording stops at once. A click while idle only starts the countdown,
            // and recording begins in onDone.
            if (_recordingService.IsRecording)
            {
                _coroutineHandler.Stop();
                _ = ToggleRecordingAsync();
                // The label already reads "record" here, because ToggleRecordingAsync calls
                // StopRecording synchronously before its first await.
                UpdateRecordButtonText();

                HudNotification.Instance.EnableHudText(false);
            }
            else
            {
                // No countdown starts while the mediator reports that no hands are found.
                if (_handCaptureMediator.IsHandsNotFound()) return;

                // The timer counts down, and each step shows curTime + 1 truncated to an int. For
                // example, with a 3-second timer a curTime of 2.4 shows 3.
                Action<float> onStepChanged = curTime =>
                {
                    HudNotification.Instance.EnableHudText(true);
                    HudNotification.Instance.SetHudText(((int)(curTime + 1)).ToString());
                };
                // When the countdown ends, recording starts before the label refresh, so the label
                // switches to the stop text and the HUD countdown is hidden.
                Action onDone = () =>
                {
                    _ = ToggleRecordingAsync();
                    UpdateRecordButtonText();

                    HudNotification.Instance.EnableHudText(false);
                };
                _coroutineHandler.Start(MiscUtil.RunTimer(_timerTime, onStepChanged, onDone, isDecrementTimer: true));
            }
        }

        private void UpdateRecordButtonText()
        {
            var recordButtonText = RecordingService.IsRecording
                                    ? _stopLocalizedString.LocalizedString()
                                    : _recordLocalizedString.LocalizedString();
            _recordButtonText.text = recordButtonText;
        }

        /// <summary>
        /// Fire-and-forget wrapper used from OnDisable, where awaiting is not possible. It ends an
        /// active recording without saving it.
        /// </summary>
        private async void CancelRecordingAsync() => await StopRecordingAsync(false);

        private async UniTask StopRecordingAsync(bool saveRecording = true)
        {
            // A call with no active recording does nothing, so a repeated stop has no effect.
            if (RecordingService.IsRecording)
            {
                RecordingService.StopRecording();

                var isHandMeshVisible = _handCaptureMediator.IsHandMeshVisible;
                // Re-applies the user's own hand-mesh visibility setting, replacing the forced
                // visibility set when recording started.
                _handCaptureMediator.ApplyHandMeshVisibilitySetting(isHandMeshVisible);

                if (saveRecording)
                {
                    await SaveRecordedInputAsync();
                }
            }
        }

        private async UniTask ToggleRecordingAsync()
        {
            if (_recordingService.IsRecording)
            {
                await StopRecordingAsync(true);
            }
            else
            {
                // Hand meshes are forced visible for the whole recording, and the service is
                // enabled again before each start.
                _handCaptureMediator.ApplyHandMeshVisibilitySetting(true);

                _recordingService.Enable();
                _recordingService.StartRecording();
            }
        }

        private async UniTask SaveRecordedInputAsync()
        {
            await UniTask.Yield();
            // The directory check and the save run on a thread-pool thread, one frame after the
            // stop.
            await UniTask.SwitchToTaskPool();

            // fileName stays empty if recording has resumed by the time this runs. The color and
            // list steps after the branch still run with that value.
            string fileName = string.Empty;
            if (!_recordingService.IsRecording)
            {
                string directoryPath = _handCaptureSerializer.GetHandRecordingSerializationPath();
                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }

                fileName = FileIOUtil.GenerateFileName("animation", "bin");

                // A failed save is only logged. The recorded input is discarded either way, so a
                // failed recording cannot be saved again.
                try
                {
                    await _recordingService.SaveInputAnimationAsync(fileName, directoryPath);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError("SaveRecordedInput() EXCEPTION:-" + e.Message);
                }
                _recordingService.DiscardRecordedInput();
            }

            // Returns to the main thread before touching the mediator and the scroll list.
            await UniTask.SwitchToMainThread();

            // Ties the color picked at save time to the new file name.
            _handCaptureMediator.AddHandAnimationColor(fileName, _curSelectedColor);
            await UpdateScrollListAsync();
        }

        private void InitializeScrollList()
        {
            // Rows reach back into this component only through these three callbacks.
            _scrollableList.ListItemActionContainer = new HandposeRecordingListItemActionContainer()
            {
                DeleteListItem = AnimationItem_Deleted,
                PlayHandposeRecording = AnimationItem_Play,
                StopHandPoseRecording = AnimationItem_Stop,
            };
            // Starts empty until the first file scan delivers paths.
            _scrollableList.UpdateListItems(new List<object>(), 0, 0);
        }

        private HandposePlayback _handposePlayback;
        private void AnimationItem_Stop()
        {
            _handposePlayback.Stop();
        }
        /// <summary>
        /// async void so it fits the row's Action&lt;string&gt; play callback. Exceptions from
        /// PlayAsync are not caught here.
        /// </summary>
        private async void AnimationItem_Play(string fileFullPath)
        {
            await PlayAsync(fileFullPath);
        }

        private async UniTask PlayAsync(string fileFullPath)
        {
            await UniTask.Yield();
            await UniTask.SwitchToTaskPool();

            // A missing file is logged and nothing is loaded or played.
            if (!File.Exists(fileFullPath))
            {
                UnityEngine.Debug.LogError("File not found at path: " + fileFullPath);
                return;
            }

            // Play starts only after loading completes. The path passed next is the same full path
            // a row holds as its value, and rows compare it with playback state events.
            await _handposePlayback.LoadAnimationAsync(fileFullPath);

            _handposePlayback.Play();
            _handposePlayback.SetAnimationFilePath(fileFullPath);
        }

        //NOTE: This method deletes not only the scroll list item, but also the serialized input recording file (*.bin)
        private async void AnimationItem_Deleted(HandposeRecordingListItem recordedItem)
        {
            await DeleteItemAsync(recordedItem);
        }

        private async UniTask DeleteItemAsync(HandposeRecordingListItem recordedItem)
        {
            // Null rows and rows without a path are ignored.
            if (recordedItem == null)
                return;

            var recordedFileFullPath = (string)recordedItem.Value;
            if (recordedFileFullPath == null)
                return;

            await UniTask.Yield();
            await UniTask.SwitchToTaskPool();

            // The file is deleted off the main thread. A path that no longer exists is skipped
            // without error.
            if (File.Exists(recordedFileFullPath))
            {
                File.Delete(recordedFileFullPath);
            }

            await UniTask.SwitchToMainThread();

            // Removes the color entry keyed by the file name, then drops the path and rebuilds the
            // rows from the remaining list.
            var fileName = FileIOUtil.GetFileNameFromPath(recordedFileFullPath);
            _handCaptureMediator.RemoveHandAnimationColor(fileName);

            _handRecordingFilePathList.Remove((string)recordedItem.Value);
            var newObjectItems = _handRecordingFilePathList.ToObjectList();
            _scrollableList.UpdateListItems(newObjectItems, 0, _handRecordingFilePathList.Count);
        }
    }

    /// <summary>
    /// One row of the recordings list. It shows a recording's file name and forwards its play/stop
    /// toggle and delete button to HandposeRecordingListItemActionContainer callbacks. It also
    /// listens to the scene's HandposePlayback so its toggle follows the playback state of its own
    /// file.
    /// </summary>
    public class HandposeRecordingListItem : CalriNiaGUIElement, IListItem
    {
        [SerializeField] private TextMeshProUGUI _listItemText = default;
        [SerializeField] private Transform _deleteButtonObj = default;
        [SerializeField] private Interactable _deleteButton = default;
        [SerializeField] private CalriNiaAction _playStopToggleButton = default;

        private HandposeRecordingListItemActionContainer _actions;
        private bool _isEnabled;
        private bool _isEmpty;
        private float _relativeBackgroundHeight;
        private string _value;
        private HandposePlayback _handPosePlayback;
        private string _listItemName;
        private void Start()
        {
            _playStopToggleButton.AddToggleListener(PlayStopToggleButton_Toggled);
            _deleteButton.OnClick.AddListener(OnHandCaptureDeleteButton);
            // FindObjectOfType takes the first HandposePlayback found in the scene. The
            // subscription below is removed in OnDestroy.
            _handPosePlayback = GameObject.FindObjectOfType<HandposePlayback>();

            _handPosePlayback.PlaybackStateChange += HandPosePlayback_PlaybackStateChange;
        }

        private void PlayStopToggleButton_Toggled(bool isToggled)
        {
            // Toggling on asks to play this row's path. Toggling off asks to stop playback, which
            // takes no path.
            if (isToggled)
            {
                _actions.PlayHandposeRecording?.Invoke(_value);
            }
            else
            {
                _actions.StopHandPoseRecording?.Invoke();
            }
        }
        private void HandPosePlayback_PlaybackStateChange(bool isPlaying, string filePath)
        {
            // Events for other files are ignored, so only the row whose path matches reflects the
            // playing state.
            if (_value is null || !_value.Equals(filePath))
                return;
            _playStopToggleButton.InteractableComponent.IsToggled = isPlaying;
        }

        public override void OnDestroy()
        {
            _deleteButton.OnClick.RemoveListener(OnHandCaptureDeleteButton);
            _playStopToggleButton.RemoveAllListeners();
            if (_handPosePlayback != null)
            {
                _handPosePlayback.PlaybackStateChange -= HandPosePlayback_PlaybackStateChange;
            }
        }

        private void Update()
        {
            // Copies _listItemName every frame. UpdateItem recomputes that name whenever Value is
            // set.
            _listItemText.text = _listItemName;
        }
        public bool IsMergeButtonActive { get; set; }
        GameObject IListItem.gameObject => gameObject;
        public object Value
        {
            get => _value;
            set
            {
                // Stores the full file path and recomputes the display name. Non-string values
                // fail the cast.
                _value = (string)value;
                UpdateItem();
            }
        }

        public CalriNiaScrollableListActionsContainer ListItemActionContainer
        {
            get => _actions;
            // The cast throws for any other non-null container type.
            set => _actions = (HandposeRecordingListItemActionContainer)value;
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                // Enables or disables both buttons together with the flag.
                _isEnabled = value;
                _deleteButton.IsEnabled = value;
                _playStopToggleButton.InteractableComponent.IsEnabled = value;
            }
        }

        public bool IsEmpty
        {
            get => _isEmpty;
            set => SetIsEmpty(value);
        }

        public Vector2 Scale => (transform as RectTransform).sizeDelta;

        public bool IsDestroyed { get; private set; }

        public void Destroy()
        {
            IsDestroyed = true;
            // IsDestroyed turns true immediately, while Unity removes the GameObject later in the
            // frame.
            Destroy(gameObject);
        }

        public void RefreshScale()
        {
        }

        public void ShowItem(bool value)
        {
            gameObject.SetActive(value);
        }

        public void UpdateItem()
        {
            if (_listItemText.IsValid())
            {
                var fullFilePath = _value;

                // The display name comes from the full path, with "DefaultName" passed as the
                // helper's fallback.
                _listItemName = FileIOUtil.GetFileNameFromPath(fullFilePath, true, "DefaultName");
            }
        }

        private void OnHandposeRecordingPlayButton()
        {
            try
            {
                _actions.PlayHandposeRecording?.Invoke(_value);
            }
            catch (Exception e)
            {
                Debug.LogError("OnHandposeRecordingPlayButton() Exception: " + e.Message);
            }
        }

        private void OnHandCaptureDeleteButton()
        {
            // The row hides itself at once, and the callback then deletes the file and rebuilds
            // the list without it.
            ShowItem(false);

            _actions.DeleteListItem?.Invoke(this);
        }
        private void SetIsEmpty(bool value) => _isEmpty = value;
    }

    /// <summary>
    /// HandposeRecording fills these callbacks and each row reads them. A null entry makes that row
    /// action do nothing, because every call uses ?.Invoke.
    /// </summary>
    public class HandposeRecordingListItemActionContainer : CalriNiaScrollableListActionsContainer
    {
        public Action<HandposeRecordingListItem> DeleteListItem;
        public Action<string> PlayHandposeRecording;
        public Action StopHandPoseRecording;
    }
}
