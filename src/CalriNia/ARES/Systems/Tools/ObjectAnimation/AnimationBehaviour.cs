/*
 * Plays the clips of an imported object's Animation one at a time and reports progress to
 * listeners. The component registers with ObjectAnimationsManager when injected and unregisters on
 * destroy. Initialize takes an AnimationInfo, sets every clip to play once and selects the first
 * one. Each frame, Update reads the clip's normalized time, or the stored pause time while paused,
 * raises the slider and playing events, and applies the replay mode. In that mode, PlayClip does
 * nothing at the end of a clip, LoopClip restarts it, and LoopAll moves to the next clip with
 * wrap-around.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.Runtime.Systems.ObjectAnimation;
using UnityEngine;
using Zenject;
namespace CalriNia.ARES.Systems.Tools.ObjectAnimation
{
    [RequireComponent(typeof(Animation))]
    public class AnimationBehaviour : MonoBehaviour
    {
        private ObjectAnimationsManager _objectAnimationsManager;

        /// <summary>
        /// Serialized mirror of progress. The setter below clamps it to 0–1, although the inspector
        /// range reaches 1.3.
        /// </summary>
        [Range(0f, 1.3f)]
        public float currentNormalizedClipTimeNormalized = default;
        public event Action<float> OnClipSliderTimeUpdate;
        public event Action<int> OnClipIndexChanged;
        public event Action<bool> OnIsPlaying;
        public event Action<int> OnReplayModeChanged;

        private int _currentClipIndex = default;
        private int CurrentClipIndex
        {
            get => _currentClipIndex;
            set
            {
                // Fires only on a real change, and clears any pending pause-time restore so a
                // newly chosen clip starts from its beginning.
                if (_currentClipIndex != value)
                {
                    _needResetPauseTime = false;
                    OnClipIndexChanged?.Invoke(value);
                    _currentClipIndex = value;
                }
            }
        }
        private float CurrentNormalizedClipTime
        {
            get => currentNormalizedClipTimeNormalized;
            set
            {
                // Clamped so listeners never see more than 1. For example, a raw normalized time
                // of 1.2 after a clip ends is reported as 1, which IsClipFinished treats as
                // finished.
                var clampedValue = Mathf.Clamp(value, 0f, 1f);
                currentNormalizedClipTimeNormalized = clampedValue;
                OnClipSliderTimeUpdate?.Invoke(currentNormalizedClipTimeNormalized);
            }
        }

        /// <summary>
        /// Valid only after Initialize has set _animationInfo.
        /// </summary>
        private Animation _animationComponent => _animationInfo.Animation;
        private List<AnimationClip> _animationClips => _animationInfo?.Clips;
        public List<AnimationClip> AnimationClips => _animationClips;

        private UnityEngine.AnimationClip _currentPlayingAnimationClip = default;
        private AnimationState _currentAnimationState = default;
        private bool _isPlayerPaused = false;
        private bool _needResetPauseTime = false;
        private float _lastPauseTime = 0f;

        [Inject]
        private void Inject(ObjectAnimationsManager objectAnimationsManager)
        {
            _objectAnimationsManager = objectAnimationsManager;
            // Registration happens as soon as Zenject injects the component, and OnDestroy undoes
            // it.
            _objectAnimationsManager.RegisterAnimationBehaviour(this);
        }

        private ReplayMode _replayModeState = ReplayMode.LoopAll;
        private Import.CADImport.AnimationInfo _animationInfo;

        public void Initialize(Import.CADImport.AnimationInfo animationInfo)
        {
            _animationInfo = animationInfo;

            if (_animationComponent.isPlaying)
            {
                _animationComponent.Stop();
            }

            // Clips play once, so a clip ends instead of looping by itself. Any looping comes from
            // the replay mode checked in Update.
            foreach (var clip in _animationClips)
                clip.wrapMode = WrapMode.Once;

            if (_animationClips.Count > 0)
            {
                // The first clip is selected but not started.
                _currentPlayingAnimationClip = _animationInfo.FirstClip;
            }
        }
        void Awake()
        {
            // Replaces the field's LoopAll initial value with PlayClip and notifies listeners.
            SetReplayMode(ReplayMode.PlayClip);
        }
        void Update()
        {
            // Time is refreshed first so the replay check sees this frame's progress.
            UpdateClipTime();
            Send_OnIsPlaying();
            Update_CheckReplayMode();
        }
        private void OnDestroy()
        {
            _objectAnimationsManager.UnregisterAnimationBehaviour(this);
        }

        void Update_CheckReplayMode()
        {
            switch (_replayModeState)
            {
                case ReplayMode.PlayClip:
                    break;
                case ReplayMode.LoopClip:
                    {
                        if (IsClipFinished())
                        {
                            StartPlaying();
                        }
                        break;
                    }
                case ReplayMode.LoopAll:
                    {
                        if (IsClipFinished())
                        {
                            PlayNext();
                        }
                        break;
                    }
                default:
                    break;
            }
        }

        private bool IsClipFinished()
        {
            return CurrentNormalizedClipTime >= 1f;
        }

        private void UpdateClipTime()
        {
            var currentTimeNormalized = 0f;

            if (_currentAnimationState != null)
            {
                currentTimeNormalized = _currentAnimationState.normalizedTime;
            }

            if (_isPlayerPaused && _currentPlayingAnimationClip != null)
            {
                // While paused the Animation is stopped, so progress comes from the stored pause
                // time. For example, a pause at 1.5 s in a 6 s clip reports 0.25.
                currentTimeNormalized = _lastPauseTime / _currentPlayingAnimationClip.length;
            }

            CurrentNormalizedClipTime = currentTimeNormalized;
        }

        private void Send_OnIsPlaying()
        {
            var isplaying = _animationComponent.isPlaying;
            // A state past normalized time 1 counts as not playing, even if the Animation
            // component still reports playing.
            if (_currentAnimationState != null && _currentAnimationState.normalizedTime > 1f)
            {
                isplaying = false;
            }
            OnIsPlaying?.Invoke(isplaying);
        }

        public void StartPlaying()
        {
            if (_currentPlayingAnimationClip == null)
            {
                return;
            }

            _isPlayerPaused = false;

            // IMPORTANT TO CHANGE FROM Blend TO PlayQueued to not reset the playUp animation every time we do a new hand animation
            _currentAnimationState = _animationComponent.PlayQueued(_currentPlayingAnimationClip.name, QueueMode.PlayNow);
            _currentAnimationState.wrapMode = WrapMode.Once;

            // After a pause, playback resumes from the stored time instead of the clip's start.
            if (_needResetPauseTime)
            {
                _currentAnimationState.time = _lastPauseTime;
                _needResetPauseTime = false;
            }
        }

        public void PausePlaying()
        {
            _isPlayerPaused = true;
            _needResetPauseTime = true;

            if (_currentAnimationState)
            {
                // The time is read before Stop, so StartPlaying can resume from it.
                _lastPauseTime = _currentAnimationState.time;
            }

            _animationComponent.Stop();
        }

        public void StopPlaying()
        {
            // Resets the time to 0 and clears the pause time, so the next StartPlaying begins at
            // the start of the clip.
            _isPlayerPaused = true;
            SetClipTime(0);
            _lastPauseTime = 0;
            _animationComponent.Stop();
        }

        public void PlayNext()
        {
            // Playback continues after the switch only if it was running before.
            bool autoPlay = !_isPlayerPaused;

            StopPlaying();

            var currentClipIndex = _animationClips.IndexOf(_currentPlayingAnimationClip);
            // Wraps to the first clip after the last. For example, with 3 clips, index 2 goes to
            // 0.
            var newClipIndex = (currentClipIndex < _animationClips.Count - 1) ? currentClipIndex + 1 : 0;
            SetAndPlayIndexClip(newClipIndex, autoPlay);
        }

        private void PlayPrevious()
        {
            bool autoPlay = !_isPlayerPaused;

            StopPlaying();

            var currentClipIndex = _animationClips.IndexOf(_currentPlayingAnimationClip);
            // Wraps to the last clip before the first. For example, with 3 clips, index 0 goes to
            // 2.
            var newClipIndex = (currentClipIndex > 0) ? currentClipIndex - 1 : _animationClips.Count - 1;
            SetAndPlayIndexClip(newClipIndex, autoPlay);
        }

        private void SetAndPlayIndexClip(int index, bool autoplay)
        {
            // The index must lie within the clip list.
            CurrentClipIndex = index;
            _currentPlayingAnimationClip = _animationClips[index];
            CurrentNormalizedClipTime = 0f;

            // for switchting animations in live view after an animation has stopped,
            // we need to clear the old animation out to not have a 1-frame overlap issue
            StartPlaying();
            StopPlaying();


            // continue playing from scratch if the video was playing before
            if (autoplay)
            {
                StartPlaying();
            }
        }

        /// <summary>
        /// Inspector value applied by TestSetReplayMode.
        /// </summary>
        public ReplayMode TestReplayMode = default;
        public void SetReplayMode(ReplayMode replayMode)
        {
            _replayModeState = replayMode;
            OnReplayModeChanged?.Invoke((int)replayMode);
        }

        public void TriggerReplayModeEvent()
        {
            OnReplayModeChanged?.Invoke((int)_replayModeState);
        }

        public void SetClipTime(float normalizedTime)
        {
            if (_currentAnimationState)
            {
                _currentAnimationState.normalizedTime = normalizedTime;
            }

            // While paused, the stored pause time also moves, so the progress UpdateClipTime
            // reports follows the new position. For example, 0.5 on a 4 s clip stores 2 s.
            if (_isPlayerPaused && _currentPlayingAnimationClip != null)
            {
                _lastPauseTime = normalizedTime * _currentPlayingAnimationClip.length;
            }
        }

        public void SetSelectedClip(AnimationClip animationClip)
        {
            StopPlaying();

            var index = AnimationClips.IndexOf(animationClip);
            // The chosen clip is left stopped at time 0, without autoplay.
            SetAndPlayIndexClip(index, false);
        }

        //-------------BUTTONS_STARTS---------------
        public void PressButton_Play()
        {
            StartPlaying();
        }

        public void PressButton_Pause()
        {
            PausePlaying();
        }

        public void PressButton_Stop()
        {
            StopPlaying();
        }

        public void PressButton_PlayNext()
        {
            PlayNext();
        }

        public void PressButton_PlayPrevious()
        {
            PlayPrevious();
        }

        // Called from Prefab via Editor
        private void On_RPC_StartPlaying()
        {
            StartPlaying();
        }

        // Called from Prefab via Editor
        private void On_RPC_PausePlaying()
        {
            PausePlaying();
        }

        // Called from Prefab via Editor
        private void On_RPC_StopPlaying()
        {
            StopPlaying();
        }

        // Called from Prefab via Editor
        private void On_RPC_PlayNext()
        {
            PlayNext();
        }

        // Called from Prefab via Editor
        private void On_RPC_PlayPrevious()
        {
            PlayPrevious();
        }

        /// <summary>
        /// Inspector value applied by TestSetClipTime.
        /// </summary>
        [Range(0f, 1f)]
        public float TestClipTime = default;
        private void TestSetClipTime()
        {
            SetClipTime(TestClipTime);
        }

        private void TestSetReplayMode()
        {
            SetReplayMode(TestReplayMode);
        }
    }
}
