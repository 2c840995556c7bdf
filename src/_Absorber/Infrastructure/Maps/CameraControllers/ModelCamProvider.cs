/*
 * Renders a depth camera into its active texture on request. It publishes that texture as the
 * global shader texture _ModelDepthTex and hands it to CamHeightData. Renders are triggered by
 * map-update events and by a five-second loop, and both paths run OnMapUpdatedEventAsync after
 * waiting for PostLateUpdate. The component's lifetime follows destruction, not enable state:
 * Start subscribes and starts the loop, and destroyCancellationToken stops it.
 */
using System.Threading;
using _Absorber.Core.Services.Camera;
using _Absorber.Core.Singleton;
using _Absorber.Core.Testing;
using _Absorber.Infrastructure.Maps.ActiveMap;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

namespace _Absorber.Infrastructure.Maps.CameraControllers
{
	public class ModelCamProvider : MonoBehaviour
	{
		private static readonly int ModelDepthTex = Shader.PropertyToID("_ModelDepthTex");
		private static readonly UniversalRenderPipeline.SingleCameraRequest RequestData = new UniversalRenderPipeline.SingleCameraRequest();

		[SerializeField]
		private Camera depthCam;

		private CancellationTokenSource _renderSource;

		private void Start()
		{
			// The texture is bound before any render has been requested, so shaders and
			// CamHeightData have a value from the first frame.
			Shader.SetGlobalTexture(ModelDepthTex, depthCam.activeTexture);
			ActiveMap.ActiveMap.Current.OnMapUpdated += OnMapUpdatedEvent;
			depthCam.enabled = false;
			ScriptableObjectSingleton<CamHeightData>.Instance.SetModelTexture(depthCam.activeTexture);
			SlowUpdate(destroyCancellationToken).Forget();
		}

		private void OnDestroy()
		{
			// Unsubscribing is skipped when the active map is invalid, because Current is used
			// only after that check.
			if (!ActiveMap.ActiveMap.IsInvalid)
				ActiveMap.ActiveMap.Current.OnMapUpdated -= OnMapUpdatedEvent;
		}

		private void OnMapUpdatedEvent()
		{
			// Cancelling the pending render collapses repeated map updates into one render per
			// PostLateUpdate.
			_renderSource?.Cancel();
			_renderSource = CancellationTokenSource.CreateLinkedTokenSource(destroyCancellationToken);
			OnMapUpdatedEventAsync(_renderSource.Token).Forget();
		}

		private async UniTaskVoid OnMapUpdatedEventAsync(CancellationToken token)
		{
			await UniTask.Yield(PlayerLoopTiming.PostLateUpdate, token);

			if (token.IsCancellationRequested)
				return;

			if (!PlatformUtils.IsRunningHeadless)
			{
				RequestData.destination = depthCam.activeTexture;
				RenderPipeline.SubmitRenderRequest(depthCam, RequestData);
			}

			// The texture is published again after each request, keeping the shader global and
			// CamHeightData on the camera's current active texture.
			Shader.SetGlobalTexture(ModelDepthTex, depthCam.activeTexture);
			ScriptableObjectSingleton<CamHeightData>.Instance.SetModelTexture(depthCam.activeTexture);
		}

		private async UniTaskVoid SlowUpdate(CancellationToken token)
		{
			while (!token.IsCancellationRequested)
			{
				// Scaled time is used, so the refresh pauses while the time scale is zero.
				await UniTask.WaitForSeconds(5, false, PlayerLoopTiming.Update, token);

				if (token.IsCancellationRequested)
					return;

				OnMapUpdatedEventAsync(token).Forget();
			}
		}
	}
}
