/*
 * Hosts a video player in a popup menu. It connects volume, the play/pause buttons and clicks on
 * the body to the player, and keeps the buttons in step with the player's stream-state events.
 * While bound, a cancellable loop copies the player's texture into the menu every ten frames once
 * playback has a texture. The loop restarts on each state change and ends on Unbind, which also
 * stops the stream.
 */
using System; 
using System.Threading;
using _Absorber.AppUI.Builder.Elements.PopupMenus;
using _Absorber.AppUI.Utility;
using _Absorber.Infrastructure.Utility.VideoStream.Abstract;
using Cysharp.Threading.Tasks;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Controllers.Popup.MenuPopup
{
	public class VideoWindowMenuController : Ulink.Runtime.IUlinkController
	{
	
		private VideoWindowMenuElement         _menu;
		
		private readonly IUIVideoPlayer _player;
		private readonly bool           _isLivePlayback;
		
		private CancellationTokenSource _bindCts;
		private CancellationTokenSource _textureCts;
		/// <summary>
		/// Default title, also restored when SetMenuName receives null. Bind applies it, so a name
		/// set before the element exists still shows.
		/// </summary>
		private string _headerName = "Device Video";

		public bool RuntimeOnly { get; }

		public VideoWindowMenuController(IUIVideoPlayer videoPlayer, bool livePlayback = true)
		{
			_player = videoPlayer;
			_isLivePlayback = livePlayback;
		}
		
		public void OnSerialize(VisualElement element)
		{
			_menu = element.Q<VideoWindowMenuElement>();
			if (_menu == null) throw new MissingVisualElement("VideoWindowMenuElement"); 
		}
		
		public void Bind()
		{
			_menu.Footer.VolumeSlider.RegisterValueChangedCallback(OnVolumeChanged);
			_bindCts = new();
			AwaitValidTexture(_bindCts.Token);
			_menu.Header.Label.text = _headerName;
			_player.AudioVolume = _menu.Footer.VolumeSlider.value;
			_player.AudioMute = _menu.Footer.VolumeSlider.value <= 0;
			_menu.Footer.SetPlayState(_player.IsPlaying);
			_menu.SetVideoPlayStatus(true);
			_menu.Footer.OnPlayPause += OnPlayPausePressed;
			_menu.Body.RegisterCallback<MouseDownEvent>(TogglePlayPause);
			_player.OnStreamStateChange += OnStreamStateChanged;
			
			
			// The progress bar is enabled only when playback is not live.
			_menu.Footer.SetProgressBarEnabled(!_isLivePlayback);
		}
		public void Unbind()
		{
			// Cancelling the bind source also cancels the linked texture loop. Setting _bindCts to
			// null makes later stream-state events return early.
			_bindCts?.Cancel();
			_textureCts?.Cancel();
			_textureCts?.Dispose();
			_bindCts = null;
			_textureCts = null;
			_player.StopStream();
			_player.OnStreamStateChange -= OnStreamStateChanged;
			_menu.Footer.VolumeSlider.UnregisterValueChangedCallback(OnVolumeChanged);
			_menu.Footer.OnPlayPause -= OnPlayPausePressed;
			_menu.Body.UnregisterCallback<MouseDownEvent>(TogglePlayPause);
		}

		private void TogglePlayPause(MouseDownEvent evt)
		{
			OnPlayPausePressed(!_player.IsPlaying);
			evt.StopImmediatePropagation();
		}

		private void OnPlayPausePressed(bool value)
		{
			if (value)
			{
				_player.PlayStream();
			}
			else
			{
				_player.PauseStream();
			}
			// The buttons follow the player's IsPlaying after the call, not the requested value.
			SyncPlayButtons(_player.IsPlaying);
		}

		private void OnStreamStateChanged(IVideoStreamPlayer.StreamStates state)
		{
			if (_bindCts == null) return;
			var actuallyPlaying = state switch
			{
				IVideoStreamPlayer.StreamStates.Playing => true ,
				IVideoStreamPlayer.StreamStates.Stopped => false ,
				IVideoStreamPlayer.StreamStates.Paused  => false ,
				_                                       => throw new ArgumentOutOfRangeException(nameof(state) , state , null)
			};

			AwaitValidTexture(_bindCts.Token);
			
			SyncPlayButtons(actuallyPlaying);
		}

		private void SyncPlayButtons(bool isPlaying)
		{
			_menu.Footer.SetPlayState(isPlaying);
			_menu.SetVideoPlayStatus(isPlaying);
		}
		
		
		private void AwaitValidTexture(CancellationToken token)
		{
			// Cancels any earlier loop before starting a new one. Linking to the given token means
			// that cancelling the bind source also ends this loop.
			_textureCts?.Cancel();
			_textureCts?.Dispose();
			_textureCts = CancellationTokenSource.CreateLinkedTokenSource(token);
			AwaitValidTextureAsync(_textureCts.Token).Forget();
		} 
		
		private async UniTaskVoid AwaitValidTextureAsync(CancellationToken token)
		{
			// Waits, checking on each Update, until the player reports playing and exposes a
			// texture.
			await UniTask.WaitUntil(() => _player.IsPlayerPlaying && _player.VideoTexture != null , PlayerLoopTiming.Update , token).SuppressCancellationThrow();
			await UniTask.NextFrame(token);
			while (!token.IsCancellationRequested)
			{
				// Reading the texture again every ten frames picks up a new texture object if the
				// player replaces it.
				_menu.PlaceholderTexture = _player.VideoTexture;
				await UniTask.DelayFrame(10 , cancellationToken: token);
			}
		}

		public void SetMenuName(string menuName)
		{
			menuName ??= "Device Video";
			_headerName = menuName;
			
			if(_menu != null) _menu.Header.Label.text = _headerName;
		}

		public void PlayStream()
		{
			_player.PlayStream();
		}

		public void StopStream()
		{
			_player.StopStream();  
		}

		public void PauseStream()
		{
			_player.PauseStream(); 
		}

		private void OnVolumeChanged(ChangeEvent<float> evt)
		{
			_player.AudioVolume = evt.newValue;
			// A volume of zero or less also mutes, matching the setup in Bind.
			_player.AudioMute = evt.newValue <= 0;
		}
	}
}
