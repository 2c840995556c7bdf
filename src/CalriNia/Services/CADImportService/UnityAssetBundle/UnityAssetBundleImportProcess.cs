/*
 * Loads a Unity asset bundle from disk and instantiates its GameObjects under a scene root,
 * reporting through the callbacks given to Initialize. StartImport reads the file bytes on a
 * worker task, OnAssetFileOpened starts an in-memory bundle creation, its completion starts an
 * asset load, and that load's completion starts AssetImportCompleted. A coroutine watches each
 * stage and raises progress within its own band: 0 to 0.3 for creation, 0.3 to 0.6 for loading,
 * 0.6 to 0.9 for layer assignment, then 1.0. The shared _canceled flag is checked at every step so
 * the chain stops after Cancel.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Definitions.GeneralImportService;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace CalriNia.Services.CADImportService.UnityAssetBundle
{
	internal class UnityAssetBundleImportProcess : ICalriNiaImportProcess
	{
		private Transform _targetSceneRoot;
		/// <summary>
		/// Set only by Cancel; the asynchronous operations keep completing after cancellation, so
		/// every handler and coroutine checks this flag.
		/// </summary>
		private bool _canceled;
		
		/// <summary>
		/// Fixed at construction and applied to each transform found under the instantiated root.
		/// </summary>
		private readonly int _layer;

		private Action<FileImportEventArgs> _importCompleteCallback;
		private Action<FileImportEventArgs> _importProgressUpdateCallback;
		private Action<FileImportEventArgs> _importFailed;
		private Action<FileImportEventArgs> _importCanceled;

		/// <summary>
		/// Raised in OnAssetFileOpened after the completion handler and progress coroutine are
		/// attached.
		/// </summary>
		public EventHandler<AssetBundleEventArgs> FinishedAssetBundleRequest;

		public FileImportEventArgs FileImportEventArgs { get; private set; }

		public void Initialize(Transform targetSceneRoot, FileImportEventArgs fileImportEventArgs,
							   Action<FileImportEventArgs> importCompletedSuccessfully,
							   Action<FileImportEventArgs> importProgressUpdated, Action<FileImportEventArgs> importFailed,
							   Action<FileImportEventArgs> importCanceled)
		{
			_targetSceneRoot = targetSceneRoot;
			FileImportEventArgs = fileImportEventArgs;
			_importCompleteCallback = importCompletedSuccessfully;
			_importProgressUpdateCallback = importProgressUpdated;
			_importFailed = importFailed;
			_importCanceled = importCanceled;
		}

		/// <summary>
		/// The other callbacks are cleared before the canceled callback runs, so the cancellation
		/// notice is the last thing the caller receives.
		/// </summary>
		public void Cancel()
		{
			_canceled = true;
			_importCompleteCallback = null;
			_importProgressUpdateCallback = null;
			_importFailed = null;
			_importCanceled(FileImportEventArgs);
			_importCanceled = null;
		}

		public void Cleanup()
		{
			_importCompleteCallback = null;
			_importProgressUpdateCallback = null;
			_importFailed = null;
			_importCanceled = null;
		}


		/// <summary>
		/// Set at the end of AssetImportCompleted; the progress coroutines check it after each
		/// yield and stop once the import has finished.
		/// </summary>
		private bool Done { get; set; }
		
		public UnityAssetBundleImportProcess(int layer)
		{
			this._layer = layer;
		}

		/// <summary>
		/// This is async void, so nothing reaches the caller. Any read or setup exception is caught
		/// below, logged and reported through the failed callback.
		/// </summary>
		public async void StartImport()
		{
			// The file read is the path without its last extension, e.g. a/b.x.y reads a/b.x; a
			// path with no dot gives -1, Substring throws inside the task, and the catch reports
			// failure.
			var lastDotIndex = this.FileImportEventArgs.File.FullSystemPath.LastIndexOf(".");

			try
			{
				OnAssetFileOpened(await Task.Run(() => File.ReadAllBytes(this.FileImportEventArgs.File.FullSystemPath.Substring(0, lastDotIndex))));
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				_importFailed?.Invoke(FileImportEventArgs);
			}
		}

		private void OnAssetFileOpened(byte[] bytearray)
		{
			if (_canceled)
				return;

			// The completed handler is attached before the progress coroutine starts, and it
			// continues the chain with the asset load.
			AssetBundleCreateRequest bundleOperation = AssetBundle.LoadFromMemoryAsync(bytearray);
			bundleOperation.completed += AssetBundleImportCompleted;
			CalnoDex.RemoteStartCoroutine(ObserveProgressCreateRequest(bundleOperation));
			var eventarg = new AssetBundleEventArgs(FileImportEventArgs.File, bundleOperation);
			// Subscribers get the create request, which can later be passed to ReloadAsset.
			FinishedAssetBundleRequest?.Invoke(this, eventarg);
		}

		private IEnumerator ObserveProgressCreateRequest(AssetBundleCreateRequest createRequest)
		{
			if (_canceled)
				yield break;

			{
				FileImportEventArgs.ImportProgress = this._progress;
				FileImportEventArgs.CurrentInternalStateIdentifier = "ParsingData";
				this._importProgressUpdateCallback?.Invoke(FileImportEventArgs);
			}

			while (!createRequest.isDone)

			{
				if (_canceled)
					yield break;

				yield return null;

				if (Done)
					yield break;

				// Creation fills the first 30%, e.g. request progress 0.5 maps to 0.15; only
				// increases are reported, so progress never goes backwards.
				float createRequestTimeSplit = createRequest.progress * 0.3f;
				if (createRequestTimeSplit > this._progress)
				{
					this._progress = createRequestTimeSplit;
					FileImportEventArgs.ImportProgress = this._progress;
					FileImportEventArgs.CurrentInternalStateIdentifier = "ParsingData";
					this._importProgressUpdateCallback?.Invoke(FileImportEventArgs);
				}
			}
		}

		private IEnumerator ObserveProgressBundleRequest(AsyncOperation bundleOperation)
		{
			if (_canceled)
				yield break;

			{
				FileImportEventArgs.CurrentInternalStateIdentifier = "CreatingAsset";
				this._importProgressUpdateCallback?.Invoke(FileImportEventArgs);
			}

			while (!bundleOperation.isDone)
			{
				if (_canceled)
					yield break;

				yield return null;

				if (Done)
					yield break;

				// Loading fills 0.3 to 0.6, e.g. progress 0.5 maps to 0.45; because _progress is
				// shared, this band continues from where creation stopped.
				float createRequestTimeSplit = bundleOperation.progress * 0.3f + 0.3f;
				if (createRequestTimeSplit > this._progress)
				{
					this._progress = createRequestTimeSplit;
					FileImportEventArgs.ImportProgress = this._progress;
					FileImportEventArgs.CurrentInternalStateIdentifier = "CreatingAsset";
					this._importProgressUpdateCallback?.Invoke(FileImportEventArgs);
				}
			}
		}

		private void AssetBundleImportCompleted(AsyncOperation bundleRequest)
		{
			if (_canceled)
				return;

			// This handler is attached to the create request, so the cast holds; all GameObject
			// assets are then loaded from the finished bundle.
			AssetBundleRequest loadOperation = ((AssetBundleCreateRequest)bundleRequest).assetBundle.LoadAllAssetsAsync<GameObject>();
			// The lambda passes the captured loadOperation rather than its own argument, giving
			// BundleRequestComplete the typed AssetBundleRequest.
			loadOperation.completed += op => BundleRequestComplete(loadOperation);
			CalnoDex.RemoteStartCoroutine(ObserveProgressBundleRequest(loadOperation));
		}

		/// <summary>
		/// Repeats the asset load and instantiation from an already created bundle, such as the one
		/// handed out by FinishedAssetBundleRequest, without reading the file again.
		/// </summary>
		public void ReloadAsset(AssetBundleCreateRequest request)
		{
			if (_canceled)
				return;

			AssetBundleRequest loadOperation = request.assetBundle.LoadAllAssetsAsync<GameObject>();
			loadOperation.completed += o => BundleRequestComplete(loadOperation);
			CalnoDex.RemoteStartCoroutine(ObserveProgressBundleRequest(loadOperation));
		}

		private void BundleRequestComplete(AssetBundleRequest asyncOperation)
		{
			if (_canceled)
				return;

			CalnoDex.RemoteStartCoroutine(AssetImportCompleted(asyncOperation));
		}

		private IEnumerator AssetImportCompleted(AssetBundleRequest request)
		{
			if (_canceled)
				yield break;

			// worldPositionStays is false, so the copy keeps its local placement relative to
			// _targetSceneRoot.
			var rootObject = Object.Instantiate(request.asset, _targetSceneRoot, false) as GameObject;
			var camsComponentsInChildren = rootObject.GetComponentsInChildren<Camera>();
			// Only the Camera components are destroyed; their GameObjects stay in the hierarchy.
			foreach (var cammy in camsComponentsInChildren)
			{
				GameObject.Destroy(cammy);
			}
			
			FileImportEventArgs.SetRootGameObjects(new[] { rootObject });

			// The last frame's duration in milliseconds is the time budget: with a 16 ms frame,
			// the loop yields a frame once it has run more than 16 ms.
			var deltaTime = Time.deltaTime * 1000;
			Stopwatch watch = new Stopwatch();
			watch.Start();

			var transforms = rootObject.GetComponentsInChildren<Transform>();


			float currentObj = 0f;
			float transformLength = transforms.Length;
			foreach (var transform in transforms)
			{
				if (_canceled)
					yield break;
				transform.gameObject.layer = _layer;

				// Layer assignment fills 0.6 to 0.9, e.g. the 5th of 10 transforms gives 0.6 +
				// 0.3*5/10 = 0.75.
				FileImportEventArgs.ImportProgress = 0.6f + 0.3f * (++currentObj) / transformLength;
				FileImportEventArgs.CurrentInternalStateIdentifier = "ModelCreatorProcessing";

				// If another completion has already set Done, this pass stops without reporting.
				if (Done)
					yield break;
				_importProgressUpdateCallback?.Invoke(FileImportEventArgs);

				if (watch.ElapsedMilliseconds > deltaTime)
				{
					watch.Restart();
					yield return null;
				}
			}

			watch.Stop();

			// Completion is reported at 1.0, and Done is set last, which ends any progress
			// coroutine still running.
			FileImportEventArgs.ImportProgress = 1.0f;
			FileImportEventArgs.CurrentInternalStateIdentifier = "Finished";
			_importCompleteCallback?.Invoke(FileImportEventArgs);
			Done = true;
		}

		/// <summary>
		/// Starts at negative infinity so the first comparison in either observer accepts the new
		/// value.
		/// </summary>
		private float _progress = float.NegativeInfinity;
	}
}
