/*
 * Runs the awaited save steps in sequence while completion is tracked as two states in
 * SceneExportStateHandler. The scene-file state is set by the file write callbacks. The
 * model-export state is set by PELDEVIK conversion callbacks, or set to Succeeded directly when
 * there is nothing to convert. Finalization happens from whichever callback leaves neither state
 * Pending. Conversion bookkeeping lives in three lists that ConvertModels clears and the converter
 * callbacks update, while exporting the whole scene as a model is delegated to SceneModelExporter.
 */
using Cysharp.Threading.Tasks;
using CalriNia.ARES.Systems.CADConversion;
using CalriNia.ARES.Systems.MultiUser.SessionHandler;
using CalriNia.ARES.OdinSerializer;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.VeldeLin.Definitions.Transforms;
using CalriNia.VeldeLin.Utilities.FileIOUtils;
using CalriNia.Services.AWSService;
using CalriNia.Services.FileIOService;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using CalriNia.ARES.Systems.Tools.HandCapture;
using UnityEngine.Assertions;
using Zenject;
using Debug = UnityEngine.Debug;
using Task = System.Threading.Tasks.Task;
using ApplicationSettingsProvider_SettingsCategory = CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider.SettingsCategory;
using SessionWindowHandler = CalriNia.ARES.Systems.MultiUser.SessionHandler.SessionWindowHandler;
using ICalriNiaFileIOBase = CalriNia.VeldeLin.Definitions.FileIOService.ICalriNiaFileIOBase;
using ICalriNiaDirectory = CalriNia.VeldeLin.Definitions.FileIOService.ICalriNiaDirectory;
using ICalriNiaFile = CalriNia.VeldeLin.Definitions.FileIOService.ICalriNiaFile;

namespace CalriNia.ARES.Systems.SceneManagement
{
    /// <summary>
    /// Saves the active scene: detached menus, dirty transforms, hand captures and root transforms,
    /// then optional PELDEVIK conversion of local models, cleanup of removed folders, the scene file
    /// and the cloud sync. Progress is reported through the state handler. Initialize must run
    /// before ExportSceneAsync.
    /// </summary>
    public class SceneExporter
    {
        /// <summary>
        /// Settings key whose boolean value turns on PELDEVIK conversion of local models during a
        /// save.
        /// </summary>
        private const string HLCAD_EXPORT = "HLCADExport";

        SceneModelExporter _sceneModelExporter;

        private SessionQrCodeManager _sessionQrCodeManager => _sessionWindowHandler.SessionQrCodeManager;
        public SessionQrCodeManager SessionQrCodeManager => _sessionQrCodeManager;

        [Inject] private MenuExporter _menuExporter;
        [Inject] private SceneManagementMediator _sceneMediator;
        private SceneExportStateHandler _stateHandler;

        [Inject]
        private SessionWindowHandler _sessionWindowHandler;
        private HandCaptureSerializer _handCaptureSerializer => _sceneMediator.HandCaptureSerializer;
        public SceneExportStateHandler StateHandler => _stateHandler;
        private ICalnoDexSettingsProvider SettingsService => _sceneMediator.Services.SettingsProvider;

        private SceneFolderManager SaveSceneDirectoryManager => _sceneMediator.DirectoryManager;
        public SceneManagementMediator SceneMediator => _sceneMediator;
        private SceneSerializer SceneSerializer => _sceneMediator.Serializer;
        /// <summary>
        /// Builds a new directory object on every read and returns its full system path.
        /// </summary>
        private string _3dObjectsFolder => new CalriNiaDirectory("root\\knownfolders\\3d objects\\Calrinia Space\\", true, false).FullSystemPath;
        public string Objects3dFolder => _3dObjectsFolder;

        /// <summary>
        /// Scans every setting in the import category; a missing key yields false, and if the key
        /// appears more than once the last value wins. The value is cast to bool, so a non-boolean
        /// entry throws.
        /// </summary>
        private bool ShouldConvertToPeldevik()
        {
            var category = ApplicationSettingsProvider_SettingsCategory.ImportSettings.ToString();
            var container = SettingsService.GetParsedSettingsContainer(category);
            var outputValue = false;
            foreach (var register in container.Settings)
            {
                if (register.Key == HLCAD_EXPORT)
                {
                    outputValue = (bool)register.Value;
                }
            }

            return outputValue;
        }

        /// <summary>
        /// Must run before any export, because the export paths use the state handler and model
        /// exporter created here.
        /// </summary>
        public void Initialize()
        {
            _stateHandler = new SceneExportStateHandler(this);
            _sceneModelExporter = new SceneModelExporter(this);
            _sceneModelExporter.Initialize();
        }

        /// <summary>
        /// Clears conversion bookkeeping so results from an earlier save do not count toward the
        /// current one.
        /// </summary>
        private void Reset()
        {
            _modelsInConversion.Clear();
            _failedExports.Clear();
            _successfulExports.Clear();
        }

        /// <summary>
        /// Keeps the first mapping for each FullDisplayPath in input order; for mappings A, B, C
        /// where A and C point to the same file, the result is A, B.
        /// </summary>
        private List<ExportMapping> GetUniqueFiles(List<ExportMapping> sceneFiles)
        {
            HashSet<string> croppedFilePaths = new HashSet<string>();
            List<ExportMapping> uniqueFiles = new List<ExportMapping>(sceneFiles.Count);
            foreach (var sceneFile in sceneFiles)
            {
                var file = sceneFile.SceneFile;
                string croppedFilePath = file.FullDisplayPath;

                if (croppedFilePaths.Contains(croppedFilePath))
                {
                    continue;
                }
                croppedFilePaths.Add(croppedFilePath);
                uniqueFiles.Add(sceneFile);
            }
            return uniqueFiles;
        }


        /// <summary>
        /// The extension is appended here, so callers pass a bare name. successAction runs once the
        /// awaited steps return; finalization is reported separately through the state handler
        /// callbacks.
        /// </summary>
        public async Task ExportSceneAsync(string sceneFileName, Action successAction, Action failedAction)
        {
            sceneFileName += ".hls";
            // Menus are exported first so their relative transforms are in the serialization data
            // before anything is written.
            _menuExporter.ExportDetachedMenus();

            _sceneMediator.OnSavingStarted();
            _stateHandler.UpdateSceneExportState(SceneSavingState.Pending);

            // When conversion is off, the model-export state is settled as Succeeded at once, so
            // finalization waits only on the scene file.
            var conversionState = ShouldConvertToPeldevik()
                ? SceneSavingState.Pending
                : SceneSavingState.Succeeded;

            _stateHandler.UpdateModelExportState(conversionState);
            _stateHandler.UpdateModelCopyState(SceneSavingState.Pending);

            // Pushes changed transforms into the scene data before directories and the scene item
            // are built.
            UpdateDirtyObjects();
            var sceneRootDirectories = await SaveSceneDirectoryManager.GenerateSceneRootDirectoriesAsync();

            // On this path failedAction runs and the method returns before any further state
            // update; the log call is queued to the main thread.
            if (!sceneRootDirectories.Success)
            {
                const string error = "Creation of Scene root directories failed";
                CalnoDex.EnqueueActionToMainThreadQueue(() =>
                {
                    Debug.LogError(error);
                });
                failedAction?.Invoke();
                return;
            }

            await _handCaptureSerializer.Initialize(_sceneMediator);
            _handCaptureSerializer.SerializeHandSnapshots();

            var version = CalnoDex.GetVersion();
            var localTime = DateTime.Now.ToString(CultureInfo.InvariantCulture);
            var sceneItem = _sceneMediator.SceneObjectRegistry.SerializationData.ActiveSceneItem;
            // Version and the invariant-culture local time are stamped on the scene item before it
            // is serialized in CreateSceneFileAsync.
            sceneItem.UpdateVersionAndTime(version, localTime);
            UpdateSpaceRootsTransformData(sceneItem);

            _stateHandler.UpdateModelCopyState(SceneSavingState.Succeeded);
            // The setting is read a second time here; only when it is true are media files copied
            // into the scene root directory and local models converted.
            if (ShouldConvertToPeldevik())
            {
                await _sceneMediator.MultimediaToolGUIMediator.CopyFilesForPeldevikSaveAsync(sceneRootDirectories.SceneRootDirectory.FullSystemPath);
                await ExportLocalModelsAsync();
            }

            await DeleteRemovedFileDirectoryAsync();
            await CreateSceneFileAsync(sceneRootDirectories.SceneRootDirectory, sceneFileName, sceneItem);

            successAction?.Invoke();
        }

        /// <summary>
        /// Captures the current transforms of the active space and its six roots so they are
        /// serialized with the scene item; the previous data object is replaced, not modified.
        /// </summary>
        private void UpdateSpaceRootsTransformData(AresSceneItem sceneItem)
        {
            var space = _sceneMediator.ActiveSpace;

            SpaceRootsTransformData newTransformInfos = new SpaceRootsTransformData
            {
                SpaceRoot = new TransformInfo(space.transform),
                SpaceObjectsRoot = new TransformInfo(space.ImportedObjectsRoot),
                SpaceToolsRoot = new TransformInfo(space.SpaceToolsRoot),
                AnnotationRoot = new TransformInfo(space.AnnotationRoot),
                MeasurementRoot = new TransformInfo(space.MeasurementsRoot),
                HandCaptureRoot = new TransformInfo(space.HandSnapshotRoot),
            };

            sceneItem.SpaceRootsTransformData = newTransformInfos;
        }

        /// <summary>
        /// Hides the export-pending panel when the model export throws, then rethrows so the caller
        /// still sees the exception.
        /// </summary>
        public async UniTask ExportSceneAsModelAsync(SceneViewManager sceneViewManager)
        {
            try
            {
                 await _sceneModelExporter.ExportSceneAsModelAsync(sceneViewManager);
            }
            catch (Exception)
            {
                sceneViewManager.GuiElementController.SetExportPendingPanelActive(active: false);
                throw;
            }
        }
        
        /// <summary>
        /// Converts only finished local models. When no export directories are created, the
        /// model-export state is set to Succeeded without finalizing here; the still-pending scene
        /// file write later triggers finalization.
        /// </summary>
        private async Task ExportLocalModelsAsync()
        {
            var models = _sceneMediator.SceneObjectRegistry.GetFinishedLocalModels();
            var localModels = GetModelsToExport(models);
            var fileToFolderMap = await SaveSceneDirectoryManager.CreateExportDirectoriesAsync(localModels);
            if (fileToFolderMap.Count > 0)
            {
                ConvertModels(fileToFolderMap);
            }
            else
            {
                _stateHandler.UpdateModelExportState(SceneSavingState.Succeeded);
            }
        }

        /// <summary>
        /// Each local import is matched through its import ID and first root against the active
        /// scene item. Every returned item becomes its own mapping, so one model can yield several
        /// mappings.
        /// </summary>
        private List<ExportMapping> GetModelsToExport(IReadOnlyList<SceneFileInfo> models)
        {
            var localModels = models.Where(model => model.IsLocalImport).ToList();
            var modelsToExport = new List<ExportMapping>(capacity: models.Count);
            var sceneItem = _sceneMediator.SerializationData.ActiveSceneItem;
            foreach (var model in localModels)
            {
                int importId = model.LocalModelData.ImportID;
                UnityEngine.Transform localModelRoot = model.LocalModelData.Roots[index:0];
                var exportItems = sceneItem.GetItemsToExport(importId, localModelRoot)
                    .Select(modelItem => new ExportMapping {SceneFile = model, ModelItem = modelItem})
                    .ToList();
                modelsToExport.AddRange(exportItems);
            }

            return modelsToExport;
        }

        private readonly List<string> _failedExports  = new List<string>();
        private readonly List<ExportMapping> _modelsInConversion = new List<ExportMapping>();
        private readonly List<ExportMapping> _successfulExports  = new List<ExportMapping>();
        /// <summary>
        /// Reset runs before deduplication so only this save's conversions are tracked. With no
        /// unique files, model export is marked finished at once; otherwise each file is registered
        /// as in conversion and handed to a new converter.
        /// </summary>
        private void ConvertModels(List<ExportMapping> fileFolderMap)
        {
            Reset();
            
            var uniqueFiles = GetUniqueFiles(fileFolderMap);
            if (uniqueFiles.Count == 0)
            {
                UpdateSceneExportFinishedState();
                return;
            }
            foreach (var modelFolder in uniqueFiles)
            {
                ConvertModel(modelFolder);
            }
        }

        private void ConvertModel(ExportMapping modelFolder)
        {
            // The mapping is registered before conversion starts, so UpdateSceneExportState can
            // tell when every started conversion has reported back.
            _modelsInConversion.Add(modelFolder);
            FileConversionInfo conversionInfo = new FileConversionInfo
            {
                ExportMapping = modelFolder,
                ConversionCompleted = Converter_FileConversionCompleted,
                ConversionFailed = Converter_FileConversionFailed
            };
            PeldevikConverter converter = new PeldevikConverter();
            converter.ConvertFileToPeldevik(conversionInfo);
        }

        private void Converter_FileConversionCompleted(ExportMapping exportData)
        {
            UpdateExportLists(exportData, true);
        }
        private void Converter_FileConversionFailed(ExportMapping exportData)
        {
            UpdateExportLists(exportData, false);
        }

        /// <summary>
        /// Every callback removes its mapping and rechecks the state; failed file names are
        /// collected, each with a trailing newline.
        /// </summary>
        private void UpdateExportLists(ExportMapping exportData, bool isSuccess)
        {
            if (isSuccess)
            {
                _successfulExports.Add(exportData);
            }
            else
            {
                var file = exportData.SceneFile.LocalModelData.ImportArgs.File;
                Debug.LogError($"Export {file} failed!");
                _failedExports.Add(file.FileName + "\n");
            }

            _modelsInConversion.Remove(exportData);
            UpdateSceneExportState();
        }

        /// <summary>
        /// Acts only after the last conversion reports: any failure marks model export Failed,
        /// otherwise Succeeded. Either way finalization is attempted, and it still waits while the
        /// scene file save is Pending.
        /// </summary>
        private void UpdateSceneExportState()
        {
            if (_modelsInConversion.Count != 0)
            {
                return;
            }
            if (_failedExports.Count > 0)
            {
                _stateHandler.UpdateModelExportState(SceneSavingState.Failed);
                _stateHandler.UpdateSceneFinalizationState();
            }

            else
            {
                UpdateSceneExportFinishedState();
            }
        }

        /// <summary>
        /// Sends each group of changed transforms with their roots to the mediator; returns early
        /// when nothing is dirty.
        /// </summary>
        private void UpdateDirtyObjects()
        {
            if (!_sceneMediator.Services.SceneChangedObjectManager.HasDirtyObjects)
            {
                return;
            }
            foreach (var changedModelRoots in _sceneMediator.Services.SceneChangedObjectManager.GetAllChangedTransformsWithRoots())
            {
                _sceneMediator.UpdateChangedTransforms(changedModelRoots);
            }
        }
        /// <summary>
        /// The write reports success or failure through the two directory callbacks, which set the
        /// scene state and attempt finalization; cloud sync is awaited after the write call
        /// returns.
        /// </summary>
        private async Task CreateSceneFileAsync(ICalriNiaDirectory sceneDirectory, string fileName, AresSceneItem sceneItem)
        {
            byte[] serializedFile = await SceneSerializer.SerializeBaseItemAsync(sceneItem);
            await sceneDirectory.CreateBinaryFileAsync(fileName, serializedFile, Directory_SceneElementSaved, Directory_SceneElementSavingFailed);
            UnityEngine.Debug.Log($" CreateSceneFileAsync ");
            // If cloud isar usage is enabled call terminal commands to sync
            if (CalnoDex.IsarUsage == CalnoDex.IsarUsageType.Cloud)
            {
                await ExecuteCloudProcessTerminalAsync();
            }
        }

        private async UniTask ExecuteCloudProcessTerminalAsync()
        {
            await UniTask.Yield(); // Needed to log before process starts, otherwise it fails to write log
            // Everything after this line runs on a thread-pool thread, including configuration
            // loading and the sync process.
            await UniTask.SwitchToTaskPool();
            UnityEngine.Debug.Log($" ExecuteCloudProcessTerminalAsync ");

            var handler = new CloudHandler();
            await handler.LoadCloudConfigurationAsync();
            UnityEngine.Debug.Log($" handler created ");
            UnityEngine.Debug.Log($" CloudConfiguration " + handler.CloudConfiguration);

            // The bucket name is the user ID followed by the prefix; the check below allows only
            // letters, digits, dot, underscore and hyphen before the name goes into the command
            // line.
            var bucketCredentials = new BucketCredentials();
            await handler.GetAwsBucketCredentialsAsync(bucketCredentials);
            UnityEngine.Debug.Log($" bucketCredentials " + bucketCredentials);
            var userId = bucketCredentials.AwsUserId;
            var prefix = bucketCredentials.S3BucketPrefix;
            var bucketName = userId + prefix;
            if (!Regex.IsMatch(bucketName, "^[A-Za-z0-9._-]+$"))
            {
                UnityEngine.Debug.LogError("Invalid bucket name, cloud sync skipped");
                return;
            }
            var cloudSceneFilesPath = "\"C:/Users/SyncAccount/3D Objects/Calrinia Space/Saved Spaces\"";

            // Runs through CMD.exe without a window so standard output can be captured and logged.
            ProcessStartInfo startInfo = new ProcessStartInfo("CMD.exe");
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardOutput = true;
            startInfo.CreateNoWindow = true;
            // This will copy all the local (via folder mapping) scene files  to the respective s3 bucket for the registered user
            string arguments = "/C aws s3 sync " + cloudSceneFilesPath + " " + "s3://" + bucketName + "/SceneFiles/ --delete";
            UnityEngine.Debug.Log("============== Start Executing [" + arguments + "] ===============");
            Process syncProcess = new Process();
            syncProcess.StartInfo = startInfo;
            syncProcess.StartInfo.Arguments = arguments;

            try
            {
                syncProcess.Start();
                // Output is read to the end before waiting for exit, so the process cannot stall
                // on a full output buffer. Start or I/O exceptions are logged and not rethrown, so
                // the save itself is unaffected.
                string output = await syncProcess.StandardOutput.ReadToEndAsync();
                UnityEngine.Debug.Log("Result for [" + arguments + "] is : \n" + output);
                await syncProcess.WaitForExitAsync();
                UnityEngine.Debug.Log("============== End of Execution ===============");
            }
            catch (Exception e)
            {
                UnityEngine.Debug.Log(e);
            }
        }
        /// <summary>
        /// Marks scene saving Failed, which counts as settled, so finalization can still run once
        /// model export is done.
        /// </summary>
        private void Directory_SceneElementSavingFailed(ICalriNiaDirectory directory, Exception exception, FileIOAsyncParameters parameters)
        {
            _stateHandler.UpdateSceneExportState(SceneSavingState.Failed);
            _stateHandler.UpdateSceneFinalizationState();
        }

        /// <summary>
        /// Counterpart of the failure callback, marking scene saving Succeeded before attempting
        /// finalization.
        /// </summary>
        private void Directory_SceneElementSaved(ICalriNiaDirectory directory, ICalriNiaFile file, FileIOAsyncParameters parameters)
        {
            _stateHandler.UpdateSceneExportState(SceneSavingState.Succeeded);
            _stateHandler.UpdateSceneFinalizationState();
        }

        /// <summary>
        /// Shared end path for model export when there was nothing to convert or every conversion
        /// succeeded.
        /// </summary>
        private void UpdateSceneExportFinishedState()
        {
            _stateHandler.UpdateModelExportState(SceneSavingState.Succeeded);
            _stateHandler.UpdateSceneFinalizationState();
        }

        // Remove redundant directories if available
        private async UniTask DeleteRemovedFileDirectoryAsync()
        {
            // Iterate only the temporary removed directories
            var directories = _sceneMediator.Remover.TemporaryRemovedDirectories;
            // A temporary removed directory is kept when its display name equals the CRC32 hash of
            // any model item's display path in the active scene; otherwise it is deleted.
            foreach (var directory in directories)
            {
                // Get all the file paths from the deserialized scene for an image directory
                var fileDirectories = _sceneMediator.SerializationData.ActiveSceneItem.GetSpaceItemCollection().GetModelItems();
                bool isDirectoryInUse = false;
                // Check if live file directories exists for the temporary removed directories
                foreach (var fileDirectory in fileDirectories)
                {
                    // Encoded path is obtained by adding a root and encoding using crc32
                    var encodedPath = Crc32.GetAsHash(fileDirectory.GetItemDisplayPath());
                    if (encodedPath == directory.DisplayName)
                    {
                        isDirectoryInUse = true;
                        break;
                    }
                }
                // Delete redundant directories
                if (!isDirectoryInUse)
                {
                    var result = await directory.DeleteWithResultAsync();
                    if (!result.Success)
                    {
                        // After this switch, the rest of the loop continues on the main thread;
                        // only the first exception in the stack is logged.
                        await UniTask.SwitchToMainThread();
                        UnityEngine.Debug.LogException(result.ExceptionStack.FirstOrDefault());
                    }
                }
            }
            // Clear the temporary removed directories after deleting the redundant directories
            directories.Clear();
        }
    }
}
