/*
 * Shows a resizable video window driven by two MapLocatables signals and by public pause and
 * resume calls. VideoData with a play state loads the stream into the serialized player, stores
 * the owner's name and network id, and plays if a window exists. A stop from the stored owner
 * closes the window. CloseVideoPlayerSignal either opens a window and plays, or stops and closes.
 * Each window pairs a new element and controller around the same player, and CloseVideoWindow
 * unwires, disposes and resets them.
 */
using _Absorber.AppUI.Builder.Elements.PopupMenus;
using _Absorber.AppUI.ContextOption;
using _Absorber.AppUI.Controllers.Popup.MenuPopup;
using _Absorber.AppUI.Utility.Style;
using _Absorber.AppUI.Views;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network;
using _Absorber.Core.Popup;
using _Absorber.Core.Popup.Abstract;
using _Absorber.Core.Utility.EditorUtilities.SerializeInterface;
using _Absorber.Infrastructure.Utility.VideoStream.Abstract;
using _Absorber.Infrastructure.Utility.VideoStream.Impl;
using Doozy.Runtime.Signals;
using Microsoft.Extensions.Logging;
using Plugins.Doozy.Runtime.SignalUtility;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.UIBuilder.Popups {
    [AbsLog]
    public partial class UiVideoStreamerMenuBuilder : MonoBehaviour {

[SerializeField]
private InterfaceReference<IUIVideoPlayer> player;
        /// <summary>
        /// Starts at 0 and is replaced on each play message; only a stop that carries the same id
        /// closes the window. For example, play from id 7 stores 7, a stop from 3 is ignored, and a
        /// stop from 7 closes.
        /// </summary>
        private ulong _ownerNetId;

        private readonly SignalProcessor<StreamId.MapLocatables, VideoStreamNetworkController.VideoStreamSignalData> _videoDataSignal = 
            new SignalProcessor<StreamId.MapLocatables, VideoStreamNetworkController.VideoStreamSignalData>(StreamId.MapLocatables.VideoData);
        private readonly SignalProcessor<StreamId.MapLocatables, bool> _closeSignal = 
            new SignalProcessor<StreamId.MapLocatables, bool>(StreamId.MapLocatables.CloseVideoPlayerSignalSignal);
        
        private bool _isMenuOpen;
        private ResizableElementPopup _currentPopup;
        private VideoWindowMenuElement _menuVisuals;
        private VideoWindowMenuController _menuController;
        private string _menuName;

        /// <summary>
        /// Handlers are attached in Awake and removed in OnDestroy, so they stay subscribed for the
        /// object's lifetime.
        /// </summary>
        private void Awake() {
            _videoDataSignal.DataReceived += OnVideoData;
            _closeSignal.DataReceived += OnCloseOpenData;
        }

        private void OnDestroy() {
            _videoDataSignal.DataReceived -= OnVideoData;
            _closeSignal.DataReceived -= OnCloseOpenData;
        }

        /// <summary>
        /// True recreates the window, closing any open one first, and then plays. False stops
        /// before closing, so playback halts while the controller still exists.
        /// </summary>
        private void OnCloseOpenData(bool state) {
            Logger.Debug(this, $"Requesting video streamer change state to: {state}");
            if (state) {
                CreateVideoWindow();
                _menuController?.PlayStream();
            }
            else {
                _menuController?.StopStream();
                CloseVideoWindow();
            }
            
        }

        public void UnpauseStream() {
            _menuController?.PlayStream();
        }

        public void PauseStream() {
            _menuController?.PauseStream();
        }

        private void OnVideoData(VideoStreamNetworkController.VideoStreamSignalData data) {
            Logger.Debug(this, $"VideoStreamer received: PlayState: {data.PlayState} for {data.StreamInfo.VideoStreamUri}");
            if (data.PlayState) {
                player.Value.SetStreamInformation(data.StreamInfo, false);
                // Kept in a field so that a window created later gets this name in
                // CreateVideoWindow.
                _menuName = data.OwnerName;
                _menuController?.SetMenuName(_menuName);
                _menuController?.PlayStream();
                _ownerNetId = data.OwnerNetworkId;
            }
            else if (data.OwnerNetworkId == _ownerNetId) {
                OnCloseOpenData(false);
            }
        }
        
        private void CreateVideoWindow() {
            if (_isMenuOpen) {
                CloseVideoWindow();
            }
            _isMenuOpen = true;
            _menuVisuals = new VideoWindowMenuElement();
            // Every window's controller wraps the same serialized player, so stream information
            // set before the window opens is already on it.
            _menuController = new VideoWindowMenuController(player.Value, true);
            _menuVisuals.Header.OnCloseButtonClicked += OnPopupInitiatedClose;
            _menuController.SetMenuName(_menuName);
            var popup = new ResizableElementPopup(_menuVisuals, _menuController, true);
            popup.SetMessageType(PopupMessageType.None)
                .SetPosition(PopupPosition.Center);
            // Starts at 600 by 463, with minimum sizes of 500 by 318.
            popup.VisualElement?.Height(463).Width(600).MinHeight(318).MinWidth(500).AlignSelf(Align.Center);
            // Maximize is linked both ways between the element and the popup; CloseVideoWindow
            // removes both links before the pair is dropped.
            _menuVisuals.MaximizeButtonPressed += popup.SetMaximized;
            popup.MaximizedStateChanged += _menuVisuals.SetMaximizedState;
            _currentPopup = popup;
            _currentPopup.ClosePopup += CloseVideoWindow;
            _currentPopup.Show();
        }

        /// <summary>
        /// A close from the window header also clears the context option's CurrentStreamOwner,
        /// which a close driven by a signal leaves alone.
        /// </summary>
        private void OnPopupInitiatedClose() {
            OnCloseOpenData(false);
            OpenVideoPlayerMapLocatableContextOption.CurrentStreamOwner = null;
        }

        private void CloseVideoWindow() {
            if (_menuVisuals is not null && _currentPopup is not null) {
                _menuVisuals.MaximizeButtonPressed -= _currentPopup.SetMaximized;
                _currentPopup.MaximizedStateChanged -= _menuVisuals.SetMaximizedState;
            }
            // The element and the popup are disposed before the popup is closed and the references
            // are cleared.
            _menuVisuals?.Dispose();
            _currentPopup?.Dispose();
            _currentPopup?.Close();
            _currentPopup = null;
            _isMenuOpen = false;
            _menuController?.Unbind();
            _menuController = null;
            _menuVisuals = null;
            // With the name cleared, a window opened before new play data receives a null menu
            // name.
            _menuName = null;
        }
    }
}
