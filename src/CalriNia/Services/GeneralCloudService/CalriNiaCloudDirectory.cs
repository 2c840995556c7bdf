/*
 * Models one directory on a remote cloud backend and hands each operation to the general cloud
 * service resolved from CalnoDex in the constructor, passing itself so the service knows which
 * remote path to act on. Most public methods first ask the service whether the chosen backend is
 * ready and fail early if not. Callback-style methods report through optional success and failure
 * delegates, which HandleActionInvoke either queues to the main thread or runs inline. The
 * WithResult methods wrap the same outcomes in an IOResult. During an upload the directory
 * subscribes to the service's progress and finished events and relays them through its own handler
 * properties.
 */
using System;
using System.Linq;
using System.IO;
using System.Threading.Tasks;

using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Definitions.GeneralCloudService;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;

namespace CalriNia.Services.GeneralCloudService
{
    /// <summary>
    /// CalriNia implementation of a Cloud directory. This class implements the <see cref="ICalriNiaCloudDirectory"/> interface.
    /// </summary>
    public class CalriNiaCloudDirectory : ICalriNiaCloudDirectory
    {
        /// <summary>
        /// Presigned URL to download this directory
        /// </summary>
        private string _presignedUrl = null;

        /// <summary>
        /// Parent directory of this directory. Null if there is no direct parent, e.g. when this directory represents a cloud root
        /// </summary>
        private ICalriNiaDirectory _parentDirectory = null;

        /// <summary>
        /// Name to display. Provides a more user-friendly name than <see cref="FullDisplayPath"/> does.
        /// </summary>
        public string DisplayName { get; }

        /// <summary>
        /// File name.
        /// </summary>
        public string FileName { get; }

        /// <summary>
        /// Friendly path that an user should see (easier to read). Same as <see cref="DisplayName"/>
        /// </summary>
        public string FullDisplayPath { get; private set; }

        /// <summary>
        /// System path to use on the remote cloud storage system.
        /// </summary>
        public string FullSystemPath { get; private set; }

        /// <summary>
        /// Local directory describing where cloud files are stored
        /// </summary>
        internal readonly ICalriNiaDirectory LocalTargetDirectory = null;

        /// <summary>
        /// Holds the preferred cloud backend for storing and retrieving data from remote storages 
        /// </summary>
        public PreferredCloudBackend PreferredCloudStorageBackend { get; }

        /// <summary>
        /// Cloud Service, which is in charge for dealing with remote operations
        /// </summary>
        private readonly ICalriNiaGeneralCloudService _generalCloudService;

        /// <inheritdoc/>
        public EventHandler<UploadProgressEventArgs> OnUploadBinaryFileProgress { get; set; }

        /// <inheritdoc/>
        public EventHandler<UploadFinishedEventArgs> OnUploadBinaryFileComplete { get; set; }

        /// <inheritdoc />
        /// <remarks>
        /// If url is not already generated, it will generate one.
        /// </remarks>
        public string PreSignedUrl 
        { 
            get 
            { 
                // Returns the stored URL when one is set. Otherwise it asks the service for a new
                // one on each read and does not keep it. The lifetime is passed in hours: 120
                // seconds becomes 120 / 3600 ≈ 0.0333.
                return _presignedUrl ?? _generalCloudService.CreateDownloadURL(this, TimeSpan.FromSeconds(120).TotalHours); 
            } 
        }

        /// <summary>
        /// Constructor of <see cref="CalriNiaCloudDirectory"/>
        /// </summary>
        /// <param name="path">Absolute path to use</param>
        /// <param name="remoteCloudBackend">Cloud Backend to use. e.g.: AWS</param>
        /// <param name="isDisplayPath">Internal usage. Specifies if the path parameter is a display path or system path</param>
        /// <param name="isVirtual">Specifies if this interface represents a existing directory or if it is just resembling one</param>
        public CalriNiaCloudDirectory(string              path, 
                                       PreferredCloudBackend remoteCloudBackend, 
                                       ICalriNiaDirectory   localTargetDirectory, 
                                       bool                  isDisplayPath = true,
                                       bool                  isVirtual     = false)
        {
            // The service is fetched once here and shared by every later call on this instance.
            _generalCloudService      = CalnoDex.GetService<ICalriNiaGeneralCloudService>();
            PreferredCloudStorageBackend = remoteCloudBackend;
            LocalTargetDirectory         = localTargetDirectory;
            _isVirtual                   = isVirtual;

            // A display path is kept as DisplayName and converted by the service into the
            // backend-specific FileName. A system path is stored as FileName directly, and
            // DisplayName then stays null.
            if (isDisplayPath)
            {
                DisplayName = path;
                FileName    = _generalCloudService.MapDisplayToSystemPath(DisplayName, remoteCloudBackend);
            }
            else
            {
                FileName = path;
            }
        }

        /// <inheritdoc/>
        public bool IsVirtual { get { return this._isVirtual; } }

        /// <summary>
        /// Whether this directory only resembles a directory instead of representing an existing one
        /// </summary>
        private bool _isVirtual = false;

        /// <inheritdoc />
        public ICalriNiaDirectory GetParentDirectory()
        {
            return this._parentDirectory;
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return this.FullDisplayPath;
        }

        /// <inheritdoc/>
        public async Task<ICalriNiaDirectory> GetSubDirectoryAsync(string                                                           directoryName,
                                                                           Action<ICalriNiaDirectory, FileIOAsyncParameters>           onDirectoryRetrievalSucceeded = null,
                                                                           Action<ICalriNiaDirectory, System.Exception, FileIOAsyncParameters> onDirectoryRetrievalFailed    = null,
                                                                           FileIOAsyncParameters                                        parameters                    = null,
                                                                           bool                                                         invokeInMainThread            = true)
        {
            // Fails through the callback and returns null when the backend is not ready, so
            // callers must handle a null result as well as the failure delegate.
            if (!_generalCloudService.IsReadyToUse(PreferredCloudStorageBackend))
            {
                HandleActionInvoke(() => onDirectoryRetrievalFailed?.Invoke(this, new Exception($"CloudService is not ready to use!"), parameters), invokeInMainThread);
                return null;
            }

            // Lists the whole directory on the remote side on each call; no listing is cached
            // between lookups.
            var dirs = await _generalCloudService.GetDirectoryContentAsync(this);
            foreach (var dir in dirs.Directories)
            {
                // Matching is by suffix of DisplayName, and the first match in listing order wins:
                // asking for "data" in a listing of "a/metadata" then "a/data" returns
                // "a/metadata".
                if (dir.DisplayName.EndsWith(directoryName))
                {
                    // The success callback receives the match, as the return value does.
                    HandleActionInvoke(() => onDirectoryRetrievalSucceeded?.Invoke(dir, parameters), invokeInMainThread);
                    return dir;
                }
            }
            
            // Reached when no listed subdirectory matches, including when the listing holds no
            // directories.
            HandleActionInvoke(() => onDirectoryRetrievalFailed?.Invoke(this, new Exception("Could not load the specific subdirectory"), parameters), invokeInMainThread);
            return null;
        }

        /// <inheritdoc/>
        public void CreateBinaryFileInAsyncTask(string                                                           fileName,
                                                       byte[]                                                           content,
                                                       Action<ICalriNiaDirectory, ICalriNiaFile, FileIOAsyncParameters>           onFileCreationSucceeded = null,
                                                       Action<ICalriNiaDirectory, System.Exception, FileIOAsyncParameters> onFileCreationFailed    = null,
                                                       FileIOAsyncParameters                                        parameters              = null,
                                                       bool                                                         invokeInMainThread      = true)
        {
            // The readiness check runs synchronously, so a not-ready backend is reported before
            // any background work starts.
            if (!_generalCloudService.IsReadyToUse(PreferredCloudStorageBackend))
            {
                HandleActionInvoke(() => onFileCreationFailed?.Invoke(this, new Exception($"CloudService is not ready to use!"), parameters), invokeInMainThread);
                return;
            }

            // The task is started and not awaited, so this method returns at once and the created
            // file or failure is reported only through the callbacks. CreateBinaryFileAsync checks
            // readiness again inside the task.
            Task.Run(async () =>
            {
                return await this.CreateBinaryFileAsync(fileName, content, onFileCreationSucceeded, onFileCreationFailed, parameters, invokeInMainThread);
            });
        }

        /// <inheritdoc/>
        public async Task<ICalriNiaFile> CreateBinaryFileAsync(string                                                           fileName,
                                                                       byte[]                                                           content,
                                                                       Action<ICalriNiaDirectory, ICalriNiaFile, FileIOAsyncParameters>           onFileCreationSucceeded = null,
                                                                       Action<ICalriNiaDirectory, System.Exception, FileIOAsyncParameters> onFileCreationFailed    = null,
                                                                       FileIOAsyncParameters                                        parameters              = null,
                                                                       bool                                                         invokeInMainThread      = true)
        {
            if (!_generalCloudService.IsReadyToUse(PreferredCloudStorageBackend))
            {
                HandleActionInvoke(() => onFileCreationFailed?.Invoke(this, new Exception($"CloudService is not ready to use!"), parameters), invokeInMainThread);
                return null;
            }

            // Subscribes before the upload starts so progress raised while it runs reaches
            // OnUploadBinaryFileProgress and OnUploadBinaryFileComplete. These are the service's
            // events, so while subscribed this directory relays whatever upload events that
            // service raises.
            _generalCloudService.UploadProgressUpdateEvent += UploadProgress;
            _generalCloudService.UploadFinishedEvent += UploadBinaryFileComplete;

            // This directory is passed as the remote parent and LocalTargetDirectory as the local
            // target; a null return means the creation failed.
            var createdFile = await _generalCloudService.CreateBinaryFileAsync(fileName, content, this, LocalTargetDirectory);
            if (createdFile != null)
            {
                HandleActionInvoke(() => onFileCreationSucceeded?.Invoke(this, createdFile, parameters), invokeInMainThread);

                // Handlers are detached on both the success and failure paths; since each call
                // subscribes with +=, skipping this would add another relay per upload and fire
                // the handler properties repeatedly.
                _generalCloudService.UploadProgressUpdateEvent -= UploadProgress;
                _generalCloudService.UploadFinishedEvent       -= UploadBinaryFileComplete;

                return createdFile;
            }

            // The failure message names the requested fileName so the callback can tell which
            // upload failed.
            HandleActionInvoke(() => onFileCreationFailed?.Invoke(this, new Exception($"Could not create cloud file: {fileName}"), parameters), invokeInMainThread);
            
            _generalCloudService.UploadProgressUpdateEvent -= UploadProgress;
            _generalCloudService.UploadFinishedEvent       -= UploadBinaryFileComplete;

            return null;
        }

        /// <summary>
        /// Internal redirection, so users can still hook up to the <see cref="OnUploadBinaryFileProgress"/> event
        /// </summary>
        /// <param name="sender">object who sent the event</param>
        /// <param name="e">upload progress arguments</param>
        private void UploadProgress(object sender, UploadProgressEventArgs e)
        {
            // Re-raises with this directory as sender, so subscribers see the directory rather
            // than the service.
            this.OnUploadBinaryFileProgress?.Invoke(this, e);
        }

        /// <summary>
        /// Internal redirection, so users can still hook up to the <see cref="OnUploadBinaryFileComplete"/> event
        /// </summary>
        /// <param name="sender">object who sent the event</param>
        /// <param name="e">upload finished arguments</param>
        private void UploadBinaryFileComplete(object sender, UploadFinishedEventArgs e)
        {
            // Same relay for the finished event; the event arguments are passed through unchanged.
            this.OnUploadBinaryFileComplete?.Invoke(this, e);
        }

        /// <inheritdoc/>
        public async Task<bool> ExistsAsync(Action<ICalriNiaDirectory, bool, FileIOAsyncParameters> onExist = null, 
                                                   FileIOAsyncParameters               parameters = null, 
                                                   bool                                invokeInMainThread = true)
        {
            // Unlike the other methods, a not-ready backend returns false here without calling
            // onExist.
            if (!_generalCloudService.IsReadyToUse(PreferredCloudStorageBackend))
            {
                return false;
            }

            // An empty FullSystemPath is answered with false locally, without a remote query.
            if (string.IsNullOrEmpty(FullSystemPath))
            {
                HandleActionInvoke(() => onExist?.Invoke(this, false, parameters), invokeInMainThread);
                return false;
            }

            // Otherwise the remote side decides, and the result goes both to onExist and to the
            // caller.
            var exists = await _generalCloudService.ExistsRemoteAsync(this);

            HandleActionInvoke(() => onExist?.Invoke(this, exists, parameters), invokeInMainThread);

            return exists;
        }

        /// <inheritdoc/>
        public async Task<IOResult<ICalriNiaDirectory>> GetSubDirectoryWithResultAsync(string directoryName)
        {
            var result = new IOResult<ICalriNiaDirectory>();
            // Calls the callback variant with no callbacks and invokeInMainThread false, so only
            // the return value matters. A null directory, whether from a not-ready backend or no
            // match, becomes a failed result.
            var directory = await GetSubDirectoryAsync(directoryName, null, null, null, false);
            if (directory != null)
            {
                result.Succeed(directory);
            }
            else
            {
                // The message includes both the requested name and this directory's display path.
                result.Fail($"Could not load the subdirectory {directoryName} of {FullDisplayPath}");
            }
            return result;
        }

        /// <inheritdoc/>
        public async Task<ICalriNiaFile> GetFileAsync(string                                                           fileName,
                                                      Action<ICalriNiaDirectory, ICalriNiaFile, FileIOAsyncParameters>           onFileRetrievalSucceeded = null,
                                                      Action<ICalriNiaDirectory, System.Exception, FileIOAsyncParameters> onFileRetrievalFailed    = null,
                                                      FileIOAsyncParameters                                        parameters               = null,
                                                      bool                                                         invokeInMainThread       = true)
        {
            if (!_generalCloudService.IsReadyToUse(PreferredCloudStorageBackend))
            {
                HandleActionInvoke(() => onFileRetrievalFailed?.Invoke(this, new Exception($"CloudService is not ready to use!"), parameters), invokeInMainThread);
                return null;
            }

            // Like GetSubDirectoryAsync: the first listed file whose display name ends with fileName.
            var content = await _generalCloudService.GetDirectoryContentAsync(this);
            // The null-conditional covers a null listing, and the DisplayName check skips unnamed
            // files; both lead to the failure path below.
            var file = content?.Files.FirstOrDefault(f => f.DisplayName != null && f.DisplayName.EndsWith(fileName));
            if (file != null)
            {
                HandleActionInvoke(() => onFileRetrievalSucceeded?.Invoke(this, file, parameters), invokeInMainThread);
                return file;
            }

            HandleActionInvoke(() => onFileRetrievalFailed?.Invoke(this, new Exception($"Could not load the cloud file: {fileName}"), parameters), invokeInMainThread);
            return null;
        }

        /// <inheritdoc/>
        public async Task<ICalriNiaDirectoryContent> GetDirectoryContentAsync(Action<ICalriNiaDirectory, ICalriNiaDirectoryContent, FileIOAsyncParameters> onDirectoryContentCreationSucceeded = null,
                                                                              Action<ICalriNiaDirectory, System.Exception, FileIOAsyncParameters>         onDirectoryContentCreationFailed    = null,
                                                                              FileIOAsyncParameters                                                parameters                          = null,
                                                                              bool                                                                 invokeInMainThread                  = true)
        {
            if (!_generalCloudService.IsReadyToUse(PreferredCloudStorageBackend))
            {
                HandleActionInvoke(() => onDirectoryContentCreationFailed?.Invoke(this, new Exception($"CloudService is not ready to use!"), parameters), invokeInMainThread);
                return null;
            }

            // A null content from the service is the only failure signal here; an empty listing
            // still counts as success.
            var content = await _generalCloudService.GetDirectoryContentAsync(this);
            if (content != null)
            {
                HandleActionInvoke(() => onDirectoryContentCreationSucceeded?.Invoke(this, content, parameters), invokeInMainThread);
                return content;
            }

            HandleActionInvoke(() => onDirectoryContentCreationFailed?.Invoke(this, new Exception($"Could not list the cloud directory: {FullDisplayPath}"), parameters), invokeInMainThread);
            return null;
        }

        /// <inheritdoc/>
        public async Task<IOResult<ICalriNiaDirectory>> CreateDirectoryWithResultAsync(string directoryName)
        {
            var result = new IOResult<ICalriNiaDirectory>();
            // No callbacks here: readiness and creation failures are both reported only through
            // the IOResult messages.
            if (!_generalCloudService.IsReadyToUse(PreferredCloudStorageBackend))
            {
                result.Fail("CloudService is not ready to use!");
                return result;
            }

            // Forwards LocalTargetDirectory so the service receives the same local target this
            // directory was built with.
            var createdDirectory = await _generalCloudService.CreateDirectoryAsync(this, directoryName, LocalTargetDirectory);
            if (createdDirectory != null)
            {
                result.Succeed(createdDirectory);
            }
            else
            {
                result.Fail($"Could not create the cloud directory {directoryName} in {FullDisplayPath}");
            }
            return result;
        }

        /// <inheritdoc/>
        public async Task<IOResult> DeleteWithResultAsync()
        {
            var result = new IOResult();
            if (!_generalCloudService.IsReadyToUse(PreferredCloudStorageBackend))
            {
                result.Fail("CloudService is not ready to use!");
                return result;
            }

            // The service's boolean is the only outcome signal; this instance keeps no state
            // marking itself as deleted.
            if (await _generalCloudService.DeleteDirectoryAsync(this))
            {
                result.Succeed();
            }
            else
            {
                result.Fail($"Could not delete the cloud directory {FullDisplayPath}");
            }
            return result;
        }

        /// <summary>
        /// Executes the given action in the main thread
        /// </summary>
        /// <param name="action">Action to execute in main thread</param>
        private void HandleActionInvoke(Action action, bool invokeInMainThread)
        {
            // With invokeInMainThread true, the action is queued through CalnoDex and runs later,
            // so a callback may fire after the async method has already returned its value.
            if (invokeInMainThread)
            {
                CalnoDex.EnqueueActionToMainThreadQueue(action);
            }
            else
            {
                // Otherwise the callback runs inline on whichever thread reached this point.
                action?.Invoke();
            }
        }

        /// <inheritdoc cref="ICalriNiaCloudDirectory.ExistsAsync(Action{ICalriNiaDirectory, bool, FileIOAsyncParameters}, FileIOAsyncParameters, bool)"/>
        public bool Exists() { return Task.Run(() => this.ExistsAsync(null, null, true)).Result; }
    }
}
