/*
 * Drives model tracking by moving a piece of AR content between two parents. In init mode the
 * content is parented to the main camera so it follows the view, and each frame its world pose is
 * sent to the tracker as the initial pose guess. Once the tracked anchor reports a valid
 * transform, the content is reparented to a world anchor object and damped toward the tracked
 * pose. SetContentAndInitialize starts a session, tracker events switch between the two modes, and
 * ResetAfterApply or ResetAfterCancel ends it by returning the content to its original parent.
 * Update and the tracker callbacks share the mode flags and the two counters.
 */
using UnityEngine;
using Visometry.VisionLib.SDK.Core;
using Visometry.VisionLib.SDK.Core.API;
using Visometry.VisionLib.SDK.Core.API.Native;
using Visometry.VisionLib.SDK.Core.Details;
using Zenject;

namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking
{
    public class AresXrTracker : TrackingManagerReference
    {
        /// <summary>
        /// Holds the latest tracked pose that UpdateContentTransform slerps the content toward. It
        /// is replaced with a fresh instance when the tracker starts initializing and invalidated
        /// on every reparent in AttachContentTo.
        /// </summary>
        private PositionUpdateDamper _interpolationTarget = new PositionUpdateDamper();

        [Tooltip("GameObject with the AR content attached to it")]
        [SerializeField] private GameObject content;

        /// <summary>
        /// KeepUpright rotates this by the content's rotation, so it is read as a content-local
        /// direction. SetContentAndInitialize overwrites it with world up expressed in the tracking
        /// reference's local frame.
        /// </summary>
        [Tooltip("Defines the up-axis used by the keepUpright option (usually the y-axis points up)")]
        public Vector3 upAxis = Vector3.up;

        /// <summary>
        /// Passed to the damper's Slerp on each valid tracking update.
        /// </summary>
        [Tooltip("Interpolation time to apply updates to the content Transform.")]
        public float smoothTime = 0.01f;

        [Tooltip("Adapt initial pose to always be upright")]
        public bool keepUpright = false;

        private GameObject _arCamera;
        private GameObject _worldAnchorGo;
        /// <summary>
        /// Set by TrackerInitialized and cleared when the tracker starts initializing or a session
        /// is applied. Update sends init poses only while it is true.
        /// </summary>
        private bool _isInitPoseReady = false;

        /// <summary>
        /// Cap on init-pose commands still awaiting completion. SetInitPoseAsync drops a frame's
        /// pose rather than start a sixth one.
        /// </summary>
        private const int MAX_OBJECT_POSE_COMMANDS = 5;
        private int _globalObjectPoseCounter = 0;
        /// <summary>
        /// Number of upcoming anchor updates to discard. A soft or hard reset sets it to 1, so the
        /// next update is dropped without changing mode.
        /// </summary>
        private int _updateIgnoreCounter = 0;

        private bool _isInitialized = false;
        /// <summary>
        /// Init and tracking mode are never both true; both are false when no session is active,
        /// for example after ResetAfterApply or ResetAfterCancel.
        /// </summary>
        private bool _isInitMode = false;
        private bool _isTrackingMode = false;

        /// <summary>
        /// Parent the content is returned to when a session is applied or cancelled.
        /// </summary>
        private GameObject _origContentParent;
        private TrackingReferenceDescription _trackingDescription;

        [Inject]
        private IModelTrackingGuiEvents _modelTrackingGuiEvents;

        #region Unity Messages

        private void Awake()
        {
            // Camera.main must exist by Awake. Init mode parents the content under this camera
            // object.
            _arCamera = Camera.main.gameObject;

            _modelTrackingGuiEvents.OnToggleKeepUpright.AddListener((bool keepUpright) =>
            {
                ModelTrackingGuiEvents_OnToggleKeepUpright(keepUpright);
            }
            );
        }

        private void ModelTrackingGuiEvents_OnToggleKeepUpright(bool keepUpRightToggled)
        {
            keepUpright = keepUpRightToggled;
        }

        /// <summary>
        /// Starts a session for one tracking reference: the reference's helper parent becomes the
        /// moved content and keepUpright is turned off. _isInitMode is cleared first so that
        /// ActivateInitMode is not skipped by its guard and actually reparents the content under
        /// the camera.
        /// </summary>
        public void SetContentAndInitialize(TrackingReferenceDescription trackingDescription)
        {
            keepUpright = false;
            _trackingDescription = trackingDescription;
            content = trackingDescription.TrackingRootGoHelperParent.gameObject;
            // With a uniformly 2x scaled reference, InverseTransformVector turns (0,1,0) into
            // (0,0.5,0); normalizing restores unit length.
            upAxis = trackingDescription.TrackingReferenceGo.transform.InverseTransformVector(Vector3.up).normalized;
            _origContentParent = trackingDescription.TrackingRootGoOrigParent.gameObject;
            var camTransform = _arCamera.transform;
            _isInitMode = false;
            ActivateInitMode();
        }

        /// <summary>
        /// Ends with a brand-new anchor at the world origin. Any existing anchor is destroyed
        /// immediately first.
        /// </summary>
        private void EnsureWorldAnchor()
        {
            if (_worldAnchorGo)
            {
                this.EnforceDestroy(ref _worldAnchorGo);
            }

            if (!_worldAnchorGo)
            {
                _worldAnchorGo = new GameObject("WorldAnchor");
            }
        }

        private void OnEnable()
        {
            RegisterTrackingEvents();
            EnsureWorldAnchor();
            _worldAnchorGo.SetActive(true);
        }

        /// <summary>
        /// Deactivates the anchor, unsubscribes from the tracker, then destroys the anchor
        /// immediately.
        /// </summary>
        private void OnDisable()
        {
            if (_worldAnchorGo != null)
            {
                _worldAnchorGo.SetActive(false);
            }

            DeregisterTrackingEvents();

            if (_worldAnchorGo)
            {
                this.EnforceDestroy(ref _worldAnchorGo);
            }
        }

        #endregion Unity Messages

        #region Tracker Events

        /// <summary>
        /// Enables Update to start sending init poses.
        /// </summary>
        private void TrackingManager_TrackerInitialized()
        {
            _isInitPoseReady = true;
        }

        /// <summary>
        /// Each frame in init mode with the tracker ready, optionally rights the content and then
        /// fires an init-pose command. Does nothing while no content is set.
        /// </summary>
        private void Update()
        {
            if (content == null) { return; }
            if (_isInitMode && _isInitPoseReady)
            {
                if (keepUpright)
                {
                    KeepUpright();
                }
                SetInitPose();
            }
        }

        /// <summary>
        /// A valid transform switches to tracking mode and damps the content toward the pose. An
        /// invalid one falls back to init mode, which puts the content back under the camera.
        /// </summary>
        private void TrackingManager_SimilarityTransformUpdated(SimilarityTransform simTrans)
        {
            if (_updateIgnoreCounter > 0)
            {
                _updateIgnoreCounter--;
                return;
            }

            // Checked after the ignore counter, so an ignored update still consumes the counter
            // even when no content is set.
            if (!content) { return; }

            simTrans.GetValid();
            if (simTrans.GetValid())
            {
                // Runs before SetData, so the Invalidate caused by reparenting hits the old target
                // and not the new pose.
                ActivateTrackingMode();
                ModelTransform modelTransform = new ModelTransform(simTrans);
                _interpolationTarget.SetData(modelTransform);
                UpdateContentTransform();
            }
            else
            {
                if (!_isInitMode)
                {
                    ActivateInitMode();
                }
            }
        }

        /// <summary>
        /// Updates position of the content Transform based on tracking results
        /// </summary>
        private void UpdateContentTransform()
        {
            // Outside a session both flags are false, so late updates leave the content alone.
            if (_isInitMode || _isTrackingMode)
            {
                _interpolationTarget.Slerp(smoothTime, content);
            }
        }

        private void ActivateTrackingMode()
        {
            // The guard makes repeated valid updates reparent only once.
            if (_isTrackingMode) return;
            _isInitMode = false;
            _isTrackingMode = true;
            AttachContentTo(_worldAnchorGo);
        }

        private void TrackingManager_TrackerStopped()
        {

        }

        /// <summary>
        /// Full restart for a new initialization: a new damper, both counters zeroed, and no init
        /// poses until TrackerInitialized fires again.
        /// </summary>
        private void TrackingManager_TrackerInitializing()
        {
            _interpolationTarget = new PositionUpdateDamper();
            _isInitPoseReady = false;
            _globalObjectPoseCounter = 0;
            _updateIgnoreCounter = 0;
            ActivateInitMode();
        }

        /// <summary>
        /// Keeps _isInitPoseReady, so init poses resume at once under the camera while the next
        /// anchor update is dropped.
        /// </summary>
        private void TrackingManager_ResettingTracker()
        {
            ActivateInitMode();
            _updateIgnoreCounter = 1;
        }

        private void ActivateInitMode()
        {
            if (_isInitMode) return;
            _isInitMode = true;
            _isTrackingMode = false;
            // AttachContentTo keeps the world pose, so the content does not jump when it moves
            // under the camera.
            AttachContentTo(_arCamera);
        }

        /// <summary>
        /// Returns without sending anything if the tracker is not ready, no content is set (this
        /// case also logs a warning), tracking is not running, or the cap is reached.
        /// </summary>
        private async System.Threading.Tasks.Task SetInitPoseAsync()
        {
            if (_isInitPoseReady == false)
            {
                return;
            }

            if (content == null)
            {
                LogHelper.LogWarning("Content is not specified", this);
                return;
            }

            if (trackingManager.GetTrackingRunning() == false)
            {
                return;
            }

            // discard commands if we already have 5 or more in Queue.
            if (_globalObjectPoseCounter >= MAX_OBJECT_POSE_COMMANDS)
            {
                return;
            }

            // Increment pose counter
            _globalObjectPoseCounter += 1;

            // The pose is read at call time, before awaiting, so the command carries this frame's
            // pose.
            ModelTrackerCommands.InitPose initialPose = GetGlobalContentPose(content);
            var task = ModelTrackerCommands.SetGlobalObjectPoseAsync(worker, initialPose);
            try
            {
                // The decrement sits in finally, so a failed command still frees its slot;
                // otherwise five failures would block init poses for good.
                await task;
            }
            finally
            {
                // Decrement pose counter after command was executed
                _globalObjectPoseCounter -= 1;
            }
        }

        /// <summary>
        /// Conjugates the content's world matrix with CameraHelper.flipX on both sides to convert
        /// it for the tracker. Translation comes from column 3, and rotation comes from the forward
        /// (column 2) and up (column 1) axes via LookRotation, which uses only directions and so
        /// drops scale.
        /// </summary>
        private ModelTrackerCommands.InitPose GetGlobalContentPose(GameObject contentGo)
        {
            Transform contentTransform = contentGo.transform;
            Matrix4x4 contentTransformToWorldMatrix = contentGo.transform.localToWorldMatrix;
            contentTransformToWorldMatrix = CameraHelper.flipX * contentTransformToWorldMatrix * CameraHelper.flipX;
            Vector3 translation = contentTransformToWorldMatrix.GetColumn(3);

            Multiply(content.transform.position, Vector3.left);

            var forward = contentTransformToWorldMatrix.GetColumn(2);
            var up = contentTransformToWorldMatrix.GetColumn(1);
            Quaternion unityRotation = Quaternion.LookRotation(forward, up);

            ModelTrackerCommands.InitPose initPose = new ModelTrackerCommands.InitPose(translation, unityRotation);
            return initPose;
        }

        /// <summary>
        /// Component-wise product, e.g. (1,2,3) times (-1,0,0) gives (-1,0,0).
        /// </summary>
        public static Vector3 Multiply(Vector3 value, Vector3 scale)
        {
            return new Vector3(
                value.x * scale.x,
                value.y * scale.y,
                value.z * scale.z
            );
        }

        private void SetInitPose()
        {
            // Fire-and-forget from Update every frame; CatchCommandErrors handles failures and the
            // command cap limits how many run at once.
            TrackingManager.CatchCommandErrors(SetInitPoseAsync(), this);
        }

        /// <summary>
        /// Deinitialize the initialization process and reset tracking state.
        /// </summary>
        /// <remarks>
        /// Content will be detached and no longer tracked. The next initialization has to
        /// start at the initialization phase.
        /// </remarks>
        public void ResetAfterApply()
        {
            // Applying requires tracking mode and content; otherwise it only warns and leaves all
            // state unchanged.
            if (!_isTrackingMode || !content)
            {
                Debug.LogWarning($"Can not apply tracking. Tracker is not in tracking mode.");
                return;
            }
            // Both steps keep world positions, so the content stays where tracking placed it.
            AttachContentTo(_origContentParent);
            DecommisionContentHelperParent(true);

            content = null;
            _isInitMode = false;
            _isTrackingMode = false;
            // Blocks init poses until the tracker initializes again.
            _isInitPoseReady = false;
        }

        /// <summary>
        /// Moves the tracking root back under the original parent and destroys the helper parent,
        /// with deferred Destroy. When worldPositionStays is false, it also restores the root's
        /// stored local position and rotation, undoing any movement made during the session.
        /// </summary>
        private void DecommisionContentHelperParent(bool worldPositionStays)
        {
            var contentStartingTransInfo = _trackingDescription.TrackingRootStartingTransformInfo;
            contentStartingTransInfo.Transform.SetParent(_origContentParent.transform, worldPositionStays);

            if (!worldPositionStays)
            {
                contentStartingTransInfo.ResetOriginalLocalPositionAndRotation();
            }

            Destroy(_trackingDescription.TrackingRootGoHelperParent.gameObject);
        }

        /// <summary>
        /// Works in either mode as long as content is set, and discards the tracked placement.
        /// </summary>
        public void ResetAfterCancel()
        {
            if (!content)
            {
                return;
            }

            AttachContentTo(_origContentParent);
            DecommisionContentHelperParent(false);

            content = null;
            _isInitMode = false;
            _isTrackingMode = false;
        }

        /// <summary>
        /// FromToRotation finds the smallest rotation taking the content's current up onto world
        /// up. Premultiplying applies it in world space, so yaw about world up is kept. Example:
        /// content rolled 90 degrees about z gets rolled back 90 degrees.
        /// </summary>
        private void KeepUpright()
        {
            Transform transform = content.transform;
            Quaternion upRotation = Quaternion.FromToRotation(transform.rotation * upAxis, Vector3.up);
            transform.rotation = upRotation * transform.rotation;
        }

        /// <summary>
        /// Parent new content to different GameObject while keeping
        /// the original pose in world coordinates
        /// </summary>
        private void AttachContentTo(GameObject newContentParent)
        {
            // Skipping when the parent is already the target avoids needlessly invalidating the
            // damper.
            if (!content || !newContentParent || content.transform.parent == newContentParent.transform) { return; }
            _interpolationTarget.Invalidate();
            content.transform.SetParent(newContentParent.transform, true);
        }

        /// <summary>
        /// Destroys immediately by default and always nulls the caller's reference, even when the
        /// object was already gone.
        /// </summary>
        private void EnforceDestroy<T>(ref T unityObject, bool immediate = true) where T : Object
        {
            if (unityObject)
            {
                if (immediate)
                {
                    DestroyImmediate(unityObject);
                }
                else
                {
                    Destroy(unityObject);
                }
            }

            unityObject = null;
        }

        #region Private members
        /// <summary>
        /// Register Events for tracking
        /// </summary>
        private void RegisterTrackingEvents()
        {
            TrackingManager.OnTrackerInitializing += TrackingManager_TrackerInitializing;
            // The anchor name matches the one TrackingComponents exposes as TrackingAnchorName.
            TrackingManager.AnchorTransform("TrackedObject").OnUpdate += TrackingManager_SimilarityTransformUpdated;
            TrackingManager.OnTrackerInitialized += TrackingManager_TrackerInitialized;
            // Soft and hard resets share one handler.
            TrackingManager.OnTrackerResetSoft += TrackingManager_ResettingTracker;
            TrackingManager.OnTrackerResetHard += TrackingManager_ResettingTracker;
            TrackingManager.OnTrackerStopped += TrackingManager_TrackerStopped;
        }

        private void DeregisterTrackingEvents()
        {
            TrackingManager.OnTrackerStopped -= TrackingManager_TrackerStopped;
            TrackingManager.OnTrackerResetHard -= TrackingManager_ResettingTracker;
            TrackingManager.OnTrackerResetSoft -= TrackingManager_ResettingTracker;
            TrackingManager.OnTrackerInitialized -= TrackingManager_TrackerInitialized;
            TrackingManager.AnchorTransform("TrackedObject").OnUpdate -= TrackingManager_SimilarityTransformUpdated;
            TrackingManager.OnTrackerInitializing -= TrackingManager_TrackerInitializing;
        }

        #endregion

        private void OnDestroy()
        {
            if (_worldAnchorGo == null)
            {
                return;
            }

            // Deferred destroy here, unlike the immediate destroy used in OnDisable.
            Destroy(_worldAnchorGo);
            _worldAnchorGo = null;
            _modelTrackingGuiEvents.OnToggleKeepUpright.RemoveListener(ModelTrackingGuiEvents_OnToggleKeepUpright);
        }
        #endregion
    }
}
