/*
 * Drives a full-screen CanvasGroup overlay, where true means the overlay is opaque and the screen
 * is hidden. In Viewer mode the overlay starts opaque and stays so until a FadeScreen command
 * clears it. Otherwise it starts transparent. Commands are listened to only once the scene is
 * ready. After the active map loads, non-Viewer mode forces the overlay off again, which overrides
 * any command received in between.
 */
using _Absorber.Core.Config;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using _Absorber.Infrastructure.Managers.Scenes;
using Cysharp.Threading.Tasks;
using static Doozy.Runtime.Signals.StreamId;
using Plugins.Doozy.Runtime.SignalUtility;
using UnityEngine;

namespace _Absorber.Infrastructure.Utility
{
	public class ScreenFade : MonoBehaviour
	{
		[SerializeField] private CanvasGroup fadeGroup;

		private SignalProcessor<CommandStream, bool> _fadeInCommand;

		private async void Start()
		{
			var screenHidden = ApplicationSettingsManager.Instance.ApplicationMode.HasFlag(ApplicationMode.Viewer);
			FadeScreen(screenHidden);

			// Cancelling through destroyCancellationToken ends this wait when the object is
			// destroyed, and the steps after it do not run.
			await UniTask.WaitUntil(() => SceneTransitionManager.Instance.IsSceneReady(), cancellationToken: destroyCancellationToken);

			_fadeInCommand = new SignalProcessor<CommandStream, bool>(CommandStream.FadeScreen);
			_fadeInCommand.DataReceived += FadeScreen;

			await UniTask.WaitUntil(() => ActiveMap.IsValidAndLoaded, cancellationToken: destroyCancellationToken);

			if (!screenHidden)
			{
				FadeScreen(false);
			}
		}

		private void OnDestroy()
		{
			// The object can be destroyed before Start reaches the subscription, and then the
			// processor is still null.
			if (_fadeInCommand != null)
			{
				_fadeInCommand.DataReceived -= FadeScreen;
			}
		}

		private void FadeScreen(bool screenHidden)
		{
			SetCanvasAlpha(screenHidden ? 1.0f : 0.0f);
		}

		private void SetCanvasAlpha(float alpha)
		{
			if (fadeGroup == null) return;
			fadeGroup.alpha = alpha;
			// Only 0 and 1 arrive here, so the overlay object is active exactly while it is
			// opaque.
			fadeGroup.gameObject.SetActive(alpha > 0.0f);
		}
	}
}
