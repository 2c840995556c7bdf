/*
 * A video player footer built in code: a progress bar sits above a row of play/pause, mute,
 * volume, live-status and maximize controls. When the user toggles play/pause or maximize, the
 * change is reported through OnPlayPause and OnMaximize. SetPlayState and SetMaximizeState update
 * the toggles without raising those events, so the player can mirror its own state without
 * feedback loops. Muting works through the volume slider: muting sets it to 0, and the last
 * non-zero volume is remembered for unmuting. Dispose removes the callbacks of the two toggles.
 */
using System;
using _Absorber.AppUI.Builder.Elements.Buttons;
using _Absorber.AppUI.Builder.Elements.Locale;
using _Absorber.AppUI.Utility.Element;
using _Absorber.AppUI.Utility.Style;
using Microsoft.Extensions.Logging;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.CompoundComponents.Footer
{
    [UxmlElement] 
    [AbsLog]
    public sealed partial class VideoPlayerFooterElement : VisualElement, IDisposable
    {
        public readonly ProgressBar ProgressBar;
        private readonly VisualElement _controls;
        private readonly IconSwapToggle _playPauseToggle;
        public readonly IconButton MuteButton; 
        public readonly Slider VolumeSlider;
        private readonly Image _liveButton;
        private readonly IconSwapToggle _maximizeToggle;

        public event Action<bool> OnPlayPause;
        public event Action<bool> OnMaximize;
        
        public VideoPlayerFooterElement()
        {
            ProgressBar = new ProgressBar()
                .AddClass(Style_Video.ProgressBar);
            _controls = new VisualElement()
                .SetName("abs-video-bottom")
                .AddClass(Style_Video.Controls);
            _playPauseToggle = new IconSwapToggle(useBackground: false)
                .SetName("abs-video-play-pause-button")
                .SetToggleClasses(Sprite_Video_Controls.Video_controlsPause,
                    Sprite_Video_Controls.Video_controlsPlay)
                .AddClass(Style_Video.PlayPause);
            
            _playPauseToggle.RegisterValueChangedCallback(OnPlayPausePressed);
            MuteButton = new IconButton()
                .SetName("abs-video-button-volume")
                .AddClass(Style_Video.Mute);
            MuteButton.clicked += ToggleMuteState;
            VolumeSlider = new LocalizedSlider()
                .AddClass(Style_Video.VolumeSlider);
            VolumeSlider.RegisterValueChangedCallback(OnVolumeChanged);
            // The slider starts at zero without notifying, so the footer begins muted; SetIcon
            // then picks the zero-volume icon and sets _isMuted.
            VolumeSlider.SetValueWithoutNotify(0f);
            SetIcon();
            
            _liveButton = new Image()
                .SetName("abs-video-live-button")
                .AddClass(Style_Icon.IconRoot)
                .AddClass(Style_Video.Live);
            _maximizeToggle = new IconSwapToggle(useBackground: false)
                .SetName("abs-video-maximize-button")
                .SetToggleClasses(Sprite_Video_Controls.Video_controlsShrink,
                    Sprite_Video_Controls.Video_controlsExpand)
                .AddClass(Style_Video.Maximize);
            
            _maximizeToggle.RegisterValueChangedCallback(OnMaximizePressed);
            _controls.AddChildren(_playPauseToggle, MuteButton, VolumeSlider, _liveButton, _maximizeToggle);
            
            this.AddClass(Style_Popup.PopupFooter);
            
            
            this.AddChildren(ProgressBar,
                _controls);
        }
        
        public void SetMaximizeState(bool isMaximized)
        {
            _maximizeToggle.SetValueWithoutNotify(isMaximized);
        }
        
        public void SetPlayState(bool isPlaying)
        {
            _playPauseToggle.SetValueWithoutNotify(isPlaying);
            // Remove the previous status class before adding the new one, so the image carries
            // only one live or offline class at a time.
            if(_liveButtonStyle != null)
                _liveButton.RemoveClass(_liveButtonStyle);
            _liveButtonStyle = isPlaying ? Sprite_Video_Status.Video_statusLive : Sprite_Video_Status.Video_statusOffline;
            _liveButton.AddClass(_liveButtonStyle);
        }

        public void SetProgressBarEnabled(bool state)
        {
            ProgressBar.SetEnabled(state);
            // The bar is hidden as well as disabled, so it takes no layout space when turned off.
            ProgressBar.Display(state ? DisplayStyle.Flex : DisplayStyle.None);
        }
        
        /// <summary>
        /// This is the volume restored on unmute; it starts at full.
        /// </summary>
        private float _storedVolume = 1f;
        private StyleEntry _liveButtonStyle;

        private bool _isMuted = true;

        private void ToggleMuteState()
        {
            // Setting the value with notification fires OnVolumeChanged, which updates the icon
            // and _isMuted. For example, at 0.5 muting stores 0.5 and sets 0, and unmuting
            // restores 0.5.
            if (_isMuted)
            {
                VolumeSlider.value = _storedVolume;
            }
            else
            {
                _storedVolume = VolumeSlider.value;
                VolumeSlider.value = 0;
            }
        }

        private void OnVolumeChanged(ChangeEvent<float> evt)
        {
            SetIcon();
            // Only non-zero volumes are remembered, so dragging the slider to zero keeps the last
            // audible level for unmuting.
            if (evt.newValue > 0)
            {
                _storedVolume = evt.newValue;
            }
        }

        private void OnPlayPausePressed(ChangeEvent<bool> isPlaying)
        {
            OnPlayPause?.Invoke(isPlaying.newValue);
        }

        private void OnMaximizePressed(ChangeEvent<bool> maximized)
        {
            OnMaximize?.Invoke(maximized.newValue);
        }
        

        private void SetIcon()
        {
            // The icon buckets are: 0 or below is muted, (0, 0.33] is low, (0.33, 0.66] is middle,
            // and above 0.66 is high. For example, 0.5 picks the middle icon.
            MuteButton.SetIconImageClass(VolumeSlider.value switch { <= 0.33f and > 0f => Sprite_Volume.Volume133, <= 0.66f and > 0.33f => Sprite_Volume.Volume3466, <= 0f => Sprite_Volume.Volume0, _ => Sprite_Volume.Volume67100 });
            _isMuted = VolumeSlider.value <= 0;
        }

        public void Dispose()
        {
            _playPauseToggle.UnregisterValueChangedCallback(OnPlayPausePressed);
            _maximizeToggle.UnregisterValueChangedCallback(OnMaximizePressed);
        }
    }
}
