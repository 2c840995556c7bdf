/*
 * Runs a video panel on Unity's VideoPlayer. Init takes the media item, turns its URL into a local
 * path, shows the file name, and wires up player events and buttons. Once the player finishes
 * preparing, frames are drawn into a RenderTexture sized to the video and fitted into the
 * RawImage. FixedUpdate reapplies the aspect ratio and either advances the progress bar or steps
 * one frame back per tick while reverse play is on. The panel switches between attached and
 * detached layouts, each with its own progress bar. Init must run before the first FixedUpdate,
 * because _videoPlayer is assigned only there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using CalriNia.VeldeLin.Definitions.UserInterface;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Video;
using UnityEngine.UI;

namespace CalriNia.ARES.Systems.MultimediaTool.VidePlayer
{
	[RequireComponent(typeof(VideoPlayer))]
	public class VideoPlayerUI : MultimediaPlayerBasePanelGUI
	{
		/// <summary>
		/// The unescaped path taken from Value.URL; it is also handed to the player as its url.
		/// </summary>
		private string _videoFilePath;

		/// <summary>
		/// Raised while the layout switches, so FixedUpdate skips progress and reverse stepping in
		/// the meantime.
		/// </summary>
		private bool _isDetachingInProgress;

		/// <summary>
		/// When true, FixedUpdate steps back one frame per tick instead of updating progress, but
		/// only while the player is playing.
		/// </summary>
		private bool _isBackwardPlaying;

		[SerializeField]
		private List<CalriNiaAction> _playButtons = new List<CalriNiaAction>();

		private VideoPlayer _videoPlayer;

		[Header("Video Player Settings"), SerializeField]
		private TMP_Text _titleText;

		[SerializeField]
		private TMP_Text _videoSpeedText;

		[SerializeField]
		private VideoAspectRatio currentVideoAspectRation;

		[SerializeField]
		private RectTransform _backgroundTransform;

		[Header("Attach Detach Settings"), SerializeField]
		private CalriNiaAction _attacheButton;

		[SerializeField]
		private CalriNiaAction _detachButton;

		[SerializeField]
		private GameObject _attachedVideoPlayer;

		[SerializeField]
		private GameObject _detachedVideoPlayer;

		[SerializeField]
		private ProgressIndicatorLoadingBarGUI _progressIndicatorBarAttached;

		[SerializeField]
		private ProgressIndicatorLoadingBarGUI _progressIndicatorBarDetached;

		[SerializeField]
		private TMP_Text _titleTextDetached;

		[SerializeField]
		private RawImage _videoPlayerRawImage;

		[SerializeField]
		private GameObject _loadingAnimation;

		/// <summary>
		/// Points at the progress bar of the layout on show. It stays null until
		/// AttachedGUIElements or DetachedGUIElements assigns it.
		/// </summary>
		private ProgressIndicatorLoadingBarGUI _progressIndicator;

		[SerializeField]
		private List<ButtonImageChangerGUI> _muteButtonsListImageChanger = new List<ButtonImageChangerGUI>();

		private bool isVideoMuted;

		private AudioSource audioSource;

		private MultimediaItemData Value { get; set; }

		private Uri _fileUri => new Uri(Value.URL);

		public bool IsLooping { get; private set; }

		public override void Init(MultimediaItemData multimediaItem)
		{
			// The AudioSource may be absent; OnMuteUnMuteClicked checks it for null before use.
			audioSource = GetComponent<AudioSource>();
			if (multimediaItem == null)
			{
				Debug.LogError("Multimedia Button Received Data Are Empty Or null");
				return;
			}
			Value = multimediaItem;
			InitItemData();
		}

		private void InitItemData()
		{
			if (_loadingAnimation != null)
			{
				_loadingAnimation.SetActive(value: true);
			}
			_videoPlayer = GetComponent<VideoPlayer>();
			_videoFilePath = Uri.UnescapeDataString(_fileUri.AbsolutePath);
			_titleText.text = Path.GetFileName(_videoFilePath);
			VideoInitConfiguration();
		}

		private void VideoInitConfiguration()
		{
			if (_loadingAnimation != null)
			{
				_loadingAnimation.SetActive(value: false);
			}
			_videoPlayer.url = _videoFilePath;
			// Frees the previous target texture, then builds one sized to the video's pixels. The
			// size is set before Create, because a created render texture cannot be resized. The
			// texture is shared by the player and the RawImage, and the image is then refitted to
			// its parent.
			_videoPlayer.prepareCompleted += delegate(VideoPlayer source)
			{
				ReleaseAndDestroy(_videoPlayer.targetTexture);
				RenderTexture renderTexture = new RenderTexture(1, 1, 0);
				renderTexture.Release();
				renderTexture.width = source.texture.width;
				renderTexture.height = source.texture.height;
				renderTexture.wrapMode = TextureWrapMode.Repeat;
				_videoPlayer.targetTexture = renderTexture;
				_videoPlayerRawImage.texture = renderTexture;
				renderTexture.Create();
				_videoPlayerRawImage.rectTransform.sizeDelta = SizeToParent(_videoPlayerRawImage);
			};
			_videoPlayer.started += OnVideoPlayerStarted;
			// IsLooping is read here only once, at init; a player that loops skips the handler's
			// pause, so looping enabled later through SetLoopingEnabled still works.
			if (!IsLooping)
			{
				_videoPlayer.loopPointReached += OnVideoPlayerEnded;
			}
			_videoPlayer.errorReceived += OnErrorReceived;
			// These listeners are added each time Init runs; OnDestroy removes them.
			foreach (CalriNiaAction playButton in _playButtons)
			{
				playButton.AddListener(OnPlayClicked);
			}
			if (_attacheButton != null)
			{
				_attacheButton.AddListener(AttachedGUIElements);
			}
			else
			{
				Debug.LogError("Missing Attache Button");
			}
			if (_detachButton != null)
			{
				_detachButton.AddListener(DetachedGUIElements);
			}
			else
			{
				Debug.LogError("Missing Detach Button");
			}
			InitUIData();
		}

		/// <summary>
		/// Runs again on every ShowPanel(true). It restores normal forward speed, seeks to one
		/// second, leaves the player paused, and returns to the attached layout.
		/// </summary>
		private void InitUIData()
		{
			ResetPlayerSpeed();
			_videoPlayer.time = 1.0;
			_videoPlayer.Play();
			_videoPlayer.Pause();
			PlayButtonUpdateImage();
			_videoPlayer.aspectRatio = currentVideoAspectRation;
			if (_videoSpeedText != null)
			{
				_videoSpeedText.gameObject.SetActive(value: false);
			}
			// Must come before ProgressBarUpdate, because it assigns _progressIndicator.
			AttachedGUIElements();
			ProgressBarUpdate();
		}

		private void FixedUpdate()
		{
			if (_videoPlayer.aspectRatio != currentVideoAspectRation)
			{
				_videoPlayer.aspectRatio = currentVideoAspectRation;
			}
			if (_videoPlayer.isPlaying && !_isDetachingInProgress)
			{
				if (_isBackwardPlaying)
				{
					BackwardVideoPlaying();
				}
				else
				{
					ProgressBarUpdate();
				}
			}
		}

		private void ProgressBarUpdate()
		{
			// Example: frame 150 of 300 gives a fill of 0.5.
			float fillAmount = (float)_videoPlayer.frame / (float)_videoPlayer.frameCount;
			_progressIndicator.ForceUpdate(fillAmount, isReset: false);
		}

		private static void ReleaseAndDestroy(RenderTexture texture)
		{
			if (texture != null)
			{
				texture.Release();
				UnityEngine.Object.Destroy(texture);
			}
		}

		/// <summary>
		/// Frees the render texture and removes the listeners. The attach and detach buttons lose
		/// all their listeners, while the play buttons lose only OnPlayClicked.
		/// </summary>
		public override void OnDestroy()
		{
			if (_videoPlayer != null)
			{
				ReleaseAndDestroy(_videoPlayer.targetTexture);
			}
			if (_attacheButton != null)
			{
				_attacheButton.RemoveAllListeners();
			}
			if (_detachButton != null)
			{
				_detachButton.RemoveAllListeners();
			}
			foreach (CalriNiaAction playButton in _playButtons)
			{
				playButton.RemoveListener(OnPlayClicked);
			}
		}

		/// <summary>
		/// At the end of a non-looping clip, the player pauses and the play buttons are refreshed.
		/// </summary>
		private void OnVideoPlayerEnded(VideoPlayer source)
		{
			if (source.isLooping)
			{
				return;
			}
			_videoPlayer.Pause();
			PlayButtonUpdateImage();
		}

		private void OnVideoPlayerStarted(VideoPlayer source)
		{
			PlayButtonUpdateImage();
		}

		private void OnErrorReceived(VideoPlayer source, string message)
		{
			Debug.LogError("VideoPlayer received error: " + message);
		}

		/// <summary>
		/// With isForceSelected, every play button shows its selected image whatever the player
		/// state; OnRestartClicked uses this right after Play.
		/// </summary>
		private void PlayButtonUpdateImage(bool isForceSelected = false)
		{
			foreach (CalriNiaAction playButton in _playButtons)
			{
				ButtonImageChangerGUI component = playButton.GetComponent<ButtonImageChangerGUI>();
				if (!(component == null))
				{
					if (isForceSelected)
					{
						playButton.GetComponent<ButtonImageChangerGUI>().OnButtonSelected(isSelected: true);
					}
					else
					{
						playButton.GetComponent<ButtonImageChangerGUI>().OnButtonSelected(_videoPlayer.isPlaying);
					}
				}
			}
		}

		/// <summary>
		/// Moves back one frame per call. Example: frames 3, 2, 1, 0, and at 0 the speed reset also
		/// turns reverse mode off.
		/// </summary>
		private void BackwardVideoPlaying()
		{
			VideoPlayer videoPlayer = _videoPlayer;
			long frame = videoPlayer.frame;
			videoPlayer.frame = frame - 1;
			if (_videoPlayer.frame <= 0 || (ulong)_videoPlayer.frame > _videoPlayer.frameCount - 1)
			{
				ResetPlayerSpeed();
			}
		}

		private void ResetPlayerSpeed()
		{
			_isBackwardPlaying = false;
			_videoPlayer.playbackSpeed = 1f;
		}

		/// <summary>
		/// Fits the texture's aspect ratio inside the parent rect, and writes the size to the
		/// image's RectTransform. Example with padding 0 and a 1600x900 parent: a 1920x1080 texture
		/// gives 1600x900; a 2000x500 texture (aspect 4) first gives 3600 wide, so it is clamped to
		/// 1600x400. Without a texture the size becomes 0x0.
		/// </summary>
		private Vector2 SizeToParent(RawImage image, float padding = 0f)
		{
			float width = 0f;
			float height = 0f;
			RectTransform componentInParent = image.GetComponentInParent<RectTransform>();
			RectTransform component = image.GetComponent<RectTransform>();
			if (image.texture != null)
			{
				if (!componentInParent)
				{
					return component.sizeDelta;
				}
				// Turns padding into a scale factor, so 0.1 becomes 0.9 of the parent.
				padding = 1f - padding;
				float aspectRatio = (float)image.texture.width / (float)image.texture.height;
				Rect rect = new Rect(0f, 0f, componentInParent.rect.width, componentInParent.rect.height);
				// Both 90 and 270 degrees satisfy this test, and for them the parent's width and
				// height are swapped.
				if (Mathf.RoundToInt(component.eulerAngles.z) % 180 == 90)
				{
					rect.size = new Vector2(rect.height, rect.width);
				}
				height = rect.height * padding;
				width = height * aspectRatio;
				if (width > rect.width * padding)
				{
					width = rect.width * padding;
					height = width / aspectRatio;
				}
			}
			component.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
			component.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
			return component.sizeDelta;
		}

		/// <summary>
		/// Only stores the flag; it reaches the player on the next play click or restart.
		/// </summary>
		public void SetLoopingEnabled(bool newState)
		{
			IsLooping = newState;
		}

		/// <summary>
		/// Notifies the linked button, if there is one, then hides the panel rather than destroying
		/// it.
		/// </summary>
		public void OnCloseClicked()
		{
			if (Value.ButtonReference != null)
			{
				Value.ButtonReference.OnCloseButtonClicked();
			}
			CloseMediaPlayer();
		}

		private void CloseMediaPlayer(bool isDelete = false)
		{
			if (isDelete)
			{
				UnityEngine.Object.Destroy(base.gameObject);
			}
			else
			{
				ShowPanel(isShow: false);
			}
		}

		public void ShowPanel(bool isShow)
		{
			base.gameObject.SetActive(isShow);
			if (isShow)
			{
				InitUIData();
			}
		}

		/// <summary>
		/// Applies the looping flag and returns to normal forward speed, then toggles between play
		/// and pause.
		/// </summary>
		private void OnPlayClicked()
		{
			_videoPlayer.isLooping = IsLooping;
			ResetPlayerSpeed();
			if (_videoPlayer.playbackSpeed != 1f)
			{
				_videoPlayer.playbackSpeed = 1f;
			}
			if (_videoPlayer.isPaused)
			{
				_videoPlayer.Play();
			}
			else
			{
				_videoPlayer.Pause();
			}
			PlayButtonUpdateImage();
			ShowSpeedText(_videoPlayer.playbackSpeed != 1f);
		}

		/// <summary>
		/// The Play and Pause pair leaves the player paused before the jump. A count of 1 uses
		/// StepForward; any other count sets the frame directly, so from frame 100, 10 gives 110
		/// and -10 gives 90.
		/// </summary>
		public void OnSkipFrameClicked(int numberOfFrameToSkip)
		{
			ResetPlayerSpeed();
			_videoPlayer.Play();
			OnPauseClicked();
			ulong currentFrame = (ulong)_videoPlayer.frame;
			if (currentFrame > _videoPlayer.frameCount - 1)
			{
				Debug.Log(currentFrame + "End of video reached" + (_videoPlayer.frameCount - 1));
				return;
			}
			if (numberOfFrameToSkip == 1)
			{
				_videoPlayer.StepForward();
			}
			else
			{
				long frame = (long)currentFrame + (long)numberOfFrameToSkip;
				_videoPlayer.frame = frame;
			}
			ShowSpeedText(_videoPlayer.playbackSpeed != 1f);
			PlayButtonUpdateImage();
			ProgressBarUpdate();
		}

		/// <summary>
		/// Forward starts a paused player and toggles between 2x and 1x. Backward resets to 1x and
		/// toggles reverse stepping, which moves only while the player is playing.
		/// </summary>
		public void OnFastForwardClicked(bool isForward)
		{
			if (!_videoPlayer.canSetPlaybackSpeed)
			{
				return;
			}
			if (isForward)
			{
				_isBackwardPlaying = false;
				if (_videoPlayer.isPaused)
				{
					_videoPlayer.Play();
					PlayButtonUpdateImage();
				}
				if (_videoPlayer.playbackSpeed == 1f)
				{
					_videoPlayer.playbackSpeed = 2f;
				}
				else
				{
					_videoPlayer.playbackSpeed = 1f;
				}
			}
			else
			{
				_videoPlayer.playbackSpeed = 1f;
				if (_isBackwardPlaying)
				{
					_isBackwardPlaying = false;
				}
				else
				{
					_isBackwardPlaying = true;
				}
			}
			ShowSpeedText(_videoPlayer.playbackSpeed != 1f);
		}

		/// <summary>
		/// Stop then Play restarts the clip from the beginning at normal speed.
		/// </summary>
		public void OnRestartClicked()
		{
			_videoPlayer.Stop();
			ResetPlayerSpeed();
			_videoPlayer.Play();
			_videoPlayer.isLooping = IsLooping;
			PlayButtonUpdateImage(isForceSelected: true);
			ShowSpeedText(_videoPlayer.playbackSpeed != 1f);
		}

		public void OnPauseClicked()
		{
			_videoPlayer.Pause();
		}

		/// <summary>
		/// Mute buttons show their selected image while sound is on.
		/// </summary>
		public void OnMuteUnMuteClicked()
		{
			isVideoMuted = !isVideoMuted;
			if (audioSource != null)
			{
				audioSource.mute = isVideoMuted;
			}
			foreach (ButtonImageChangerGUI item in _muteButtonsListImageChanger)
			{
				item.OnButtonSelected(!isVideoMuted);
			}
		}

		/// <summary>
		/// Sets the label to the speed, for example "2x", and hides it again at once unless
		/// isWaitForTimer is true.
		/// </summary>
		private void ShowSpeedText(bool isWaitForTimer, float timerDuration = 1f)
		{
			string text = _videoPlayer.playbackSpeed + "x";
			_videoSpeedText.gameObject.SetActive(value: true);
			_videoSpeedText.text = text;
			if (!isWaitForTimer)
			{
				_videoSpeedText.gameObject.SetActive(value: false);
			}
		}

		/// <summary>
		/// When run as a coroutine, hides the speed label after the given number of seconds.
		/// </summary>
		private IEnumerator ShowSpeedTextFadeInOut(float duration)
		{
			yield return new WaitForSeconds(duration);
			_videoSpeedText.gameObject.SetActive(value: false);
		}

		/// <summary>
		/// Shows the attached layout and points progress at its bar, then refreshes progress and
		/// play button images.
		/// </summary>
		private void AttachedGUIElements()
		{
			_isDetachingInProgress = true;
			_detachedVideoPlayer.SetActive(value: false);
			_attachedVideoPlayer.SetActive(value: true);
			_progressIndicator = _progressIndicatorBarAttached.GetComponent<ProgressIndicatorLoadingBarGUI>();
			ProgressBarUpdate();
			OnVideoPlayerStarted(_videoPlayer);
			_isDetachingInProgress = false;
			ModifyBackgroundTransform(isAttached: true);
			PlayButtonUpdateImage();
		}

		/// <summary>
		/// Shows the detached layout, points progress at its bar, and copies the title into the
		/// detached title text.
		/// </summary>
		private void DetachedGUIElements()
		{
			_isDetachingInProgress = true;
			if (_detachedVideoPlayer != null)
			{
				_detachedVideoPlayer.SetActive(value: true);
			}
			if (_attachedVideoPlayer != null)
			{
				_attachedVideoPlayer.SetActive(value: false);
			}
			_progressIndicator = _progressIndicatorBarDetached.GetComponent<ProgressIndicatorLoadingBarGUI>();
			ProgressBarUpdate();
			OnVideoPlayerStarted(_videoPlayer);
			_isDetachingInProgress = false;
			_titleTextDetached.text = _titleText.text;
			ModifyBackgroundTransform(isAttached: false);
		}

		/// <summary>
		/// Only checks that a background is assigned, logging an error if not.
		/// </summary>
		private void ModifyBackgroundTransform(bool isAttached)
		{
			if (_backgroundTransform == null)
			{
				Debug.LogError("Missing BackGround Object");
			}
		}

		/// <summary>
		/// Raises PositionMoved with this panel's item; the spawner forwards it to the mediator as
		/// an update.
		/// </summary>
		public void UpdatePosition()
		{
			if (this.PositionMoved != null)
			{
				this.PositionMoved(Value);
			}
		}

		/// <summary>
		/// Open and Close only toggle visibility, and Open also resets the UI through InitUIData;
		/// Delete destroys the object.
		/// </summary>
		public override void Open()
		{
			ShowPanel(isShow: true);
		}

		public override void Close()
		{
			ShowPanel(isShow: false);
		}

		public override void Delete()
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}

		public override void UpdateData()
		{
		}
	}
}
