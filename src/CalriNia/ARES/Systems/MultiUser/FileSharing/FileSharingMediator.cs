/*
 * Shares 3D model files between session participants and loads the files that others share. A
 * local import is converted to PELDEVIK in a per-file folder, network ids are requested for its
 * objects, and the response either uploads it through the cloud handler (SharedClient mode) or
 * gives the converted file to the file sharing sub-service. Incoming content arrives as raw bytes
 * written under the received-files folder or as a cloud download URL; either way the container
 * gets its file and the scene mediator loads it. The folder paths are shared state set by
 * CreateLocalFileSharingDirectoriesAsync, which runs on connection and again before each
 * conversion or write. On disconnect, upload markers, cloud copies and the per-connection folder
 * are removed, and on quit the whole temp folder goes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using CalriNia.ARES.Systems.CADConversion;
using CalriNia.ARES.Systems.LicenseManagement;
using CalriNia.ARES.Systems.MultiUser;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Definitions.GeneralCloudService;
using CalriNia.VeldeLin.Definitions.SceneManagement;
using CalriNia.VeldeLin.Utilities.FileIOUtils;
using CalriNia.Services.FileIOService;
using CalriNia.Services.MultiUser;
using CalriNia.Services.MultiUser.FileSharing;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace CalriNia.ARES.Systems.MultiUser.FileSharing
{
    public class FileSharingMediator : BaseCalnoDexMediator
    {
        /// <summary>
        /// Subfolder under the per-connection folder that holds files written from received bytes,
        /// each inside a subfolder named by a CRC32 hash of the sender's source path.
        /// </summary>
        private const string RECEIVED_FILES_DIRECTORY_NAME = "ReceivedFiles";
        /// <summary>
        /// Subfolder under the per-connection folder for PELDEVIK outputs, each in its own
        /// subfolder named by the CRC32 hash of the source file path.
        /// </summary>
        private const string CONVERTED_TO_SEND_DIRECTORY_NAME = "ConvertedFiles";
        
        /// <summary>
        /// Set in the inspector; supplies the scene object registry, the import and deletion
        /// events, and the loading and removal of remote models.
        /// </summary>
        [SerializeField]
        private SceneManagementMediator _sceneManagementMediator;

        /// <summary>
        /// Its HasValidSpaceLicense value decides _isDemo, which limits which remote files
        /// ReceiveRemoteFile will request.
        /// </summary>
        [SerializeField]
        private LicensingService _licenseManager;
        
        /// <summary>
        /// Raised for a remotely received model once its import finished and a transform
        /// synchronization request was sent for it.
        /// </summary>
        public event Action<SceneFileInfo> ModelImportFinishedAndNetworkIDsAssigned;
        /// <summary>
        /// Raised by the non-cloud branch after ids are registered, or by outside code through
        /// OnNetworkIdsForOwnSharedContentAssigned.
        /// </summary>
        public event Action<SceneFileInfo> NetworkIdsForOwnSharedContentAssigned;
        /// <summary>
        /// Raised by StartShare right after the upload info is attached, before conversion starts.
        /// </summary>
        public event Action<SceneFileInfo> ModelSharingPreparationStarted;
        public event Action<SceneFileInfo> ModelSharingPreparationFinished;
        /// <summary>
        /// Raised only when a remote file request got past the demo check.
        /// </summary>
        public event Action<SceneFileInfo> RemoteFileRequested;
        
        /// <summary>
        /// Assigned in OnAllServicesRegistered and null before it, so every handler and property
        /// that reads it depends on that having run.
        /// </summary>
        private MultiUserService _multiUserService;
        private ICalriNiaGeneralCloudService _generalCloudService;
        /// <summary>
        /// Both properties are evaluated on every access; the sub-service can be null, which is why
        /// several public methods check it first.
        /// </summary>
        private SceneObjectRegistry _sceneRegistry => _sceneManagementMediator.SceneObjectRegistry;
        private BaseFileSharingSubService _fileSharingService => _multiUserService.FileSharing;
        public MultiUserService MultiUserService => _multiUserService;

        /// <summary>
        /// These four fields stay null until CreateLocalFileSharingDirectoriesAsync first runs, and
        /// are rebuilt from the current connection id on every call.
        /// </summary>
        private string _connectionIdDirectoryPath;
        private string _receivedFilesDirectoryPath;
        private string _convertedToSendDirectoryPath;
        private ICalriNiaDirectory _receivedFilesDirectory;
        private bool _isDemo;
        
        /// <summary>
        /// Root of all sharing folders; the whole tree is deleted on application quit.
        /// </summary>
        private string _tempDirectoryPath;

        /// <summary>
        /// The cast to the concrete MultiUserService throws InvalidCastException if the registered
        /// ICalriNiaMultiUserService is another type; event handlers are subscribed only after both
        /// services are resolved.
        /// </summary>
        protected override void OnAllServicesRegistered(CalnoDex.ServiceRegistryEventArgs eventArgs)
        {
            base.OnAllServicesRegistered(eventArgs);
            
            _generalCloudService = CalnoDex.GetService<ICalriNiaGeneralCloudService>();
            _multiUserService = (MultiUserService)CalnoDex.GetService<ICalriNiaMultiUserService>();
            RegisterMultiUserEvents();
        }

        private void RegisterMultiUserEvents()
        {
           
            _multiUserService.ConnectionStateChanged += MultiUserService_ConnectionStateChanged;
            _multiUserService.ClientLeftSession += MultiUserService_OtherClientLeftSession;
            _multiUserService.SharedContentUpdated += FileSharingService_SharedContentUpdated;
            _multiUserService.RemovedRemoteContent += FileSharingService_RemovedRemoteContent;
            _multiUserService.TransformSyncRequested += FileSharingService_TransformSynchronizationRequested;
            _multiUserService.ReceivedSharedContentData += FileSharingService_LocalSharedContentDataReceived;
            _multiUserService.ReceivedSharedContentProgress += FileSharingService_ReceivedSharedContentProgress;
            _multiUserService.ReceivedSharedContentFromCloud += CloudFileSharingService_ReceivedSharedContentFromCloud;
            _multiUserService.FileSharingServiceStopped += FileSharingService_DisconnectedFromSession;
        }

        /// <summary>
        /// Reads the license state here so _isDemo is right before any remote file can be
        /// requested.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            InitializeDemo();
            _tempDirectoryPath = Path.Combine(Application.persistentDataPath, "Temp");
            _sceneManagementMediator.ModelImportFinished += SceneManager_ModelImportFinished;
            _sceneManagementMediator.BeforeModelDeleted += SceneManager_BeforeModelDeleted;
        }

        private void InitializeDemo()
        {
            _licenseManager.SpaceLicenseChanged += LicenseManagement_LicenseChanged;
            UpdateLicenseState();
        }
        
        /// <summary>
        /// Only local imports without upload info are shared; the upload info set here also blocks
        /// duplicate calls, since a second StartShare returns at the HasUploadInfo check until it
        /// is removed on disconnect.
        /// </summary>
        public void StartShare(SceneFileInfo sceneFileInfo)
        {
            // Exact, case-sensitive match on the file name without extension, e.g.
            // ".../handsnapshot.obj" is skipped while ".../HandSnapshot.obj" is not.
            var isManipulatorHand = Path.GetFileNameWithoutExtension(sceneFileInfo.FullDisplayPath) == "handsnapshot";
            
            if (!sceneFileInfo.IsLocalImport || sceneFileInfo.HasUploadInfo || isManipulatorHand) return;
            
            // A progress of 0.01 rather than 0 marks preparation as started; the non-cloud path
            // later sets it to 1.00.
            var uploadInfo = new UploadInfo() { Progress = 0.01f };
            sceneFileInfo.SetUploadInfo(uploadInfo);
            ModelSharingPreparationStarted?.Invoke(sceneFileInfo);
            // Conversion starts on the thread pool and StartShare returns at once without waiting
            // for it.
            Task.Run(async () => { await StartConversionToPeldevikAsync(sceneFileInfo); });
        }

        /// <summary>
        /// Runs off the main thread for the folder work only; the conversion itself is queued onto
        /// the main-thread queue, and PeldevikConverter_FileConversionFinished is called when it
        /// completes.
        /// </summary>
        private async Task StartConversionToPeldevikAsync(SceneFileInfo sceneFileInfo)
        {
            CalnoDex.DebugLog($"Converting to PELDEVIK: {sceneFileInfo}", this);
            await CreateLocalFileSharingDirectoriesAsync();
            
            // The same source path always yields the same hash, so converting one file again
            // reuses its subfolder; CreateDirectory does nothing if the folder exists.
            var hash = Crc32.GetAsHash(sceneFileInfo.LocalModelData.ImportArgs.File.FullDisplayPath);
            var subDirectoryFullPath = Path.Combine(_convertedToSendDirectoryPath, hash);
            Directory.CreateDirectory(subDirectoryFullPath);
            var exportDirectory = new CalriNiaDirectory(subDirectoryFullPath, false);
            var exportMapping = new ExportMapping()
            {
                SceneFile = sceneFileInfo,
                ExportDirectory = exportDirectory
            };
            
            var conversionInfo = new FileConversionInfo()
            {
                ExportMapping = exportMapping,
                ConversionCompleted = PeldevikConverter_FileConversionFinished
            };
            CalnoDex.EnqueueActionToMainThreadQueue(()=>ConvertToPeldevik(conversionInfo));
        }

        private void ConvertToPeldevik(FileConversionInfo conversionInfo)
        {
            var converter = new CADConversion.PeldevikConverter();
            converter.ConvertFileToPeldevik(conversionInfo);
        }

        /// <summary>
        /// Collects the model's objects, pairs them with the import id, and asks the multi-user
        /// service to reserve network ids; the answer arrives in
        /// MultiUserService_ReceivedNetworkIdentityResponse.
        /// </summary>
        private void PeldevikConverter_FileConversionFinished(ExportMapping exportMapping)
        {
            CalnoDex.DebugLog("Converting file to PELDEVIK finished.", this);
            var sceneFileInfo = exportMapping.SceneFile;
            var modelRootGameObjects = GetChildGameObjectsOfSharedContent(exportMapping);
            var importId = sceneFileInfo.LocalModelData.ImportID;
            var sharedContent = new SharedNetworkIdInfo()
            {
                ImportId = importId,
                SharedObjects = modelRootGameObjects,
                ReceivedIdCallback = MultiUserService_ReceivedNetworkIdentityResponse
            };
            CalnoDex.DebugLog($"{_multiUserService.Role} Requesting network ids after PELDEVIK conversion finished.", this);
            _multiUserService.RequestAndReserveNetworkIdentities(sharedContent);
        }

        /// <summary>
        /// Flattens every root into its whole hierarchy, roots in their listed order; passing true
        /// includes inactive objects, and each root counts itself, e.g. a root with two children
        /// that each have one child gives five objects.
        /// </summary>
        private List<GameObject> GetChildGameObjectsOfSharedContent(ExportMapping exportMapping)
        {
            var sceneFileInfo = exportMapping.SceneFile;
            var modelRootGameObjects = new List<GameObject>();
            
            foreach (var root in sceneFileInfo.LocalModelData.Roots)
            {
                var modelRootTransforms = root.GetComponentsInChildren<Transform>(true);
                var modelChildGameObjects = modelRootTransforms.Select(t => t.gameObject);
                modelRootGameObjects.AddRange(modelChildGameObjects);
            }

            return modelRootGameObjects;
        }
        
        /// <summary>
        /// Async void callback; if no local model matches the import id it logs and stops before
        /// the ids are registered.
        /// </summary>
        private async void MultiUserService_ReceivedNetworkIdentityResponse(SharedNetworkIdInfo requestInfo)
        {
            CalnoDex.DebugLog($"{_multiUserService.Role} Received Network-Id response.", this);
            
            var sceneObjectRegistry = _sceneManagementMediator.SceneObjectRegistry;
            var importId = requestInfo.ImportId;

            if (!sceneObjectRegistry.TryGetLocalModelByImportId(importId, out var modelInfo))
            {
                Debug.LogError($"Couldn't get container for import-Id {importId}!", this);
                return;
            }
            
            _multiUserService.RegisterNewNetworkIds(requestInfo);
            var networkIdentities = requestInfo.NetworkIds;
            // In SharedClient mode the model goes to the cloud handler and this method raises
            // neither event; otherwise the converted file is handed to the sub-service, progress
            // is set to complete and both events fire.
            if (_multiUserService.Mode == MultiUserMode.SharedClient)
            {
                await ShareModelByCloudService(modelInfo, networkIdentities);
            }
            else
            {
                var conversionInfo = modelInfo.FileConversionInfo;
                var peldevikFile = conversionInfo.ConvertedFile;
                _fileSharingService.AddContentToShare(modelInfo, networkIdentities, peldevikFile);
                modelInfo.FileUploadInfo.Progress = 1.00f;
                OnNetworkIdsAssignedForLocalContent(modelInfo);
                OnModelSharingPreparationFinished(modelInfo);
            }
           
        }

        /// <summary>
        /// Created on the first cloud share and then reused; it keeps the received-files directory
        /// object that was current when it was created.
        /// </summary>
        private CloudSharingHandler _cloudSharingHandler;
        private async Task ShareModelByCloudService(SceneFileInfo modelInfo, IReadOnlyList<uint> networkIdentities)
        {
            CalnoDex.DebugLog($"{_multiUserService.Role} Sharing model by cloud service.", this);
            if (_cloudSharingHandler == null)
            {
                _cloudSharingHandler = new CloudSharingHandler(this)
                {
                    CloudService = _generalCloudService,
                    ReceivedFilesDirectory = _receivedFilesDirectory
                };
                await _cloudSharingHandler.InitializeAsync();
            }
            await _cloudSharingHandler.UploadModelToCloudAsync(modelInfo, networkIdentities);
        }

        /// <summary>
        /// In demo mode only files flagged as demo files are requested, and the early return skips
        /// RemoteFileRequested; with no sub-service the request is skipped but the event still
        /// fires.
        /// </summary>
        public void ReceiveRemoteFile(SceneFileInfo modelInfo)
        {
            CalnoDex.DebugLog($"{_multiUserService.Role} Receive remote content", this);
            var modelData = modelInfo.RemoteModelData;
            if (_isDemo && !modelData.IsDemoFile) return;
            _fileSharingService?.RequestRemoteContent(modelData);
            OnRemoteFileRequested(modelInfo);
        }

        private void OnRemoteFileRequested(SceneFileInfo modelInfo)
        {
            RemoteFileRequested?.Invoke(modelInfo);
        }

        /// <summary>
        /// Only acts inside a session: a non-local import has its local copy deleted and nothing
        /// else; a local SharedClient model with remote data has that remote file deleted; any
        /// model with remote data then has its network ids released.
        /// </summary>
        private void SceneManager_BeforeModelDeleted(object sender, SceneFileInfo modelFile)
        {
            
            if (!_multiUserService.IsInSession) return;
            

            if (!modelFile.IsLocalImport)
            {
                modelFile.LocalModelData.ImportArgs.File.DeleteInAsyncTask(File_DeletionSucceeded, File_DeletionFailed);
                return;
            }

            if (_multiUserService.Mode == MultiUserMode.SharedClient && modelFile.IsRemoteModel)
            {
                modelFile.RemoteModelData.File.DeleteInAsyncTask(File_DeletionSucceeded, File_DeletionFailed);
            }

            if (modelFile.IsRemoteModel)
            {
                _multiUserService.ReleaseNetworkIds(modelFile.RemoteModelData.NetworkIds);
            }
        }

        private void File_DeletionFailed(ICalriNiaFile file, Exception exception, FileIOAsyncParameters parameter)
        {
            _multiUserService.DebugLogException(exception);
        }

        private void File_DeletionSucceeded(ICalriNiaFile file, string fullSystemPath, FileIOAsyncParameters parameter)
        {
            var deletionText = "File deleted " + file.DisplayName;
            _multiUserService.DebugLog(deletionText);
        }

        /// <summary>
        /// Local imports return here, so only models received from others get transform
        /// synchronization.
        /// </summary>
        private void SceneManager_ModelImportFinished(SceneFileInfo sceneFile)
        {
            if (sceneFile.IsLocalImport) return;
            
            CalnoDex.DebugLog("Model import finished, 347", this);
            
            RegisterImportedClientModel(sceneFile);
        }

        private void RegisterImportedClientModel(SceneFileInfo remoteModel)
        {

            CalnoDex.DebugLog("Registering imported client model...", this);
            _fileSharingService.SendTransformSynchronizationRequest(remoteModel);
            OnImportOfClientModelFinished(remoteModel);
        }

        /// <summary>
        /// Content that was imported locally and never shared has no ids to remove; the session and
        /// sub-service checks make this a no-op when disconnected.
        /// </summary>
        public void RemoveNetworkIdsFromRegistry(SceneFileInfo sceneFileInfo)
        {
            if (sceneFileInfo.IsLocalImport && !sceneFileInfo.IsRemoteModel)
                return;
            if (!_multiUserService.IsInSession) return;
            var service = _fileSharingService;
            if (service == null) return;
            service.RemoveNetworkIdsFromRegistry(sceneFileInfo.RemoteModelData.NetworkIds);
        }

        private void FileSharingService_RemovedRemoteContent(RemoteModelData remoteModelData)
        {
            RemoveRemoteContentAsync(remoteModelData);
        }
        
        /// <summary>
        /// Four outcomes: not found logs an error; a model without local data is only dropped from
        /// the registry; own content is detached from its remote data and conversion info but stays
        /// in the scene; any other model is fully deleted.
        /// </summary>
        private async void RemoveRemoteContentAsync(RemoteModelData remoteModelData)
        {
            if (!_sceneRegistry.TryGetModelByRemoteModelData(remoteModelData, out var modelInfo))
            {
                Debug.LogError("Could not find remote model data.");
                return;
            }
            
            if (!modelInfo.HasLocalData)
            {
                _sceneRegistry.RemoveModelFromRegistry(modelInfo);
                return;
            }
            
            if (remoteModelData.IsSelfOwner)
            {
                modelInfo.AddRemoteModelData(null);
                modelInfo.AddConversionInfo(null);
                return;
            }
            
            var deletionInfo = new FolderDeleteInfo()
            {
                SceneFile = modelInfo,
                IsCalledFromNetwork = true
            };
            
            // The yield lets the current frame continue first, and the switch moves the deletion
            // onto the thread pool.
            await UniTask.Yield();
            await UniTask.SwitchToTaskPool();
            await _sceneManagementMediator.Remover.DeleteModelAsync(deletionInfo);
        }

        private void FileSharingService_TransformSynchronizationRequested(RemoteModelData remoteModelData)
        {
            CalnoDex.DebugLog("Getting file info by shared content container...", this);
            if (!_sceneManagementMediator.TryGetSceneFileInfoBySharedContentContainer(remoteModelData,
                    out var sceneFileInfo))
            {
                CalnoDex.DebugLogWarning("Could not sync Shared Content!", this);
                return;
            }
            
            CalnoDex.DebugLog("Synchronizing transforms...", this);
            _multiUserService.SynchronizeTransforms(sceneFileInfo);
        }

        /// <summary>
        /// The request arguments are cast to CloudSharedContentArgs, which throws if they are
        /// another type; the file is fetched from the AWS backend into the received-files folder
        /// under the hash of the sender's source path.
        /// </summary>
        private async void CloudFileSharingService_ReceivedSharedContentFromCloud(RemoteModelData container,
            SharedContentRequest request)
        {
            CalnoDex.DebugLog("Received Shared Content Response", this);

            var cloudContentArgs = (CloudSharedContentArgs)request.Arguments;
            var cloudDownloadUrl = cloudContentArgs.TargetUrlForDownload;

            
            var hash = Crc32.GetAsHash(container.SourceFullDisplayPath);
            // Only the last path segment of the sent name is kept, e.g. "a/b/model.fbx" becomes
            // "model.fbx".
            var sentFileName = Path.GetFileName(container.SentFileName);

            await CreateLocalFileSharingDirectoriesAsync();
            
            CalnoDex.DebugLog("Downloading file from cloud...", this);
            
            var cloudFile = _generalCloudService.GetCloudFileFromUrl(PreferredCloudBackend.AWS,
                _receivedFilesDirectory, cloudDownloadUrl,
                container.SourceFullDisplayPath, hash, sentFileName);
            container.SetFile(cloudFile);
            CalnoDex.DebugLog($"Cloud file download done for {cloudFile.DisplayName}", this);
            await _sceneManagementMediator.LoadRemoteModelAsync(container);
        }
        
        /// <summary>
        /// The catch keeps exceptions from escaping this async void handler; they are logged
        /// through the multi-user service instead.
        /// </summary>
        private async void FileSharingService_LocalSharedContentDataReceived(RemoteModelData container, byte[] content)
        {
            try
            {
                var hash = Crc32.GetAsHash(container.SourceFullDisplayPath);
                var fileName = container.SentFileName;
                await CreateReceivedFileOnLocalDisk(container, content, hash, fileName);
            }
            catch (Exception e)
            {
                _multiUserService.DebugLogException(e);
            }
        }

        /// <summary>
        /// Finds or creates the hash subfolder, checks the file name, writes the bytes, then loads
        /// the model; every failure is logged and ends processing without loading.
        /// </summary>
        private async Task CreateReceivedFileOnLocalDisk(RemoteModelData container, byte[] content,
            string folderHash, string fileName)
        {
            await CreateLocalFileSharingDirectoriesAsync();
            ICalriNiaFile modelFile;
            var directoryResult = await _receivedFilesDirectory.GetSubDirectoryWithResultAsync(folderHash);
            if (!directoryResult.Success)
            {
                var otherDirectoryResult = await _receivedFilesDirectory.CreateDirectoryWithResultAsync(folderHash);
                directoryResult = otherDirectoryResult;
            }
            
            if (directoryResult.Success)
            {
                // Path.GetFileName keeps only the final component, so a sent name with folders
                // cannot place the file outside the hash subfolder; empty, "." and ".." names are
                // rejected.
                fileName = Path.GetFileName(fileName);
                if (string.IsNullOrEmpty(fileName) || fileName == "." || fileName == "..")
                {
                    OnFileCreationFailed(directoryResult.Result,
                        new ArgumentException("Invalid received file name."), null);
                    return;
                }

                // The helper may shorten the name in place to fit the directory path; false means
                // it could not, and the write is abandoned.
                if (CalriNiaFileIOUtilities.TryShortenFileNameIfTooLong(directoryResult.Result.FullSystemPath, ref fileName) == false)
                {
                    var exceptionText= "File Name of \"" + directoryResult.Result.FullSystemPath + fileName +
                                       "\" is shorter than symbols to remove";
                    OnFileCreationFailed(directoryResult.Result,
                        new PathTooLongException(exceptionText), null);
                    return;
                }
                
                modelFile = 
                    await directoryResult.Result.CreateBinaryFileAsync(fileName, content, null,
                        ReceivedFile_CreationFailed);
            }
            else
            {
                // Both getting and creating the subfolder failed; FirstOrDefault passes null when
                // the exception stack is empty.
                OnFileCreationFailed(directoryResult.Result, directoryResult.ExceptionStack.FirstOrDefault(), null);
                return;
            }

            // A null file ends processing, so the container gets no file and nothing is loaded.
            if (modelFile == null) return;
            
            // Setting the file and loading happen back on the main thread after the file work.
            await UniTask.SwitchToMainThread();
            container.SetFile(modelFile);
            await _sceneManagementMediator.LoadRemoteModelAsync(container);
        }

        private void ReceivedFile_CreationFailed(ICalriNiaDirectory directory, Exception exception,
            FileIOAsyncParameters parameters)
        {
            OnFileCreationFailed(directory, exception, parameters);
        }

        private void OnFileCreationFailed(ICalriNiaDirectory directory, Exception exception,
            FileIOAsyncParameters parameters)
        {
            _multiUserService.DebugLogException(exception);
        }

        private void FileSharingService_ReceivedSharedContentProgress(RemoteModelData container, float progress)
        {
            container.SetProgress(progress);
        }

        private void FileSharingService_SharedContentUpdated(RemoteModelData[] sharedContentContainers)
        {
            _sceneManagementMediator.UpdatedRemoteContent(sharedContentContainers);
        }
        

        /// <summary>
        /// Inside a session, a local SharedClient model has its cloud file deleted first; then,
        /// with a sub-service, own shared content is destroyed in the network and removed from the
        /// remote list, while received content is only removed locally.
        /// </summary>
        public async UniTask DestroySharedContentAsync(SceneFileInfo sceneFileInfo)
        {
            if (!_multiUserService.IsInSession)
                return;
            if (sceneFileInfo.IsLocalImport && sceneFileInfo.IsRemoteModel &&
                sceneFileInfo.RemoteModelData.Mode == MultiUserMode.SharedClient)
            {
                await sceneFileInfo.RemoteModelData.File.DeleteAsync();
            }
            var service = _fileSharingService;
            if (service == null)
                return;
            if (sceneFileInfo.IsRemoteModel)
            {
                if (sceneFileInfo.IsLocalImport)
                {
                    service.DestroyOwnSharedContentInNetwork(sceneFileInfo.RemoteModelData);
                    service.TryRemoveRemoteContent(sceneFileInfo.RemoteModelData);
                }
                else
                {
                    service.RemoveReceivedRemoteContent(sceneFileInfo.RemoteModelData, false);
                }
            }
        }

        /// <summary>
        /// Ids are removed before the content is destroyed and the model leaves the shared
        /// registry; the current remote list is then pushed to the scene mediator so its view
        /// matches.
        /// </summary>
        public async Task StopSharingOfLocalFileAsync(SceneFileInfo sceneFileInfo)
        {
            RemoveNetworkIdsFromRegistry(sceneFileInfo);
            await DestroySharedContentAsync(sceneFileInfo);
            _sceneManagementMediator.SceneObjectRegistry.RemoveSharedModel(sceneFileInfo);

            var service = _fileSharingService;
            if (service == null)
                return;
            var sharedContent = service.GetRemoteContent();
            _sceneManagementMediator.UpdatedRemoteContent(sharedContent);
        }

        /// <summary>
        /// Only entry into a session is handled here; leaving it is handled by
        /// FileSharingService_DisconnectedFromSession.
        /// </summary>
        private async void MultiUserService_ConnectionStateChanged(ConnectionState connectionState)
        {
            if (_multiUserService.IsInSession)
            {
                CalnoDex.DebugLog("Creating transfer folders ", this);
                await PrepareLocalEnvironmentForConnection();
            }
        }

        /// <summary>
        /// Hosts return early; clients pass the id of the user who left to the sub-service.
        /// </summary>
        private void MultiUserService_OtherClientLeftSession(User user)
        {
            if (_multiUserService.IsHost)
                return;

            CalnoDex.DebugLog("Other user left session.", this);
            var sharingService = _fileSharingService;
            sharingService?.UpdateUserLeftSession(user.UserId);
        }

        /// <summary>
        /// The registry gets the connection id before the folders named after that id are created.
        /// </summary>
        private async UniTask PrepareLocalEnvironmentForConnection()
        {
            _sceneRegistry.OnConnectedToSession(_multiUserService.LocalConnectionId);
            await CreateLocalFileSharingDirectoriesAsync();
        }

        /// <summary>
        /// Removing upload info from every local file lets StartShare share them again in a later
        /// session; cloud copies are deleted before the local connection folder.
        /// </summary>
        private async void FileSharingService_DisconnectedFromSession(BaseFileSharingSubService subService)
        {
            CalnoDex.DebugLog("Sharing service disconnected. Cleaning up...", this);
            _sceneRegistry.UpdateDisconnectedFromSession();
            var localFiles = _sceneManagementMediator.GetLocalSceneFiles();
            foreach (var file in localFiles) 
                file.RemoveUploadInfo();

            await DeleteSharedFilesInTheCloudAsync();
            DeleteSharedFilesDirectory();
            
        }

        /// <summary>
        /// Selects successfully imported models that are local and shared through the cloud, and
        /// deletes their cloud files one at a time.
        /// </summary>
        private async Task DeleteSharedFilesInTheCloudAsync()
        {
            CalnoDex.DebugLog("Deleting shared content from cloud.", this);
            var modelFilesWithCloudData = _sceneManagementMediator.GetSuccessfullyImportedModels().ToList()
                .Where(info => info.IsLocalImport && info.IsRemoteModel && info.RemoteModelData.Mode == MultiUserMode.SharedClient).ToList();

            foreach (var info in modelFilesWithCloudData)
            {
                CalnoDex.DebugLog($"Deleting file {info}.", this);
                await info.RemoteModelData.File.DeleteAsync();
            }
        }

        /// <summary>
        /// Guards against a second concurrent delete; every exit path below resets it.
        /// </summary>
        private bool _isDeleting;
        private void DeleteSharedFilesDirectory()
        {
            
            if (_isDeleting)
                return;
            _isDeleting = true;
            CalnoDex.DebugLog("Deleting connection-id folders.");
            // An empty path means CreateLocalFileSharingDirectoriesAsync never ran, so there is
            // nothing to delete.
            if (string.IsNullOrEmpty(_connectionIdDirectoryPath))
            {
                _isDeleting = false;
                return;
            }
            if (!Directory.Exists(_connectionIdDirectoryPath))
            {
                _isDeleting = false;
                return;
            }
            try
            {
                // Recursive delete; on failure only the stack trace is logged, queued to the main
                // thread as a warning.
                Directory.Delete(_connectionIdDirectoryPath, true);
            }
            catch (Exception e)
            {
                var msg = e.StackTrace;
                CalnoDex.EnqueueActionToMainThreadQueue(() =>
                {
                    Debug.LogWarning(msg);
                });
            }

            _isDeleting = false;
        }

        /// <summary>
        /// Builds Temp/&lt;connection id&gt;/ReceivedFiles and Temp/&lt;connection
        /// id&gt;/ConvertedFiles on the thread pool; CreateDirectory accepts existing folders, so
        /// repeated calls are harmless, but each call makes a new received-files directory object.
        /// </summary>
        public async UniTask CreateLocalFileSharingDirectoriesAsync()
        {
            await Task.Run(() =>
            {
                Directory.CreateDirectory(_tempDirectoryPath);
                _connectionIdDirectoryPath = Path.Combine(_tempDirectoryPath, _multiUserService.LocalConnectionId.ToString());
                Directory.CreateDirectory(_connectionIdDirectoryPath);
                _receivedFilesDirectoryPath = Path.Combine(_connectionIdDirectoryPath, RECEIVED_FILES_DIRECTORY_NAME);
                Directory.CreateDirectory(_receivedFilesDirectoryPath);
                _convertedToSendDirectoryPath = Path.Combine(_connectionIdDirectoryPath, CONVERTED_TO_SEND_DIRECTORY_NAME);
                Directory.CreateDirectory(_convertedToSendDirectoryPath);
                _receivedFilesDirectory = new CalriNiaDirectory(_receivedFilesDirectoryPath, false);
            });
        }
        
        private void LicenseManagement_LicenseChanged()
        {
            UpdateLicenseState();
        }

        /// <summary>
        /// Demo mode is simply the absence of a valid space license, re-read on every license
        /// change event.
        /// </summary>
        private void UpdateLicenseState()
        {
            _isDemo = !_licenseManager.HasValidSpaceLicense;
        }

        /// <summary>
        /// Deletes the whole temp tree, every connection folder included; only
        /// DirectoryNotFoundException and IOException are caught, other exception types propagate.
        /// </summary>
        private void DeleteTempFolder()
        {
            try
            {
                if (Directory.Exists(_tempDirectoryPath)) Directory.Delete(_tempDirectoryPath, true);
            }
            catch (DirectoryNotFoundException e)
            {
                _multiUserService.DebugLogException(e);
            }
            catch (IOException e)
            {
                _multiUserService.DebugLogException(e);
            }
        }
        
        /// <summary>
        /// Public raisers let other code signal these events; OnSceneFileSharingPreparationFinished
        /// raises the same event as the private OnModelSharingPreparationFinished.
        /// </summary>
        public void OnNetworkIdsForOwnSharedContentAssigned(SceneFileInfo uploadedFile)
        {
            NetworkIdsForOwnSharedContentAssigned?.Invoke(uploadedFile);
        }

        public void OnSceneFileSharingPreparationFinished(SceneFileInfo uploadedFile)
        {
            ModelSharingPreparationFinished?.Invoke(uploadedFile);
        }
        
        private void OnModelSharingPreparationFinished(SceneFileInfo modelInfo)
        {
            ModelSharingPreparationFinished?.Invoke(modelInfo);
        }

        private void OnImportOfClientModelFinished(SceneFileInfo remoteModel)
        {
            CalnoDex.DebugLog("Network-Ids assigned...", this);
            ModelImportFinishedAndNetworkIDsAssigned?.Invoke(remoteModel);
        }

        private void OnNetworkIdsAssignedForLocalContent(SceneFileInfo modelInfo)
        {
            NetworkIdsForOwnSharedContentAssigned?.Invoke(modelInfo);
        }
        
        /// <summary>
        /// On quit, removes the temp folder with everything sent or received.
        /// </summary>
        private void OnApplicationQuit()
        {
            DeleteTempFolder();
        }
    }
}
