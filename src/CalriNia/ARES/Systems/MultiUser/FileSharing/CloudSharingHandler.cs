/*
 * Uploads converted scene model files to a cloud root directory one ticket at a time, and hands
 * each finished upload to the multi-user file sharing service. Callers of UploadModelToCloudAsync
 * wrap a file and its network identities in a ticket and put it on a shared queue. Whichever
 * caller is looping takes the next ticket only while none is pending. StartFileUploadAsync records
 * the file in SceneFileUploadLookUp, subscribes to the directory's upload events and starts the
 * upload without awaiting it. The completion handler matches lookup entries by path suffix,
 * finishes them through FinishUpload, removes them and clears the pending ticket so the next one
 * can start.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Definitions.GeneralCloudService;
using CalriNia.VeldeLin.Definitions.SceneManagement;
using CalriNia.VeldeLin.Utilities.FileIOUtils;
using CalriNia.Services.MultiUser;
using CalriNia.Services.MultiUser.FileSharing;
using CalriNia.Services.MultiUser.Photon.Core;

namespace CalriNia.ARES.Systems.MultiUser.FileSharing
{
    public class CloudSharingHandler
    {
        private readonly FileSharingMediator _mediator;
        /// <summary>
        /// Tickets waiting for upload, shared by all concurrent UploadModelToCloudAsync calls, so
        /// any caller's loop may dequeue another caller's ticket.
        /// </summary>
        private readonly ConcurrentQueue<CloudSharingTicket> _upLoadQueue = new();
        private MultiUserService _service => _mediator.MultiUserService;
        /// <summary>
        /// Set from dequeue until the completion handler or a failed root directory lookup clears
        /// it; it gates the queue so one upload runs at a time.
        /// </summary>
        public bool IsProcessingTicket => _pendingTicket != null;

        /// <summary>
        /// Must be assigned before any upload, since both StartFileUploadAsync and the completion
        /// handler resolve the cloud root directory through it and ReceivedFilesDirectory.
        /// </summary>
        public ICalriNiaGeneralCloudService CloudService;
        public ICalriNiaDirectory ReceivedFilesDirectory;

        private CloudSharingTicket _pendingTicket = null;
        private readonly object _ticketLock = new();

        /// <summary>
        /// In-flight uploads identified by their path relative to the root directory; every access
        /// here locks on the list itself because the queue loop and the upload event handlers both
        /// touch it.
        /// </summary>
        public  List<CloudFileInfo> SceneFileUploadLookUp = new();
        private CloudFileSharingSubService _fileSharingService => (CloudFileSharingSubService) _service.CloudSubServices.FileSharing;


        public CloudSharingHandler(FileSharingMediator mediator)
        {
            _mediator = mediator;
        }

        public async UniTask InitializeAsync()
        {
            // Yields once, then moves to the thread pool so directory creation does not run on the
            // calling thread.
            await UniTask.Yield();
            await UniTask.SwitchToTaskPool();
            await _mediator.CreateLocalFileSharingDirectoriesAsync();
        }

        public async UniTask UploadModelToCloudAsync(SceneFileInfo fileInfo,  IReadOnlyList<uint> networkIdentities)
        {
            CalnoDex.DebugLog("Uploading model to cloud...", this);
            await UniTask.Yield();
            await UniTask.SwitchToTaskPool();

            // Polls every 3 seconds while another ticket is pending, before enqueuing this one.
            while (IsProcessingTicket)
            {
                CalnoDex.DebugLog("Processing upload ticket. Delaying current ticket...", this);
                await UniTask.Delay(TimeSpan.FromSeconds(3));
            }

            CloudSharingTicket ticket = new CloudSharingTicket
            {
                FileInfo = fileInfo,
                NetworkIdentities = networkIdentities
            };
            CalnoDex.DebugLog("Adding upload ticket to upload queue.", this);
            _upLoadQueue.Enqueue(ticket);

            // Returns only once the queue is empty and no ticket is pending, so every queued
            // ticket, its own included, has been claimed and the last claimed upload has cleared.
            while (_upLoadQueue.Count > 0 || IsProcessingTicket)
            {
                if (IsProcessingTicket)
                {
                    CalnoDex.DebugLog("Upload queue busy. Delaying ticket...", this);
                    await UniTask.Delay(TimeSpan.FromSeconds(3));
                    continue;
                }

                CloudSharingTicket currentTicket = null;
                // Checking and claiming under one lock keeps two looping callers from both taking
                // a ticket at once.
                lock (_ticketLock)
                {
                    if (!IsProcessingTicket && _upLoadQueue.TryDequeue(out currentTicket))
                    {
                        _pendingTicket = currentTicket;
                    }
                }

                if (currentTicket != null)
                {
                    CalnoDex.DebugLog("Starting file upload...", this);
                    // Returns once the upload has been started, not finished; the loop then waits
                    // in the busy branch until the completion handler clears _pendingTicket.
                    await StartFileUploadAsync(currentTicket);
                }
            }
        }

        private async UniTask StartFileUploadAsync(CloudSharingTicket ticket)
        {
            SceneFileInfo uploadedFile = ticket.FileInfo;
            IReadOnlyList<uint> networkIdentities = ticket.NetworkIdentities;

            string uniqueId = _service.CurrentSessionInfo.UniqueId;
            string connectionId = _service.LocalConnectionId.ToString();

            // The root directory is resolved from the session's unique id and the local connection
            // id; the completion handler resolves it the same way to unsubscribe.
            if (!CloudService.TryGetRootDirectory(PreferredCloudBackend.Azure, ReceivedFilesDirectory, out ICalriNiaCloudDirectory cloudDirectory, uniqueId, connectionId))
            {
                CalnoDex.DebugLogError($"Couldn't get cloud root directory", this);
                // Clearing the pending ticket lets the queue loop move on to the next ticket.
                _pendingTicket = null;
                return;
            }

            ICalriNiaFile convertedFile = uploadedFile.FileConversionInfo.ConvertedFile;

            byte[] modelData = await convertedFile.OpenBinaryAsync();
            uploadedFile.FileUploadInfo.NetworkIdentities = networkIdentities;

            // The folder name is the CRC32 of the local source path as eight uppercase hex digits,
            // so files imported from the same path share a cloud folder; e.g. hash 1A2B3C4D and
            // display name model.glb give 1A2B3C4D/model.glb.
            string cloudFilePath = Crc32.GetAsHash<char>(uploadedFile.LocalModelData.ImportArgs.File.FullDisplayPath, "X8").Replace('\\','/') + "/" + convertedFile.DisplayName;

            CloudFileInfo cloudInfo = new()
            {
                RootDirectory = cloudDirectory,
                CloudFilePath = cloudFilePath,
                File = uploadedFile,
                UploadTicket = ticket
            };

            //If upload ticket is still not completed and file was not submitted so far, create upload task.
            //If multiple model files were made available with the sharing ticket, the Cloud file lookup would indicate, that the first model was uploaded already
            //so the second one would not be uploaded. If Ticket is still not finished, its pretty much guaranteed that previous file upload is in progress.
            bool alreadyUploading;
            lock (SceneFileUploadLookUp)
            {
                alreadyUploading = SceneFileUploadLookUp.Any(existingUpload => existingUpload.Path == cloudInfo.Path);
            }

            if (!alreadyUploading)
            {
                lock (SceneFileUploadLookUp)
                {
                    SceneFileUploadLookUp.Add(cloudInfo);
                }

                // Handlers are attached per upload and detached in the completion handler, so the
                // directory's progress and completion events reach this instance.
                cloudDirectory.OnUploadBinaryFileProgress += CloudDirectory_FileCreationProgress;
                cloudDirectory.OnUploadBinaryFileComplete += CloudDirectory_FileUploadComplete;
                // Not awaited; completion arrives through OnUploadBinaryFileComplete.
                cloudDirectory.CreateBinaryFileInAsyncTask(cloudFilePath, modelData);
            }
        }


        private void CloudDirectory_FileCreationProgress(object sender, UploadProgressEventArgs args)
        {
            List<CloudFileInfo> uploaded;
            lock (SceneFileUploadLookUp)
            {
                // Matches by suffix because the event reports the full remote path while the
                // lookup stores the path relative to the root directory.
                uploaded = SceneFileUploadLookUp.Where(fileInfo => args.RemoteFilePath.EndsWith(fileInfo.Path)).ToList();
            }

            foreach (CloudFileInfo fileInfo in uploaded)
            {
                UploadInfo uploadInfo = fileInfo.File.FileUploadInfo;
                if (uploadInfo.Progress <= args.Percentage)
                {
                    // The percentage is scaled to a fraction, e.g. 45 becomes 0.45.
                    uploadInfo.Progress = args.Percentage / 100f;
                }
            }
        }

        private void CloudDirectory_FileUploadComplete(object sender, UploadFinishedEventArgs args)
        {
            CalnoDex.DebugLog("File upload to cloud finished.", this);

            // Without the file sharing sub-service nothing can be registered, so the event is
            // ignored.
            if (_fileSharingService == null) return;

            string serverSessionId = _service.CurrentSessionInfo.UniqueId;
            string clientSessionId = _service.LocalConnectionId.ToString();

            if (!CloudService.TryGetRootDirectory(PreferredCloudBackend.Azure, ReceivedFilesDirectory, out ICalriNiaCloudDirectory cloudDirectory, serverSessionId, clientSessionId))
            {
                CalnoDex.DebugLogError($"Couldn't get cloud root directory", this);
                return;
            }

            //Unsubscribe events.
            cloudDirectory.OnUploadBinaryFileProgress -= CloudDirectory_FileCreationProgress;
            cloudDirectory.OnUploadBinaryFileComplete -= CloudDirectory_FileUploadComplete;

            //Find confirmed uploaded files that were connected to uploaded path via upload ticket. 
            List<CloudFileInfo> sharedFiles;
            lock (SceneFileUploadLookUp)
            {
                sharedFiles = SceneFileUploadLookUp.Where(upload => args.CloudFile.FullSystemPath.EndsWith(upload.Path)).ToList();
            }

            if (sharedFiles.Count == 0)
            {
                return;
            }

            List<CloudFileInfo> confirmedFiles = new();
            ICalriNiaFile cloudFile = args.CloudFile;
            CloudFileSharingSubService sharingService = _fileSharingService;

            foreach (CloudFileInfo uploaded in sharedFiles)
            {
                confirmedFiles.Add(uploaded);
                FinishUpload(sharingService, uploaded.File, cloudFile);
            }

            // Removing the confirmed entries frees their paths, so the same file can be uploaded
            // again later.
            lock (SceneFileUploadLookUp)
            {
                foreach (CloudFileInfo confirmedFile in confirmedFiles)
                {
                    SceneFileUploadLookUp.Remove(confirmedFile);
                }
            }

            // Releases the queue so a waiting UploadModelToCloudAsync loop can claim the next
            // ticket.
            _pendingTicket = null;
        }

        private void FinishUpload(CloudFileSharingSubService sharingService, SceneFileInfo uploadedFile, ICalriNiaFile cloudFile)
        {
            IReadOnlyList<uint> networkIdentities = uploadedFile.FileUploadInfo.NetworkIdentities;
            // Registration with the sharing service runs on the calling thread; the state changes
            // that follow are queued to the main thread.
            RemoteModelData sharedContentContainer = sharingService.AddContentToShare(uploadedFile, networkIdentities, cloudFile);

            // Progress is forced to 1, and the cloud file is bound to the container with the local
            // source path. The mediator then hears that network ids were assigned before it hears
            // that preparation finished.
            CalnoDex.EnqueueActionToMainThreadQueue(() =>
            {
                uploadedFile.FileUploadInfo.Progress = 1;
                sharedContentContainer.SetFile(cloudFile, uploadedFile.LocalModelData.ImportArgs.File.FullDisplayPath);
                _mediator.OnNetworkIdsForOwnSharedContentAssigned(uploadedFile);
                _mediator.OnSceneFileSharingPreparationFinished(uploadedFile);
            });
        }
    }
}
