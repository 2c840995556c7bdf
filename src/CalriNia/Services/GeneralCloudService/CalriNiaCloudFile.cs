using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.Services.GeneralCloudService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Definitions.GeneralCloudService;
using System.Threading.Tasks;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace CalriNia.Services.GeneralCloudService
{
    /// <summary>
    /// Remote cloud file. Implements the <see cref="ICalriNiaCloudFile"/> interface.
    /// </summary>
    public class CalriNiaCloudFile : ICalriNiaCloudFile
    {
        /// <summary>
        /// Cloud Service, which is in charge for dealing with remote operations
        /// </summary>
        private readonly ICalriNiaGeneralCloudService _generalCloudService;

        /// <inheritdoc/>
        public PreferredCloudBackend PreferredCloudStorageBackend
        {
            get
            {
                return GetPreferedRemoteStorageBackend();
            }
        }

        /// <summary>
        /// Holds the preferred cloud backend for storing and retrieving data from remote storages 
        /// </summary>
        private readonly PreferredCloudBackend _preferredRemoteStorageBackend;

        /// <summary>
        /// File name without extension
        /// </summary>
        public string DisplayName { get; private set; }

        /// <summary>
        /// File name without displayPath
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        /// Path name which is sufficient for the user representation
        /// </summary>
        public string FullDisplayPath { get; private set; }

        /// <summary>
        /// Path which is needed for Remote and local operations
        /// </summary>
        public string FullSystemPath { get; private set; }

        /// <summary>
        /// File extension
        /// </summary>
        public string Extension { get; private set; }

        /// <summary>
        /// Local target directory to store remote data
        /// </summary>
        public ICalriNiaDirectory LocalTargetDirectory { get; }


        /// <summary>
        /// Whether this cloud file object was created by URL or by path
        /// </summary>
        public readonly bool createdByURL;
        /// <summary>
        /// Constructor of the <see cref="CalriNiaCloudFile"/>
        /// </summary>
        /// <remarks>
        /// This constructor is usually called with a display path (a relative path from any Cloud root with "/" instead of "\\")
        /// </remarks>
        public CalriNiaCloudFile(ICalriNiaGeneralCloudService cloudService, PreferredCloudBackend preferredCloud, ICalriNiaDirectory localTargetDirectory, string filePathWithoutRoot, byte[] data)
        {
            this._generalCloudService = cloudService;
            this._preferredRemoteStorageBackend = preferredCloud;

            // Takes the text after the last dot: "models/scan.glb" gives ".glb", but with no dot
            // at all the whole path follows the dot.
            Extension = $".{filePathWithoutRoot.Split('.').Last()}";
            // Splits on both separators, so "models/scan.glb" and "models\scan.glb" both give
            // "scan.glb", extension included.
            DisplayName = filePathWithoutRoot.Split('/', '\\').Last();
            FileName = DisplayName;

            LocalTargetDirectory = localTargetDirectory;

            FullDisplayPath   = filePathWithoutRoot;
            FullSystemPath    = filePathWithoutRoot;
            createdByURL      = false;
        }

        /// <summary>
        /// Same derivation as the constructor above, but keeps the given presigned URL and marks
        /// the file as created by URL.
        /// </summary>
        public CalriNiaCloudFile(ICalriNiaGeneralCloudService cloudService, PreferredCloudBackend preferredCloud, ICalriNiaDirectory localTargetDirectory, string filePathWithoutRoot, string presignedUrl)
        {
            this._generalCloudService = cloudService;
            this._preferredRemoteStorageBackend = preferredCloud;
            this._preSignedUrl = presignedUrl;

            Extension = $".{filePathWithoutRoot.Split('.').Last()}";
            DisplayName = filePathWithoutRoot.Split('/', '\\').Last();
            FileName = DisplayName;

            LocalTargetDirectory = localTargetDirectory;

            FullDisplayPath   = filePathWithoutRoot;
            FullSystemPath    = filePathWithoutRoot;
            createdByURL      = true;
        }

        /// <summary>
        /// Constructor of the <see cref="CalriNiaCloudFile"/>
        /// </summary>
        /// <remarks>
        /// This constructor is usually called with a system path. It is basically the same as <see cref="CalriNiaCloudDirectory(string, PreferredCloudBackend, ICalriNiaDirectory, bool, bool)"/>. 
        /// It is important that the directory string is separated with "/" and not with "\\"
        /// </remarks>
        public CalriNiaCloudFile(ICalriNiaGeneralCloudService cloudService, PreferredCloudBackend preferredCloud, ICalriNiaDirectory localTargetDirectory, string sourceFullDisplayPath, string directoryName, string fileName, string presignedUrl = null)
        {
            this._generalCloudService = cloudService;
            this._preferredRemoteStorageBackend = preferredCloud;
            this._preSignedUrl = presignedUrl;

            // Path helpers give the extension and name: fileName "scan.glb" gives ".glb".
            Extension = Path.GetExtension(fileName);
            DisplayName = Path.GetFileName(sourceFullDisplayPath);
            FileName = fileName;

            LocalTargetDirectory = localTargetDirectory;

            FullDisplayPath   = sourceFullDisplayPath;
            // Joined with a backslash: directoryName "models" and fileName "scan.glb" give
            // "models\scan.glb".
            FullSystemPath    = $"{directoryName}\\{fileName}";
            // Counts as created by URL only when a non-blank URL is passed; null and whitespace do
            // not.
            createdByURL      = !String.IsNullOrWhiteSpace(presignedUrl);
        }

        /// <summary>
        /// Returns the used remote storage backend, which was used to create the file
        /// </summary>
        private PreferredCloudBackend GetPreferedRemoteStorageBackend()
        {
            return this._preferredRemoteStorageBackend;
        }

        // cache
        private string _preSignedUrl = null;

        /// <inheritdoc/>
        /// <remarks>
        /// If the PreSignedUrl was not generated before, it will generate one with expiration of 120 seconds
        /// </remarks>
        public string PreSignedUrl() 
        {
            // When the service is not ready this returns null even if a URL is already cached.
            if (!_generalCloudService.IsReadyToUse(PreferredCloudStorageBackend))
            {
                return null;
            }

            // A blank cached value is treated as missing and replaced by a fresh one from the
            // service.
            if (String.IsNullOrWhiteSpace(this._preSignedUrl))
            {
                this._preSignedUrl = this._generalCloudService.CreateDownloadURL(this, TimeSpan.FromSeconds(120).TotalHours);
            }

            return this._preSignedUrl;
        }

        /// <inheritdoc/>
        public ICalriNiaDirectory GetDirectory()
        {
            if (!_generalCloudService.IsReadyToUse(PreferredCloudStorageBackend))
            {
                return null;
            }

            // [remove filename from the end of display path, don't need a "\\" or "/"]
            string directoryDisplayPath = FullDisplayPath.Remove(FullDisplayPath.Length-DisplayName.Length, DisplayName.Length);
            // Cuts DisplayName off the end and keeps the separator: "models/scan.glb" (15 chars)
            // minus "scan.glb" (8) gives "models/". This needs FullDisplayPath to end with
            // DisplayName.
            return _generalCloudService.GetDirectory(directoryDisplayPath);
        }

        /// <inheritdoc/>
        public async Task<byte[]> OpenBinaryAsync(Action<ICalriNiaFile, byte[], FileIOAsyncParameters>           onOpenBinarySucceeded = null,
                                                         Action<ICalriNiaFile, System.Exception, FileIOAsyncParameters> onOpenBinaryFailed    = null,
                                                         FileIOAsyncParameters                                    parameters            = null,
                                                         bool                                                     invokeInMainThread    = true)
        {
            if (!_generalCloudService.IsReadyToUse(PreferredCloudStorageBackend))
            {
                HandleActionInvoke(() => onOpenBinaryFailed?.Invoke(this, new Exception($"Cloud service is not ready to use!"), parameters), invokeInMainThread);
                return null;
            }

            // A local copy, when present, is used and no download is made; null means there is
            // none and the file is fetched remotely.
            var data = await _generalCloudService.TryLoadFileFromLocalDownloadFolderAsync(this);

            if (data != null)
            {
                HandleActionInvoke(() => onOpenBinarySucceeded?.Invoke(this, data, parameters), invokeInMainThread);
                return data;
            }

            var output = await _generalCloudService.DownloadFile(this);
            if (output == null)
            {
                HandleActionInvoke(() => onOpenBinaryFailed?.Invoke(this, new Exception($"Could not load binary file"), parameters), invokeInMainThread);
            }
            else
            {
                HandleActionInvoke(() => onOpenBinarySucceeded?.Invoke(this, output, parameters), invokeInMainThread);
            }

            // A failed download still returns null to the caller after queuing the failure
            // callback.
            return output;
        }

        /// <inheritdoc/>
        public void DeleteInAsyncTask(Action<ICalriNiaFile, string, FileIOAsyncParameters>           onFileDeleteSucceeded = null,
                                             Action<ICalriNiaFile, System.Exception, FileIOAsyncParameters> onFileDeleteFailed    = null,
                                             FileIOAsyncParameters                                    parameters            = null,
                                             bool                                                     invokeInMainThread    = true)
        {
            if (!_generalCloudService.IsReadyToUse(PreferredCloudStorageBackend))
            {
                HandleActionInvoke(() => onFileDeleteFailed?.Invoke(this, new Exception($"Cloud service is not ready to use!"), parameters), invokeInMainThread);
                return;
            }

            // The task is not returned or awaited; results reach the caller only through the
            // callbacks.
            Task.Run(async () => 
            {
                return await this.DeleteAsync(onFileDeleteSucceeded, onFileDeleteFailed, parameters, invokeInMainThread);
            });
        }

        /// <inheritdoc/>
        public async Task<bool> DeleteAsync(Action<ICalriNiaFile, string, FileIOAsyncParameters>           onFileDeleteSucceeded = null,
                                                   Action<ICalriNiaFile, System.Exception, FileIOAsyncParameters> onFileDeleteFailed    = null,
                                                   FileIOAsyncParameters                                    parameters            = null,
                                                   bool                                                     invokeInMainThread    = true)
        {
            if (!_generalCloudService.IsReadyToUse(PreferredCloudStorageBackend))
            {
                HandleActionInvoke(() => onFileDeleteFailed?.Invoke(this, new Exception($"Cloud service is not ready to use!"), parameters), invokeInMainThread);
                return false;
            }

            // The local copy is deleted first and its result counts on every path.
            bool localDeleted = await _generalCloudService.DeleteFileLocalAsync(this);

            // Files created from a URL only have their local copy removed; the remote object is
            // not touched.
            if (this.createdByURL)
            {
                if (localDeleted)
                {
                    HandleActionInvoke(() => onFileDeleteSucceeded?.Invoke(this, this.FullSystemPath, parameters), invokeInMainThread);
                }
                else
                {
                    HandleActionInvoke(() => onFileDeleteFailed?.Invoke(this, new Exception($"Local cloud file deletion failed"), parameters), invokeInMainThread);
                }
                
                return localDeleted;
            }

            var deleted = await _generalCloudService.DeleteFileAsync(this);
            if (deleted && localDeleted)
            {
                HandleActionInvoke(() => onFileDeleteSucceeded?.Invoke(this, this.FullSystemPath, parameters), invokeInMainThread);
            }
            else
            {
                HandleActionInvoke(() => onFileDeleteFailed?.Invoke(this, new Exception($"Remote file deletion failed"), parameters), invokeInMainThread);
            }

            // True only when both the remote and the local deletion succeeded.
            return deleted && localDeleted;
        }

        /// <inheritdoc/>
        public async Task<bool> ExistsAsync(Action<ICalriNiaFile, bool, FileIOAsyncParameters> onExist = null, FileIOAsyncParameters parameters = null, bool invokeInMainThread = true)
        {
            if (!_generalCloudService.IsReadyToUse(PreferredCloudStorageBackend))
            {
                HandleActionInvoke(() => onExist?.Invoke(this, false, parameters), invokeInMainThread);
                return false;
            }

            var exists = await _generalCloudService.ExistsRemoteAsync(this);
            HandleActionInvoke(() => onExist?.Invoke(this, exists, parameters), invokeInMainThread);

            return exists;
        }

        /// <summary>
        /// Executes the given action in the main thread
        /// </summary>
        /// <param name="action">Action to execute in main thread</param>
        private void HandleActionInvoke(Action action, bool invokeInMainThread)
        {
            if (invokeInMainThread)
            {
                CalnoDex.EnqueueActionToMainThreadQueue(action);
            }
            else
            {
                action?.Invoke();
            }
        }

        /// <inheritdoc cref="ICalriNiaCloudFile.ExistsAsync(Action{ICalriNiaFile, bool, FileIOAsyncParameters}, FileIOAsyncParameters, bool)"/>
        public bool Exists()
        {
            if (!_generalCloudService.IsReadyToUse(PreferredCloudStorageBackend))
            {
                return false;
            }

            // Task.Run keeps ExistsAsync's continuations off the calling thread's context while
            // Result blocks; no callback is passed.
            return Task.Run(async () => await ExistsAsync(null, null)).Result;
        }
    }
}
