using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using CalriNia.Assembly.InputFeatures;
using CalriNia.Assembly.Utilities;
using Microsoft.MixedReality.Toolkit.Utilities;
using DG.Tweening;
using UnityEngine;
using Object = UnityEngine.Object;

namespace CalriNia.Assembly.Core
{
    /// <summary>
    /// Used to declare Objects in the 3D-world as kinematic. This means, that while interacting with the underlying Object (this Component is attached to), it will be manipulated and can take a fixed number of poses, saved as 'KinematicState', in world-space.
    /// </summary>
    [ExecuteAlways]
    public class KinematicObject : IdentifiableBehaviour, IDisposable
    {
        /// <summary>
        /// One saved local-space pose plus the tween used to move into it.
        /// </summary>
        [Serializable]
        public class KinematicState
        {
            public MixedRealityPose Pose;
            public TweenProperties TweenProperties;

            public KinematicState(MixedRealityPose pose, TweenProperties tweenProperties)
            {
                Pose = pose;
                TweenProperties = tweenProperties;
            }
        }

        [SerializeField]
        private List<KinematicState> _kinematicStates = new();

        /// <summary>
        /// The index of the currently applied KinematicState (Pose and Tween-Properties).
        /// </summary>
        [field: SerializeField]
        public int CurrentPoseIndex { get; private set; }

        /// <summary>
        /// The index of the previously applied KinematicState (Pose and Tween-Properties).
        /// </summary>
        [field: SerializeField]
        public int PreviousPoseIndex { get; private set; }

        /// <summary>
        /// Changed only through UpdateSerializedPoseIndex. IsInLastSerializedPose compares against
        /// it.
        /// </summary>
        [field: SerializeField]
        public int SerializedPoseIndex { get; private set; }

        public bool IsInLastSerializedPose => CurrentPoseIndex == SerializedPoseIndex;

        public int StatesCount => _kinematicStates.Count;

        public bool HasPoses => _kinematicStates != null && StatesCount != 0;

        [field: SerializeField]
        public MixedRealityPose InitialPose { get; private set; }

        public CustomGrabber CustomGrabber { get; internal set; }

        /// <summary>
        /// Invoked when this KinematicObject toggles its KinematicState (Pose and Tween-Properties), due to receiving an interaction, while awaiting the action.
        /// </summary>
        public static event EventHandler<KinematicObject> KinematicStateToggled;

        public event Action KinematicStateChanged;

        public event Action Reset;

        /// <summary>
        /// ExecuteAlways makes this run in edit mode too. An object without states saves its
        /// current local pose as the first one.
        /// </summary>
        public async void OnEnable()
        {
            if (HasPoses == false)
            {
                Debug.Log($"Added Kinematic Object on <i>\"{name}\"</i>", gameObject);
                SavePose(.5f, Ease.InOutBack);
            }

            // Manipulation stays enabled until the interaction handler assigns the grabber.
            await UniTask.WaitUntil(() => CustomGrabber != null);

            CustomGrabber.SetManipulationEnabledState(false);
        }

        /// <summary>
        /// Create a KinematicState with the approximate and 'identical' rotation and position, while keeping the initial TweenProperties, by default.
        /// </summary>
        /// <param name="duration"></param>
        /// <param name="ease"></param>
        public void SavePose(float duration = .5f, Ease ease = Ease.InOutSine)
        {
            Transform t = transform;
            // Poses are local, so they follow the parent when it moves.
            MixedRealityPose pose = new(t.localPosition, t.localRotation);
            // The first saved pose also becomes InitialPose.
            if (_kinematicStates.Count == 0)
            {
                InitialPose = pose;
            }

            _kinematicStates.Add(new KinematicState(pose, new TweenProperties(duration, ease)));

            // The new state becomes current. The previous index is clamped so it is never
            // negative.
            PreviousPoseIndex = Mathf.Max(0, CurrentPoseIndex);
            CurrentPoseIndex = _kinematicStates.Count - 1;
        }

        internal void UpdateSerializedPoseIndex()
        {
            SerializedPoseIndex = CurrentPoseIndex;
        }

        /// <summary>
        /// This does not move the GameObject's, but updates the currently awaiting PoseIndex and prepares the KinematicObject to be moved.
        /// </summary>
        internal async UniTask SetPoseByCurrentIndexAsync(int index)
        {
            // Needs at least one state. Any index below 0 selects the last state, and any past the
            // end selects the first. With 3 states, NextPose from 2 gives 0 and PreviousPose from
            // 0 gives 2.
            PreviousPoseIndex = Mathf.Max(0, CurrentPoseIndex);
            CurrentPoseIndex = index;

            // Wrap around, if necessary
            if (index < 0)
            {
                CurrentPoseIndex = _kinematicStates.Count - 1;
            }
            else if (index > _kinematicStates.Count - 1)
            {
                CurrentPoseIndex = 0;
            }

            await SetKinematicStateAsync(_kinematicStates[CurrentPoseIndex]);
        }

        internal bool TryGetDurationByStateIndex(int index, out float duration)
        {
            // NaN remains when the entry is null. The index must be within the list.
            duration = float.NaN;

            KinematicState kinematicState = _kinematicStates[index];
            if (kinematicState != null)
            {
                duration = kinematicState.TweenProperties.Duration;
                return true;
            }

            return false;
        }

        internal bool TryGetPoseByStateIndex(int index, out MixedRealityPose pose)
        {
            // Falls back to InitialPose when the entry is null. The index must be within the list.
            pose = InitialPose;

            KinematicState kinematicState = _kinematicStates[index];
            if (kinematicState != null)
            {
                pose = kinematicState.Pose;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Move GameObject and all children to their new position and rotation. Also indicate that the underlying object changed its state, so that this can be understood by other interactables. Animate the transition only on default.
        /// </summary>
        /// <param name="newState"></param>
        /// <param name="doAnimate"></param>
        private async Task SetKinematicStateAsync(KinematicState newState, bool doAnimate = true)
        {
            // Snaps the transform at once, yet still raises the change events like the animated
            // path.
            if (doAnimate == false || Application.isPlaying == false)
            {
                transform.SetLocalPositionAndRotation(newState.Pose.Position, newState.Pose.Rotation);
                OnKinematicStateToggled();
                return;
            }

            // Position and rotation tween in parallel with the same duration and ease. The events
            // fire only after both complete.
            await UniTask.WhenAll(
                transform.DOLocalMove(newState.Pose.Position, newState.TweenProperties.Duration)
                         .SetEase(newState.TweenProperties.Ease)
                         .ToUniTask(),
                transform.DOLocalRotateQuaternion(newState.Pose.Rotation, newState.TweenProperties.Duration)
                         .SetEase(newState.TweenProperties.Ease)
                         .ToUniTask()
            );

            OnKinematicStateToggled();
        }

        /// <summary>
        /// By default indicates that this shall go back to the initial State. The CurrentPoseIndex must be restored afterwards.
        /// </summary>
        public async Task ResetPoseAsync(bool forced = false, bool doAnimate = false)
        {
            if (HasPoses == false)
            {
                return;
            }

            // When forced, both indices keep naming the old pose while the transform moves to
            // state 0.
            if (forced == false)
            {
                PreviousPoseIndex = Mathf.Max(0, CurrentPoseIndex);
                CurrentPoseIndex = 0;
            }

            Debug.Log($"Resetting Kinematic Object to the initial Pose of <i>\"{name}\"</i>..", gameObject);
            // Snaps unless doAnimate is passed.
            await SetKinematicStateAsync(_kinematicStates[0], doAnimate);

            if (TryGetComponent(out KinematicInteractionHandler interactionHandler))
            {
                // Stops the highlight on the pulse directly, without changing IsAwaitingAction.
                interactionHandler.ColorPulse.enabled = false;
            }

            OnReset();
        }

        private void OnReset()
        {
            Reset?.Invoke();
        }

        /// <summary>
        /// Switch the pose (from current) to the one before. Handles index out of range cases to support wrap-around.
        /// </summary>
        public void PreviousPose()
        {
            _ = SetPoseByCurrentIndexAsync(CurrentPoseIndex - 1);
        }

        /// <summary>
        /// Switch the pose (from current) to the next one. Handles index out of range cases to support wrap-around.
        /// </summary>
        public void NextPose()
        {
            _ = SetPoseByCurrentIndexAsync(CurrentPoseIndex + 1);
        }

        /// <summary>
        /// Switches the first and the second pose. For legacy support. It will be accounted for that the interaction might be held for the first time when trying to flip the Pose.
        /// This flips poses and also changes the current index to 0, if this is not the case.
        /// </summary>
        [ContextMenu("Flip States")]
        public void FlipStates()
        {
            // Needs at least two states. The first two swap places and InitialPose follows the new
            // first state.
            bool isZero = CurrentPoseIndex == 0;

            CurrentPoseIndex = isZero.ToInt();

            (_kinematicStates[0], _kinematicStates[1]) = (_kinematicStates[1], _kinematicStates[0]);

            InitialPose = _kinematicStates[0].Pose;
        }

        /// <summary>
        /// async void, so callers cannot await it. Forced reset without animation, one yield, then
        /// this component is destroyed immediately.
        /// </summary>
        public async void Dispose()
        {
            await ResetPoseAsync(true);
            await Task.Yield();
            Debug.Log($"Removing Kinematic Object on <i>\"{name}\"</i>", gameObject);
            DestroyImmediate(this);
        }

        /// <summary>
        /// The instance event fires before the static one, which passes this object as both sender
        /// and argument.
        /// </summary>
        private void OnKinematicStateToggled()
        {
            KinematicStateChanged?.Invoke();
            KinematicStateToggled?.Invoke(this, this);
        }

        private void OnDestroy()
        {
            if (HasPoses == false)
            {
                return;
            }

            // A non-initial pose starts an unforced, unawaited reset to state 0.
            if (CurrentPoseIndex != 0)
            {
                _ = ResetPoseAsync();
            }
        }
    }
}
