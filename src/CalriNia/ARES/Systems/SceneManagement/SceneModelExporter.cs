/*
 * Exports the current scene's models to one file and may upload it. Initialize must run first to
 * create the exporter. The export collects the first root of each local scene file plus the hand
 * capture root and makes sure the Export folder exists. It then picks a free file name, writes the
 * file, and uploads it to an S3 bucket when CalnoDex.IsarUsage is None. The state handler moves
 * from BeforeStart to Pending and then to Succeeded or Failed; on failure the pending panel is
 * hidden and the exception is rethrown.
 */
using Cysharp.Threading.Tasks;
using CalriNia.Ares.CadExchangerIntegration;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.Services.AWSService;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System.Linq;
using Zenject;
using CalriNia.VeldeLin.Definitions.Serialization;


namespace CalriNia.ARES.Systems.SceneManagement 
{
	public class SceneModelExporter
	{
		private EvdarexExporter _evdarexExport;

		private SceneExporter _sceneExporter;

		[Inject]
		public SceneObjectRegistry _sceneObjectRegistry;

		private string _exportSceneTargetSaveFolder => Path.Combine(_sceneExporter.Objects3dFolder, "Export");

		private VeldeLin.Core.Services.IVeldeLinWorldService _appWorldService => CalnoDex.AppWorldService;
		private SceneExportStateHandler _stateHandler => _sceneExporter.StateHandler;

		   
		public SceneModelExporter(SceneExporter sceneExporter)
		{
			_sceneExporter = sceneExporter;
		}

		/// <summary>
		/// When the exporter constructor throws, the error is logged and _evdarexExport stays null,
		/// so a later export throws at ExportModelAsync and goes through the Failed path.
		/// </summary>
		public void Initialize()
		{
			try
			{
				_evdarexExport = new EvdarexExporter();
			}
			catch (Exception e)
			{
				Debug.LogError("Error : Evdarex Licences Expired");
			}
		}


		public async UniTask ExportSceneAsModelAsync(SceneViewManager sceneViewManager)
		{
			var elementController = sceneViewManager.GuiElementController;
			_stateHandler.UpdateModelExportState(SceneSavingState.BeforeStart);
			// One frame passes after BeforeStart is set and before objects are gathered.
			await UniTask.NextFrame();
			try
			 {
				List<GameObject> gameObjectBuffer = new List<GameObject>();

				 foreach (SceneFileInfo item in sceneViewManager.SceneManagementMediator.GetLocalSceneFiles())
				 {
					 // Only the first root of each local file is exported, so RootGameObjects must
					 // be non-empty for every local scene file.
					 GameObject localObject = item.LocalModelData.ImportArgs.RootGameObjects[0];
					 if(localObject !=null)
					 {
						 gameObjectBuffer.Add(localObject);
					 }
				 }

				 gameObjectBuffer.Add(_appWorldService.HandCaptureRoot);
				 // Drops nulls, including a missing hand capture root.
				 GameObject[] sceneRootGameObject = gameObjectBuffer.Where(item => item != null).ToArray();

				await CreateExportSceneFolder();
				_stateHandler.UpdateModelCopyState(SceneSavingState.Pending);
				_stateHandler.UpdateModelExportState(SceneSavingState.Pending);
				_stateHandler.UpdateSceneExportState(SceneSavingState.Pending);

				string sceneFileName = sceneViewManager.SceneName;
				// Asterisks are stripped from the scene name, so "Plant*" becomes "Plant" before
				// the file is named.
				sceneFileName = sceneFileName.Replace("*", string.Empty);


				string filePath = await GetIncrementedPathAsync(sceneFileName, sceneViewManager.ExportExtension,
				_exportSceneTargetSaveFolder);
				await _evdarexExport.ExportModelAsync(sceneRootGameObject, sceneFileName, filePath);
				if (CalnoDex.IsarUsage == CalnoDex.IsarUsageType.None)
				{
					// The file is read back from disk and uploaded only when IsarUsage is None.
					byte[] fileBuffer = await File.ReadAllBytesAsync(filePath);
					string fileName=sceneFileName + sceneViewManager.ExportExtension;
					await UploadFilesToS3BucketAsync("AR3S_export", fileName, fileBuffer);
					// The upload ends on the thread pool, so control returns to the main thread
					// before the GUI is touched.
					await UniTask.SwitchToMainThread();
				}
				elementController.SetExportPendingPanelActive(false);
				_stateHandler.UpdateModelExportState(SceneSavingState.Succeeded);
			}
			catch (Exception)
			{
				// The handler may run on the thread pool, so it switches back before hiding the
				// panel; the exception is rethrown to the caller.
				await UniTask.SwitchToMainThread();
				elementController.SetExportPendingPanelActive(false);
				_stateHandler.UpdateModelExportState(SceneSavingState.Failed);
				throw;
			}
		}

		private async UniTask UploadFilesToS3BucketAsync(string folder, string file, byte[] data)
		{
			await UniTask.Yield();
			await UniTask.SwitchToTaskPool();

			var bucketCredentials = new BucketCredentials();
			var cloudHandler = new CloudHandler();
			await cloudHandler.LoadCloudConfigurationAsync();
			await cloudHandler.GetAwsBucketCredentialsAsync(bucketCredentials);
			// The configuration and credentials are fetched before this check, so they are loaded
			// even when null or empty data then skips the upload.
			if (data == null || data.Length == 0)
			{
				return;
			}
			var memoryStream = new MemoryStream(data);
			try
			{
				var s3Client = new Amazon.S3.AmazonS3Client(Amazon.RegionEndpoint.USEast1);
				var bucketName = bucketCredentials.BucketName;
				

				using var transferUtility = new Amazon.S3.Transfer.TransferUtility(s3Client);

				// With folder "AR3S_export" and file "Plant.x", the object key becomes
				// "AR3S_export/Plant.x", stored with a private ACL.
				var uploadRequest = new Amazon.S3.Transfer.TransferUtilityUploadRequest
				{
					BucketName = bucketName,
					InputStream = memoryStream,
					StorageClass = Amazon.S3.S3StorageClass.Standard,
					Key = folder+"/"+file,
					CannedACL = Amazon.S3.S3CannedACL.Private
				};
				await transferUtility.UploadAsync(uploadRequest);
			}
			finally
			{
				memoryStream?.DisposeAsync();
			}
		}

		/// <summary>
		/// Checks the listing case-insensitively until the candidate is free. Each match moves the
		/// candidate to the next suffix. With "A.ext" and "A_1.ext" listed, in either order, the result
		/// is "A_2.ext". The method returns on the main thread.
		/// </summary>
		private async UniTask<string> GetIncrementedPathAsync(string sceneFileName, string sceneExportingExtension, string folderPath)
		{
			await UniTask.Yield();
			await UniTask.SwitchToTaskPool();

			// GetFiles needs the folder to exist, which CreateExportSceneFolder ensures before
			// this call.
			List<string> files = Directory.GetFiles(folderPath).ToList();
			int count = 0;
			string defaultFileName = sceneFileName + sceneExportingExtension;
			if(files != null)
			{
				while (files.Any(file => Path.GetFileName(file).Equals(defaultFileName, StringComparison.OrdinalIgnoreCase)))
				{
					count++;
					defaultFileName = sceneFileName + "_" + count + sceneExportingExtension;
				}
			}
			await UniTask.SwitchToMainThread();
			return Path.Combine(folderPath, defaultFileName);
		}

		private async UniTask CreateExportSceneFolder()
		{
			await UniTask.Yield();
			await UniTask.SwitchToTaskPool();
			try
			{
				string folderPath = _exportSceneTargetSaveFolder;
				if (!Directory.Exists(folderPath))
				{
					Directory.CreateDirectory(folderPath);
				}
			}
			catch (Exception e)
			{
				// Creation errors are logged rather than thrown, and the method still switches
				// back to the main thread.
				Debug.LogException(e);
			}
			await UniTask.SwitchToMainThread();
		}
	}
}
