/*
 * Watches the MRTK input playback service and raises PlaybackStateChange when its playing state
 * flips, passing the path of the animation set through SetAnimationFilePath. Loading an animation
 * also picks a hand color, keyed by the file name, through the panel mediator. The service is
 * looked up on first enable, and its current state is recorded so the first frame does not report
 * a change.
 */
using Cysharp.Threading.Tasks;
using CalriNia.ARES.Systems.HandToolVisualizer;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using System;
using UnityEngine;
using UtilityBox;
using Zenject;

namespace CalriNia.ARES.Systems.Tools.HandCapture
{
    public class HandposePlayback : MonoBehaviour
    {
        public Action<bool, string> PlaybackStateChange;
        public string PlayingAnimationFilePath { get; private set; } = string.Empty;
        [Inject] private MeshCollisionVisualMediator _meshCollisionVisualMediator = default;
        [Inject] private HandCapturePanelGUIMediator _handCapturePanelGUIMediator = default;

        private IMixedRealityInputPlaybackService _playbackService;
        private bool _isPlaying;
        private bool _isPlayingOldState;


        private void OnEnable()
        {
            if (_playbackService == null)
            {
                _playbackService = CoreServices.GetInputSystemDataProvider<IMixedRealityInputPlaybackService>();
            }

            PlaybackStateChange += HandposePlayback_PlaybackStateChange;

            // Baseline for change detection in Update.
            _isPlayingOldState = _playbackService.IsPlaying;
        }

        private void OnDisable()
        {
            PlaybackStateChange -= HandposePlayback_PlaybackStateChange;
            ResetHandColor();
        }

        public void SetAnimationFilePath(string path)
        {
            PlayingAnimationFilePath = path;
        }


        private void Update()
        {
            if (_playbackService.IsPlaying != _isPlayingOldState)
            {
                // Fires only on a change. When playback stops, the path is cleared after the
                // event, so listeners still receive it.
                PlaybackStateChange?.Invoke(_playbackService.IsPlaying, PlayingAnimationFilePath);

                if (_playbackService.IsPlaying == false)
                {
                    PlayingAnimationFilePath = string.Empty;
                }

                _isPlayingOldState = _playbackService.IsPlaying;
            }
        }

        private void HandposePlayback_PlaybackStateChange(bool isPlaying, string filePath)
        {
            // Mirror of the service state, used by Stop.
            _isPlaying = isPlaying;

            if (isPlaying == false)
            {
                ResetHandColor();
            }
        }

        public void ResetHandColor()
        {
        }

        public async UniTask LoadAnimationAsync(string fullFilePath)
        {
            // Moves to the main thread before calling the service.
            await UniTask.SwitchToMainThread();

            if (await _playbackService.LoadInputAnimationAsync(fullFilePath))
            {
                // Only runs after a successful load; the file name is the key for the hand color.
                string handType =
                    FileIOUtil.GetFileNameFromPath(fullFilePath);
                var handColor = _handCapturePanelGUIMediator.GetHandAnimationColor(handType);
                _handCapturePanelGUIMediator.CurrentAnimatedHandColor = handColor;
            }
        }

        public void Play()
        {
            _playbackService.Play();
        }

        public void Stop()
        {
            // Stops only if this component has seen playback start.
            if (_isPlaying)
            {
                _playbackService.Stop();
            }
        }
    }
}
