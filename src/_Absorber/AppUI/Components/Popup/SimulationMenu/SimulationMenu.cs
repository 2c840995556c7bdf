/*
 * Builds play/pause, stop and refresh icon buttons and exposes each click as a parameterless
 * event. The play/pause button's look is held in _playPauseClass, which starts on the Play style
 * entry.
 */
using _Absorber.AppUI.Builder.Elements.Buttons;
using _Absorber.AppUI.Utility;
using _Absorber.AppUI.Utility.Element;
using System;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Components.Popup.SimulationMenu {
    public class SimulationMenu : VisualElement {
        #region Fields
        private readonly IconButton _playPauseButton;
        private readonly IconButton _stopButton;
        private readonly IconButton _refreshButton;
        private readonly StyleEntryProperty _playPauseClass;
        #endregion
        #region Events
        public event Action OnPlayPauseClicked;
        public event Action OnStopClicked;
        public event Action OnRefreshClicked;
        #endregion

        #region Constructors
        public SimulationMenu() {
            this.AddClass(Style_SimulationMenu.SimulationMenuRoot).AddChildren(
                _playPauseButton = new(),
                _stopButton = new IconButton().AddClass(Style_SimulationMenu.Stop),
                _refreshButton = new IconButton().AddClass(Style_SimulationMenu.Refresh)
            );

            _playPauseClass = new(_playPauseButton) { StyleEntry = Style_SimulationMenu.Play };
            // Clicking only raises the event; the button's style is left as it is.
            _playPauseButton.clicked += () => OnPlayPauseClicked?.Invoke();
            _stopButton.clicked += () => OnStopClicked?.Invoke();
            _refreshButton.clicked += () => OnRefreshClicked?.Invoke();
        }

        #endregion

        #region API
        /// <summary>
        /// This is the only place the play/pause style changes, so callers set it after the play
        /// state changes: true gives Pause, false gives Play.
        /// </summary>
        public void SetPlayStatus(bool isPlaying) {
            _playPauseClass.StyleEntry = isPlaying ? Style_SimulationMenu.Pause : Style_SimulationMenu.Play;
        }
        #endregion
    }
}
