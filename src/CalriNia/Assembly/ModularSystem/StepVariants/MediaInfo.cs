/*
 * Runs a step that shows one media file as a player slate attached to the step. Outside training
 * mode, Init opens the file browser on an anchor under the step and waits until a picked file has
 * been loaded and placed; the step is deleted if the browser is closed instead. In training mode,
 * Init reloads the saved path and local pose, or shows a notification and deletes the step when
 * the file is gone. IsMediaSetupDone gates Init and SetToolTip. Close buttons on the player
 * confirm the step in training and delete it otherwise. UpdateData folds the user's panel
 * manipulation into the slate and stores path, pose and scale.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using CalriNia.ARES.Systems.FileBrowser;
using CalriNia.ARES.Systems.Hierarchy;
using CalriNia.ARES.Systems.MultimediaTool;
using CalriNia.ARES.Systems.MultimediaTool.VidePlayer;
using CalriNia.ARES.Systems.Notifications;
using CalriNia.Assembly.Media;
using CalriNia.Assembly.ModularSystem.Core;
using CalriNia.Assembly.ModularSystem.Core.Definitions;
using CalriNia.Assembly.ToolTips;
using CalriNia.Assembly.Utilities;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Definitions.NotificationService;
using CalriNia.VeldeLin.Utilities;
using CalriNia.Services.FileIOService;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using JetBrains.Annotations;
using Microsoft.MixedReality.Toolkit.UI.BoundsControl;
using UnityEngine;
using UnityEngine.Events;
using Vector3 = UnityEngine.Vector3;
using FileUtils = CalriNia.VeldeLin.Utilities.FileUtils;


namespace CalriNia.Assembly.ModularSystem.StepVariants
{
    public class MediaInfo : Step
    {
        /// <summary>
        /// Replaced in both Init branches; its MultimediaData stays null while authoring until
        /// UpdateData fills it.
        /// </summary>
        [field: SerializeField]
        public MediaInfoData MediaInfoData { get; private set; } = new MediaInfoData();
        /// <summary>
        /// Height in world units added above the step's position when the panel spawns next to the
        /// step.
        /// </summary>
        [field: Space, SerializeField]
        public float BaseHeightOffset { get; private set; } = 0.35f;
        /// <summary>
        /// Largest viewport depth at which the panel still spawns next to the step; beyond it the
        /// panel spawns in front of the camera.
        /// </summary>
        [field: SerializeField]
        public float AnchoredSpawnDistanceThreshold { get; private set; } = 1.75f;
        /// <summary>
        /// Not serialized, so the inspector cannot change it; this is the distance ahead of the
        /// camera used by the fallback spawn.
        /// </summary>
        public float SpawnDistanceFromCamera { get; private set; } = 0.8f;
        /// <summary>
        /// First ToolTipTarget under MediaPanel, inactive ones included; it becomes
        /// Data.GameObjectReference and the tooltip connector's target.
        /// </summary>
        public GameObject ToolTipTarget { get; private set; }
        /// <summary>
        /// Set by AddMediaAsync and written out by UpdateData.
        /// </summary>
        [field: SerializeField]
        public string MediaPath { get; private set; }
        /// <summary>
        /// Player root returned by AddMediaAsync and parented to this step.
        /// </summary>
        [field: SerializeField]
        public GameObject MediaSlate { get; private set; }
        /// <summary>
        /// First child of MediaSlate; the user moves this object, and
        /// ApplyCurrentManipulationsToSlate moves its pose onto the slate.
        /// </summary>
        [field: SerializeField]
        public GameObject MediaPanel { get; private set; }
        /// <summary>
        /// Init and SetToolTip both await this flag. PrepareInitialPanelPosition sets it while
        /// authoring, and the training branch of Init sets it.
        /// </summary>
        internal bool IsMediaSetupDone { get; private set; }
        [SerializeField]
        private MultimediaItemData.MediaType _multiMediaType;
        [SerializeField]
        private CalriNiaFileBrowser _fileBrowser;
        /// <summary>
        /// The browser panel whose attach anchor is this step's anchor; SetupFileBrowserPanel sets
        /// it.
        /// </summary>
        private DetachablePanel _detachableFileBrowserPanel = null;
        /// <summary>
        /// Created anew each time the browser launches and destroyed in CleanupFileBrowserPanel.
        /// </summary>
        private Transform _fileBrowserAnchor;
        [UsedImplicitly]
        private ICalriNiaFile _selectedMediaFile;
        private ICalriNiaDirectory _mediaDirectory;
        private List<ICalriNiaDirectoryContentFilter> _mediaFileFilters;
        /// <summary>
        /// Kept so SetEnabledState can hand it to VideoPlayerUI.Init.
        /// </summary>
        private MultimediaItemData _mediaItemData;

        [Header("Notifications (Project References)")]
        [SerializeField]
        private ARESAcknowledgementNotificationContainer _mediaNotAvailableNotification;

        private ICalriNiaNotificationService _notificationService;

        /// <summary>
        /// Checks the disk again on every read, so it becomes false if the file is removed after
        /// loading.
        /// </summary>
        public bool HasValidMediaPath =>
            MediaInfoData.MultimediaData != null &&
            !string.IsNullOrEmpty(MediaInfoData.MultimediaData.MediaPath) &&
            File.Exists(MediaInfoData.MultimediaData.MediaPath);

        /// <summary>
        /// Makes VideoPlayerUI.Init run only once per step, however many times the step is enabled.
        /// </summary>
        public bool VideoIsInitialized { get; private set; }

        /// <summary>
        /// Caches the first active AudioSource on this object or its children in the inherited
        /// field.
        /// </summary>
        protected override void Start()
        {
            // AudioSource
            _audioSource = GetComponentInChildren<AudioSource>();
        }

        /// <summary>
        /// Because this is async void, control returns to the caller at the first await, and
        /// IsInitialized is the only sign that setup has finished. When the file is missing,
        /// IsInitialized is set early and the step then deletes itself.
        /// </summary>
        public override async void Init(StepData data, int correctIndex)
        {
            // Falls back to a scene search when no browser is assigned in the inspector.
            if (!_fileBrowser)
                _fileBrowser = FindObjectOfType<CalriNiaFileBrowser>();

            if (!_isInTrainingMode)
            {
                // base.Init runs only after a file has been picked and the panel placed, so Data
                // does not exist before then.
                LaunchFileBrowserGUI();
                await UniTask.WaitUntil(() => IsMediaSetupDone);

                // Searched only now, because MediaPanel exists only after the picked file has been
                // loaded.
                ToolTipTarget = MediaPanel.GetComponentInChildren<ToolTipTarget>(true).gameObject;
                base.Init(data, correctIndex);

                // Internal Data Processing after initial Operation
                Data.GameObjectReference = ToolTipTarget;
                MediaInfoData = new MediaInfoData(Data);
                Data = MediaInfoData;
            }
            else if (_isInTrainingMode)
            {
                base.Init(data, correctIndex);

                // The cast throws InvalidCastException if the loaded data is not a MediaInfoData.
                // Data keeps the loaded object, and the copy shares its MultimediaData.
                MediaInfoData = new MediaInfoData(data, ((MediaInfoData) data).MultimediaData);
                Data = data;

                if (!HasValidMediaPath)
                {
                    // Just notify the User that the specified Media could not be found
                    var missingMediaPath = MediaInfoData.MultimediaData?.MediaPath;
                    // Logs the file name and its folder; the folder part stays empty when no path
                    // was stored.
                    Debug.LogError($"The specified File \"{Path.GetFileName(missingMediaPath)}\" does not exist in \"{(string.IsNullOrEmpty(missingMediaPath) ? string.Empty : new FileInfo(missingMediaPath).Directory?.FullName)}\"! Deleting this Step now..", gameObject);
                    Data.GameObjectReference = null;
                    IsInitialized = true;
                    
                    // Notify the User about the Issue
                    _notificationService = CalnoDex.GetService<ICalriNiaNotificationService>();
                    _notificationService.CreateNotification(_mediaNotAvailableNotification);

                    // On this path this is the first await, so Init returns to its caller before
                    // the step is deleted.
                    await Task.Yield();
                    DeleteAsync(true);
                    return;
                }

                // The slate is parented without keeping its world pose, so the saved values below
                // act as offsets from the step.
                MediaSlate = await AddMediaAsync(MediaInfoData.MultimediaData.MediaPath);
                MediaSlate.transform.SetParent(transform, false);
                MediaSlate.transform.localPosition = MediaInfoData.MultimediaData.TransformData.Position;
                MediaSlate.transform.localRotation = MediaInfoData.MultimediaData.TransformData.Rotation;
                MediaSlate.transform.localScale = MediaInfoData.MultimediaData.TransformData.Scale;

                // Relies on the panel being the player's first child, as in
                // PrepareInitialPanelPosition.
                MediaPanel = MediaSlate.transform.GetChild(0).gameObject;
                ToolTipTarget = MediaPanel.GetComponentInChildren<ToolTipTarget>(true).gameObject;
                Data.GameObjectReference = ToolTipTarget;

                // Releases any SetToolTip call that is waiting.
                IsMediaSetupDone = true;
            }

            IsInitialized = true;
        }

        /// <summary>
        /// The browser lists only media files, starts in the known folders, and sits on a new
        /// anchor under the step. SetupFileBrowserPanel must run after OpenGUI, because it searches
        /// the scene for the panel that OpenGUI attached to this anchor.
        /// </summary>
        private void LaunchFileBrowserGUI()
        {
            _mediaFileFilters = new List<ICalriNiaDirectoryContentFilter>
            {
                new MultimediaFileExtensionFilter()
            };
            ICalriNiaDirectory startDirectory = CalriNiaDirectory.KNOWNFOLDERS;
            _fileBrowserAnchor = CreateFileBrowserAnchor();

            var settings = new BrowserControlSettings
            {
                Anchor = _fileBrowserAnchor,
                Filters = _mediaFileFilters,
                StartDirectory = startDirectory,
                FilePicked = FileBrowser_MediaFilePicked,
                DirectoryChanged = FileBrowser_SceneDirectoryChanged,
                FileCategory = FileUtils.FileCategory.Media,
            };

            _fileBrowser.OpenGUI(settings);
            SetupFileBrowserPanel();
        }

        /// <summary>
        /// Scales the anchor so that its world scale is 0.001 on each axis. For example, under a
        /// parent with world scale 2, the reset local scale of 1 gives lossy 2, the factor is
        /// 0.001/2 = 0.0005, and the new local scale of 0.0005 yields 0.001.
        /// </summary>
        private Transform CreateFileBrowserAnchor()
        {
            var fileBrowserAnchorGameObject = new GameObject("Browser_Anchor");
            var fileBrowserAnchor = fileBrowserAnchorGameObject.transform;

            // Set Parent & Reset
            fileBrowserAnchor.SetParent(transform, false);
            fileBrowserAnchor.ResetLocalTransform(true);

            // Lossy Scale Normalization
            var lossyScale = fileBrowserAnchor.lossyScale;
            var lossyScaleCorrectionValue = new Vector3(0.001f / lossyScale.x, 0.001f / lossyScale.y, 0.001f / lossyScale.z); 
            fileBrowserAnchor.localScale = Vector3.Scale(fileBrowserAnchor.localScale, lossyScaleCorrectionValue);

            return fileBrowserAnchor;
        }

        /// <summary>
        /// Removes the close-button handler first, because that handler deletes the step, which
        /// must not happen once a file is chosen. It then loads the file, places the panel (which
        /// sets IsMediaSetupDone) and tears down the browser.
        /// </summary>
        private async void FileBrowser_MediaFilePicked(ICalriNiaFile file)
        {
            _fileBrowser.GUIClosedWithCloseButton -= FileBrowser_GUIClosedWithCloseButton;

            await Task.Yield();

            _selectedMediaFile = file;
            Debug.Log($"Added Media <i>\"{Path.GetFileName(file.FullSystemPath)}\"</i> from <i>\"{file.FullSystemPath}\"</i>.", gameObject);

            // Load & Spawn on Departure
            MediaSlate = await AddMediaAsync(file.FullSystemPath);

            PrepareInitialPanelPosition();
            CleanupFileBrowserPanel();
        }

        private void FileBrowser_SceneDirectoryChanged(ICalriNiaDirectory directory)
        {
            _mediaDirectory = directory;
        }

        /// <summary>
        /// Closing the browser without picking a file removes the anchor and deletes the whole
        /// step.
        /// </summary>
        private void FileBrowser_GUIClosedWithCloseButton()
        {
            CleanupFileBrowserPanel();
            DeleteAsync(true);
        }

        /// <summary>
        /// Finds the panel that belongs to this step by comparing its attach anchor with
        /// _fileBrowserAnchor. It detaches the panel and adds a gravity-aligned RadialView that
        /// keeps it 0.4–0.6 m from the user and within 28° of view. It also hooks the attach and
        /// detach buttons, which CleanupFileBrowserPanel unhooks again.
        /// </summary>
        private void SetupFileBrowserPanel()
        {
            _fileBrowser.GUIClosedWithCloseButton += FileBrowser_GUIClosedWithCloseButton;
            FileBrowserGuiElement[] fileBrowserPanels = FindObjectsOfType<FileBrowserGuiElement>();

            foreach (FileBrowserGuiElement panel in fileBrowserPanels)
            {
                if(panel.TryGetComponent<DetachablePanel>(out var detachablePanel) && detachablePanel._attachAnchor == _fileBrowserAnchor)
                {
                    _detachableFileBrowserPanel = detachablePanel;
                    detachablePanel.Detach();

                    //Enable the RadialView solver:
                    var solver = detachablePanel.gameObject.AddComponent<RadialView>();
                    solver.ReferenceDirection = RadialViewReferenceDirection.GravityAligned;
                    solver.MinDistance = 0.4f;
                    solver.MaxDistance = 0.6f;
                    solver.MaxViewDegrees = 28f;
                    solver.AspectV = 1.4f;
                    
                    detachablePanel.AttachButtonClicked += DetachablePanel_AttachButtonClicked;
                    detachablePanel.DetachButtonClicked += DetachablePanel_DetachButtonClicked;
                    
                }
            }
        }

        /// <summary>
        /// Each part is null-checked, so it copes with a browser or panel that was never found.
        /// Destroying the anchor also ends this launch's anchor.
        /// </summary>
        private void CleanupFileBrowserPanel()
        {
            // Cleanup Panel Detachment
            if (_detachableFileBrowserPanel != null)
            {
                _detachableFileBrowserPanel.AttachButtonClicked -= DetachablePanel_AttachButtonClicked;
                _detachableFileBrowserPanel.DetachButtonClicked -= DetachablePanel_DetachButtonClicked;
                _detachableFileBrowserPanel.Close();
            }
            
            if (_fileBrowser != null)
                _fileBrowser.GUIClosedWithCloseButton -= FileBrowser_GUIClosedWithCloseButton;

            if (_fileBrowserAnchor != null)
                Destroy(_fileBrowserAnchor.gameObject);
        }
        
        /// <summary>
        /// Stores the panel's local pose on the anchor, then stops the solver so that it no longer
        /// moves the panel away from that pose.
        /// </summary>
        private void DetachablePanel_AttachButtonClicked()
        {
            //Logic to copy locally position transform and apply it on the _attachAnchor.
            // We want to write the new transform in the hierarchy to the panel, so we set worldSpace the last parameter to 
            // false.
            var panelPose = _detachableFileBrowserPanel.transform.GetPoseFromTransform(false);
            _fileBrowserAnchor.transform.ApplyPoseToTransform(panelPose);
            
            //If there is a RadialView solver we disable it, so we can copy in the previous panel the correct position.
            if(_detachableFileBrowserPanel.TryGetComponent<RadialView>(out var radialView))
                radialView.enabled = false;
        }

        /// <summary>
        /// Turns the follow solver back on so the detached panel follows the user again.
        /// </summary>
        private void DetachablePanel_DetachButtonClicked()
        {
           
            //Update the error solver to look at the user
            if(_detachableFileBrowserPanel.TryGetComponent<RadialView>(out var radialView))
                radialView.enabled = true;
            
        }

        /// <summary>
        /// In training mode a close button confirms the step and the slate is set active again.
        /// Outside training, the same button deletes the step.
        /// </summary>
        private void HandleMediaSlateClosed()
        {
            if(_isInTrainingMode)
            {
                ConfirmStepViaInteraction();
                MediaSlate.gameObject.SetActive(true);
                return;
            }
            
            DeleteAsync(true);
        }

        /// <summary>
        /// Spawns the panel next to the step when the step is on screen, in front of the near plane
        /// and within AnchoredSpawnDistanceThreshold. For example, viewport (0.5, 0.5, 1.2) puts it
        /// 0.35 above the step. At depth 3, or off screen, it goes 0.8 ahead of the camera instead.
        /// </summary>
        private void PrepareInitialPanelPosition()
        {
            var cam = CameraCache.Main;
            var camPosition = cam.transform.position;
            
            MediaSlate.transform.SetParent(gameObject.transform, false);
            MediaSlate.transform.ResetLocalTransform(false);

            // Viewport x and y lie in 0..1 when on screen, and z is the distance in front of the
            // camera.
            Vector3 selfPositionInViewport = cam.WorldToViewportPoint(transform.position);
            MediaPanel = MediaSlate.transform.GetChild(0).gameObject;

            // Set Media Panel's initial Position
            if (selfPositionInViewport.x >= 0f && selfPositionInViewport.x <= 1f
                                              && selfPositionInViewport.y >= 0f && selfPositionInViewport.y <= 1f
                                              && selfPositionInViewport.z > cam.nearClipPlane && selfPositionInViewport.z <= AnchoredSpawnDistanceThreshold)
            {
                // Adjust height according to this Step's Position
                MediaPanel.transform.position = transform.position + Vector3.up * BaseHeightOffset;
            }
            else
            {
                // Position in View since Step is in Positions that couldn't be seen properly
                var spawnPositionFromCamera = camPosition + cam.transform.forward * SpawnDistanceFromCamera;
                MediaPanel.transform.position = spawnPositionFromCamera;
            }

            // Rotate towards Body Gaze always
            var mediaPanelTransformPosition = MediaPanel.transform.position;
            // Using a gaze point at the panel's own height keeps the panel upright, with no pitch.
            // Its forward axis points horizontally away from the camera.
            var bodyGazePosition = new Vector3(camPosition.x, mediaPanelTransformPosition.y, camPosition.z);
            MediaPanel.transform.rotation = Quaternion.LookRotation(mediaPanelTransformPosition - bodyGazePosition);

            // Apply Manipulations
            ApplyCurrentManipulationsToSlate();
            IsMediaSetupDone = true;
        }

        /// <summary>
        /// Has no timeout: it waits until the loader sets CurrentMediaPlayer. Only after that are
        /// the type and path recorded and the close buttons hooked.
        /// </summary>
        private async Task<GameObject> AddMediaAsync(string mediaPath)
        {
            // Load Media File from System
            _mediaItemData = Singleton<ExternalMultimediaToolLoader>.Instance.CreateMultiMediaItem(mediaPath, transform, true);
            Singleton<ExternalMultimediaToolLoader>.Instance.SpawnMediaPlayer(_mediaItemData, !_isInTrainingMode);
            await UniTask.WaitUntil(() => _mediaItemData.CurrentMediaPlayer != null);

            _multiMediaType = _mediaItemData.Type;
            MediaPath = mediaPath;

            SetupClosingCallback(_mediaItemData.CurrentMediaPlayer);
            return _mediaItemData.CurrentMediaPlayer;
        }

        private Interactable[] closeButtons;
        /// <summary>
        /// Takes every Interactable named exactly "CloseButton", inactive ones included. Each call
        /// adds another listener.
        /// </summary>
        private void SetupClosingCallback(GameObject mediaPlayer)
        {
            closeButtons = mediaPlayer.GetComponentsInChildren<Interactable>(true)
                .Where(t => t.name == "CloseButton")
                .ToArray();

            foreach (Interactable button in closeButtons)
            {
                button.OnClick.AddListener(HandleMediaSlateClosed);
            }
        }

        /// <summary>
        /// Waits for setup and a target, so a call made before a file is picked simply waits.
        /// Parenting the handler under MediaPanel makes the tooltip move with the panel.
        /// </summary>
        internal override async void SetToolTip(ToolTipHandler toolTipHandler)
        {
            await UniTask.WaitUntil(() => IsMediaSetupDone && ToolTipTarget != null);

            base.SetToolTip(toolTipHandler);
            toolTipHandler.transform.SetParent(MediaPanel.transform);
            
            toolTipHandler.ToolTipConnector.Target = ToolTipTarget;
            SetToolTipStateAsync(true);
        }

        /// <summary>
        /// First folds the panel's manipulation into the slate, then saves its pose. The saved
        /// scale is the slate's scale multiplied by the panel's, so slate 1 with panel 1.5 is
        /// stored as 1.5.
        /// </summary>
        internal override void UpdateData()
        {
            base.UpdateData();

            // Apply Manipulations
            ApplyCurrentManipulationsToSlate();

            var mediaPanelLocalScale = Vector3.Scale(MediaSlate.transform.localScale, MediaPanel.transform.localScale);

            // Update MediaInfoData
            MediaInfoData.MultimediaData = new MultimediaData(MediaPath, new TransformData(MediaSlate.transform.GetLocalPoseFromTransform(true), mediaPanelLocalScale));
        }

        /// <summary>
        /// The panel's world pose must be read before its local transform is reset, or it would be
        /// lost. The slate then takes that pose, so the panel looks unchanged while the slate now
        /// holds the placement.
        /// </summary>
        private void ApplyCurrentManipulationsToSlate()
        {
            var mediaPanelTransform = MediaPanel.transform;
            var poseFromMediaPanel = mediaPanelTransform.GetPoseFromTransform(true);
            mediaPanelTransform.ResetLocalTransform(false);

            MediaSlate.transform.SetPositionAndRotation(poseFromMediaPanel.Position, poseFromMediaPanel.Rotation);
        }

        /// <summary>
        /// Acts on the slate only in training mode. For video, it waits one FixedUpdate so the
        /// reactivated slate is ready, initializes the VideoPlayerUI on the slate root once with
        /// looping, and restarts playback on every enable.
        /// </summary>
        internal override async void SetEnabledState(bool newState)
        {
            base.SetEnabledState(newState);

            if (MediaSlate != null
                && _isInTrainingMode)
            {
                MediaSlate.gameObject.SetActive(newState);

                if (newState && _multiMediaType == MultimediaItemData.MediaType.Video)
                {
                    await UniTask.Yield(PlayerLoopTiming.FixedUpdate);
                    if (MediaSlate != null && MediaSlate.TryGetComponent<VideoPlayerUI>(out var videoPlayerUI))
                    {
                        if (!VideoIsInitialized)
                        {
                            videoPlayerUI.SetLoopingEnabled(true);
                            videoPlayerUI.Init(_mediaItemData);
                            VideoIsInitialized = true;
                        }
                        videoPlayerUI.OnRestartClicked();
                    }
                    else
                    {
                        Debug.LogError($"Could not initialize VideoPlayerUI for <i>\"{ManagingAttachable.name}\"</i>", gameObject);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Step data plus the media path and transform; it is serialized under the XML namespace
    /// MediaInfoData.
    /// </summary>
    [System.Serializable, System.Xml.Serialization.XmlRoot(Namespace = "MediaInfoData")]
    public class MediaInfoData : StepData
    {
        public MultimediaData MultimediaData { get; set; }

        public MediaInfoData() { }

        /// <summary>
        /// Copies the three base fields; MultimediaData stays null unless it is passed in.
        /// </summary>
        public MediaInfoData(StepData data, MultimediaData multimediaData = null)
        {
            CorrectIndex = data.CorrectIndex;
            GameObjectReference = data.GameObjectReference;
            PoseData = data.PoseData;
            
            if(multimediaData != null)
                MultimediaData = multimediaData;
        }
    }
}
