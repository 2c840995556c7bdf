/*
 * Keeps the shared CamHeightData asset in step with a depth camera that renders only on request.
 * Awake clears the data and OnEnable initialises it with the camera and the active map's job data.
 * Renders are triggered by map-update events and by a five-second loop. Each render waits for
 * PostLateUpdate and submits a single-camera request unless running headless. It then passes the
 * camera's matrices, clip depth and orthographic size to CamHeightData and asks it for a late
 * update. OnDisable unsubscribes and cancels both the loop and any pending render.
 */
using System;
using System.Threading;
using _Absorber.Core.Services.Camera;
using _Absorber.Core.Singleton;
using _Absorber.Core.Testing;
using _Absorber.Core.Utility;
using _Absorber.Infrastructure.Maps.ActiveMap;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.TestTools;

namespace _Absorber.Infrastructure.Maps.CameraControllers
{
	public class CamHeightPositioningStrategyProvider : MonoBehaviour
	{
		/// <summary>
		/// One static request object is shared by every instance, and its destination is
		/// overwritten just before each submission.
		/// </summary>
		private static readonly UniversalRenderPipeline.SingleCameraRequest RequestData = new UniversalRenderPipeline.SingleCameraRequest();

		[SerializeField]
		private Camera depthCam;

		private float _camSize;
		private Matrix4x4 _worldToLocalMatrix;
		private CancellationTokenSource _slowUpdateToken;
		private CancellationTokenSource _renderSource;

		private void Awake()
		{
			var camHeightData = ScriptableObjectSingleton<CamHeightData>.Instance;
			camHeightData.Dispose();
		}

		private void OnEnable()
		{
			var camHeightData = ScriptableObjectSingleton<CamHeightData>.Instance;
			camHeightData.InitProviderCam(depthCam, ActiveMap.ActiveMap.GetMapJobData());

			ActiveMap.ActiveMap.Current.OnMapUpdated += OnMapUpdatedEvent;
			// Disabling the camera stops it from rendering every frame, so it renders only through
			// the explicit requests in TakeCamRenderAsync.
			depthCam.enabled = false;

			// The linked source is cancelled by OnDisable or by destruction, whichever comes
			// first, which ends the SlowUpdate loop.
			_slowUpdateToken = CancellationTokenSource.CreateLinkedTokenSource(destroyCancellationToken);
			SlowUpdate(_slowUpdateToken.Token)
				.Forget();
		}

		private void OnMapUpdatedEvent()
		{
			// Cancelling the previous source means several map updates in one frame lead to a
			// single render at the next PostLateUpdate.
			_renderSource?.Cancel();
			_renderSource = CancellationTokenSource.CreateLinkedTokenSource(destroyCancellationToken);
			TakeCamRenderAsync(_renderSource.Token).Forget();
		}

		private void OnDisable()
		{
			ActiveMap.ActiveMap.Current.OnMapUpdated -= OnMapUpdatedEvent;

			_slowUpdateToken?.Cancel();
			_renderSource?.Cancel();
		}

		[ExcludeFromCoverage]
		public void FlushCamHeightData()
		{
			var camHeightData = ScriptableObjectSingleton<CamHeightData>.Instance;
			camHeightData.Dispose();
			camHeightData.InitProviderCam(depthCam, ActiveMap.ActiveMap.GetMapJobData());
		}

		private async UniTaskVoid TakeCamRenderAsync(CancellationToken token)
		{
			// Waiting for PostLateUpdate reads the camera transform after this frame's updates
			// have moved it.
			await UniTask.Yield(PlayerLoopTiming.PostLateUpdate, token);

			if (token.IsCancellationRequested)
				return;

			_worldToLocalMatrix = depthCam.transform.worldToLocalMatrix;
			var localToWorld = depthCam.transform.localToWorldMatrix;
			var camDepth = depthCam.farClipPlane - depthCam.nearClipPlane;
			_camSize = depthCam.orthographicSize;

			if (!PlatformUtils.IsRunningHeadless)
			{
				RequestData.destination = depthCam.activeTexture;
				RenderPipeline.SubmitRenderRequest(depthCam, RequestData);
			}

			var camHeightData = ScriptableObjectSingleton<CamHeightData>.Instance;

			camHeightData.UpdateProviderSettings(_worldToLocalMatrix, localToWorld, camDepth, _camSize);
			camHeightData.PerformRequestLateUpdate(ActiveMap.ActiveMap.GetMapJobData());
		}

		private async UniTaskVoid SlowUpdate(CancellationToken token)
		{
			while (!token.IsCancellationRequested)
			{
				// With ignoreTimeScale false, the five seconds are scaled time, so a time scale of
				// zero stalls the loop.
				await UniTask.WaitForSeconds(5, false, PlayerLoopTiming.Update, token);

				if (token.IsCancellationRequested)
					return;

				// This render uses the loop's token rather than _renderSource, so a later map
				// update does not cancel it.
				TakeCamRenderAsync(token).Forget();
			}
		}
	}
}
