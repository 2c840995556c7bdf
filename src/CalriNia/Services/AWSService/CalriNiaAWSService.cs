/*
 * Wraps Amazon S3 as one cloud backend behind the general cloud service: it uploads, downloads,
 * lists, deletes and checks objects in a single bucket and hands out pre-signed download links.
 * Every public call takes a fresh id from a shared counter, and the private S3 helpers report
 * progress and outcome through the base class's started, progress, finished and failed events
 * under that id. Long-running transfers and deletes are registered as CloudTask entries so
 * TerminateCloudAction can find them by id while they are in flight. Bucket, region and
 * credentials come either from the server-side cloud configuration, loaded in the background, or
 * from the configuration object plus SetAccessData on clients. Each S3 operation builds and
 * disposes its own client from whichever values are set at that moment.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Amazon;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.S3.Transfer;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Definitions.GeneralCloudService;
using CalriNia.VeldeLin.Utilities.FileIOUtils;
using CalriNia.Services.GeneralCloudService;
using UnityEngine;
using Debug = UnityEngine.Debug;
using UploadFailedEventArgs = CalriNia.VeldeLin.Definitions.GeneralCloudService.UploadFailedEventArgs;
using DownloadFailedEventArgs = CalriNia.VeldeLin.Definitions.GeneralCloudService.DownloadFailedEventArgs;

namespace CalriNia.Services.AWSService
{
    public class CalriNiaAWSService : CalriNiaCustomCloudService, ICalriNiaAWSService
    {
        /// <summary>
        /// A server needs only a bucket name, since its client uses no explicit keys; any other
        /// role needs both an access key and a secret key, and the bucket name is not checked in
        /// that case.
        /// </summary>
        public override bool IsReadyToUse =>
            (!string.IsNullOrWhiteSpace(_multiUserBucketName) && CalnoDex.IsarUsage == CalnoDex.IsarUsageType.Server)
            || (!string.IsNullOrWhiteSpace(_awsAccessKey) && !string.IsNullOrWhiteSpace(_awsSecretKey));

        #region Fields

        private const string AWS_PATH_SEPARATOR = "/";
        /// <summary>
        /// Static, so ids are unique across every instance of this service; each post-increment
        /// hands out the current value, which makes the first id 1.
        /// </summary>
        private static int _cloudTaskIdCounter = 1;

        /// <summary>
        /// Holds only operations currently in flight; entries are added just before the awaited S3
        /// call and removed after it returns.
        /// </summary>
        private readonly List<CloudTask> _cloudTasks = new List<CloudTask>();
        private readonly CalriNiaAWSServiceConfiguration _configuration;

        /// <summary>
        /// Lets DisplayUploadProgress turn an upload request back into the task id it was started
        /// under.
        /// </summary>
        private Dictionary<TransferUtilityUploadRequest, int> _uploadRequests = new Dictionary<TransferUtilityUploadRequest, int>();
        private RegionEndpoint _s3Region;
        private string _multiUserBucketName;
        private string _awsAccessKey;
        private string _awsSecretKey;

        #endregion

        #region Constructors

        public CalriNiaAWSService(ICalriNiaGeneralCloudService hostingService,
            BaseCalriNiaCustomCloudServiceConfiguration configuration, Type appServiceInterfaceType) : base(hostingService, configuration,
                                                                                                             typeof(ICalriNiaCustomCloudService))
        {
            try
            {
                // The cast yields null for any other configuration type. CreateRootDirectory
                // dereferences this field and needs it set.
                _configuration = configuration as CalriNiaAWSServiceConfiguration;
                if (CalnoDex.IsarUsage == CalnoDex.IsarUsageType.Server)
                {
                    // Not awaited, so the constructor returns before the bucket name and region
                    // are filled in; S3 calls made before the load completes see them unset.
                    GetConfigAsync();
                }
                else
                {
                    // If the configuration is not an CalriNiaAWSServiceConfiguration, clients fall
                    // back to eu-central-1.
                    _s3Region = _configuration != null ? _configuration.GetRegion() : RegionEndpoint.EUCentral1;
                }
            }
            catch (Exception e)
            {
                // Any construction error is written to the console and swallowed, so the instance
                // still exists with whatever fields were set before the throw.
                Console.WriteLine(e);
            }
        }

        /// <summary>
        /// Loads the shared cloud configuration and copies its bucket name and region into the
        /// fields used by every S3 request; the region is read from the InstanceId setting.
        /// </summary>
        private async void GetConfigAsync()
        {
            var cloudHandler = new CloudHandler();
            await cloudHandler.LoadCloudConfigurationAsync();
            _multiUserBucketName = cloudHandler.CloudConfiguration.CloudSettings.MultiUserBucketName;
            var region = cloudHandler.CloudConfiguration.CloudSettings.InstanceId;

            // Only these seven region names are recognised; for any other value _s3Region is left
            // as it was and only an error is logged.
            if (region == "eu-central-1")
            {
                _s3Region = RegionEndpoint.EUCentral1;
            }
            else if (region == "ap-northeast-1")
            {
                _s3Region = RegionEndpoint.APNortheast1;
            }
            else if (region == "us-west-1")
            {
                _s3Region = RegionEndpoint.USWest1;
            }
            else if (region == "eu-west-1")
            {
                _s3Region = RegionEndpoint.EUWest1;
            }
            else if (region == "us-east-1")
            {
                _s3Region = RegionEndpoint.USEast1;
            }
            else if (region == "us-east-2")
            {
                _s3Region = RegionEndpoint.USEast2;
            }
            else if (region == "ap-south-1")
            {
                _s3Region = RegionEndpoint.APSouth1;
            }
            else
            {
                Debug.LogError("No region have been found");
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Marks the service ready at once without contacting S3, so credentials or bucket problems
        /// only show up on the first real request.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            IsInitialized = true;
            OnInitializationCompletedSuccessfully();
        }

        /// <summary>
        /// Also claims the combined AWS and Google Storage setting, so this backend serves files in
        /// both modes.
        /// </summary>
        public override bool CompareIdentifier(PreferredCloudBackend cloudIdentifier) => cloudIdentifier == PreferredCloudBackend.AWS ||
                                                                                         cloudIdentifier == PreferredCloudBackend.AWSAndGoogleStorage;

        /// <inheritdoc />
        public override async Task<byte[]> DownloadFile(ICalriNiaCloudFile cloudFile)
        {
            if (cloudFile.PreSignedUrl() == null)
            {
                // Without a pre-signed URL, the object is fetched by key, and the key used is
                // FullSystemPath, the same key that uploads write.
                return await DownloadS3ObjectAsync(cloudFile.FullSystemPath, _cloudTaskIdCounter++, cloudFile);
            }

            // A file that already carries a pre-signed URL is fetched over plain HTTPS with no S3
            // credentials.
            return await GetObjectFromPreSignedURL(cloudFile.PreSignedUrl(), _cloudTaskIdCounter++, cloudFile);
        }

        /// <inheritdoc />
        public override async Task<byte[]> TryLoadFileFromLocalDownloadFolderAsync(ICalriNiaCloudFile cloudFile)
        {
            // Returns the cached bytes or null; null means there is no local copy, not an empty
            // file.
            var localFile = await GetLocalFileAsync(cloudFile);

            if (localFile == null)
            {
                return null;
            }

            return await localFile.OpenBinaryAsync();
        }

        /// <summary>
        /// Looks up the file by DisplayName directly inside LocalTargetDirectory and returns null
        /// when either the directory or the file is missing.
        /// </summary>
        private async Task<ICalriNiaFile> GetLocalFileAsync(ICalriNiaCloudFile cloudFile)
        {
            if (!(await cloudFile.LocalTargetDirectory.ExistsAsync()))
            {
                return null;
            }

            var localFile = await cloudFile.LocalTargetDirectory.GetFileAsync(cloudFile.DisplayName);
            if (!(await localFile.ExistsAsync()))
            {
                return null;
            }

            return localFile;
        }

        /// <inheritdoc />
        public override string CreateDownloadURL(ICalriNiaCloudFile cloudFile, double validTime)
        {
            // Both overloads sign a GET for the object's FullSystemPath; validTime is passed
            // through as hours.
            return CreatePreSignedS3ObjectUrl(cloudFile.FullSystemPath, validTime);
        }

        /// <inheritdoc />
        public override string CreateDownloadURL(ICalriNiaCloudDirectory cloudDirectory, double validTime)
        {
            return CreatePreSignedS3ObjectUrl(cloudDirectory.FullSystemPath, validTime);
        }

        /// <inheritdoc />
        public override async Task<ICalriNiaCloudFile> CreateCloudFile(ICalriNiaCloudDirectory targetCloudDirectory,
                                                                        ICalriNiaDirectory targetLocalDirectory, string filePath, byte[] content)
        {
            // The object key is "<directory FileName>/<filePath>", for example "Root/A" and
            // "img/x.png" give "Root/A/img/x.png". The file object is built before the upload, but
            // it is returned only if the upload succeeds.
            var cloudFile = new CalriNiaCloudFile(_generalCloudService, PreferredCloudBackend.AWS, targetLocalDirectory,
                                                   $"{targetCloudDirectory.FileName}/{filePath}", content);

            // On failure UploadS3File has already raised the failed event, so this method only
            // returns null.
            if (await UploadS3File(cloudFile.FullSystemPath, targetCloudDirectory, _cloudTaskIdCounter++, content))
            {
                InvokeUploadFinishedEvent(this, new UploadFinishedEventArgs(cloudFile));
                return cloudFile;
            }

            return null;
        }

        /// <inheritdoc />
        public override async Task<ICalriNiaCloudFile> CreateCloudFile(ICalriNiaCloudDirectory targetCloudDirectory,
                                                                        ICalriNiaDirectory targetLocalDirectory, ICalriNiaFile file)
        {
            // The key is built from the local file's DisplayName, and the whole file is read into
            // memory before the upload starts.
            var cloudFile = new CalriNiaCloudFile(_generalCloudService, PreferredCloudBackend.AWS, targetLocalDirectory,
                                                   $"{targetCloudDirectory.FileName}/{file.DisplayName}", targetCloudDirectory.FileName);

            if (await UploadS3File(cloudFile.FullSystemPath, targetCloudDirectory, _cloudTaskIdCounter++, await file.OpenBinaryAsync()))
            {
                InvokeUploadFinishedEvent(this, new UploadFinishedEventArgs(cloudFile));
                return cloudFile;
            }

            return null;
        }

        /// <inheritdoc />
        public override async Task<ICalriNiaCloudDirectory> CreateCloudDirectory(ICalriNiaCloudDirectory cloudDirectory, string folderName,
                                                                                  ICalriNiaDirectory localTargetDirectory)
        {
            // The id is taken here, but CreateS3Directory raises no events with it.
            var taskId = _cloudTaskIdCounter++;
            return await CreateS3Directory(cloudDirectory, folderName, taskId, localTargetDirectory);
        }

        /// <inheritdoc />
        public override async Task<bool> DeleteLocalFileAsync(ICalriNiaCloudFile cloudFile)
        {
            // A local copy that is already absent counts as deleted, so this returns true.
            var localFile = await GetLocalFileAsync(cloudFile);
            if (localFile == null)
            {
                return true;
            }

            return await localFile.DeleteAsync();
        }

        /// <inheritdoc />
        public override async Task<bool> DeleteCloudFile(ICalriNiaCloudFile cloudFile)
        {
            var taskId = _cloudTaskIdCounter++;
            // Reports false after logging instead of throwing; S3 accepts deleting a missing key,
            // so a missing object is not an error here.
            return await DeleteS3ObjectAsync(cloudFile.FullSystemPath, taskId);
        }

        /// <inheritdoc />
        public override async Task<bool> DeleteCloudDirectory(ICalriNiaCloudDirectory cloudDirectory)
        {
            var taskId = _cloudTaskIdCounter++;
            // The trailing separator keeps sibling folders out: for "Root/docs" the prefix
            // "Root/docs/" matches "Root/docs/a.txt" but not "Root/docs2/a.txt".
            var prefix = cloudDirectory.FileName;
            if (!prefix.EndsWith(AWS_PATH_SEPARATOR, StringComparison.InvariantCulture))
            {
                prefix += AWS_PATH_SEPARATOR;
            }

            // The folder marker and every object under it share this prefix, the directory's
            // FileName as CreateS3Directory and the uploads into it use it.
            var objects = await GetS3BucketContentObjects();
            // Every delete runs even after one fails; a single false makes the whole result false.
            // A directory with no matching keys returns true.
            var success = true;
            foreach (var s3Object in objects.Where(s3 => s3.Key.StartsWith(prefix, StringComparison.Ordinal)))
            {
                // All deletes of one directory share one task id, so terminating that id finds
                // only the first entry registered under it.
                success &= await DeleteS3ObjectAsync(s3Object.Key, taskId);
            }

            return success;
        }

        /// <inheritdoc />
        public override async Task<bool> ExistsRemoteAsync(ICalriNiaCloudFile cloudFile)
        {
            // Files with a pre-signed URL are checked by an HTTP GET on that URL instead of by
            // listing the bucket.
            if (cloudFile.PreSignedUrl() != null)
            {
                return await RemoteFileExistsAsync(cloudFile.PreSignedUrl());
            }

            // Only keys starting with the file's key are listed.
            var objects = await GetS3BucketContentObjects(cloudFile.FullSystemPath);

            // The key must match exactly the key that uploads write.
            return objects.Any(s3 => s3.Key == cloudFile.FullSystemPath);
        }

        /// <inheritdoc />
        public override async Task<bool> ExistsRemoteAsync(ICalriNiaCloudDirectory cloudDirectory)
        {
            // Without a URL the whole bucket is listed and any key containing FullDisplayPath
            // anywhere counts as a hit, not only keys that begin with it.
            if (cloudDirectory.PreSignedUrl != null)
            {
                return await RemoteFileExistsAsync(cloudDirectory.PreSignedUrl);
            }

            var objects = await GetS3BucketContentObjects();

            return objects.Any(s3 => s3.Key.Contains(cloudDirectory.FullDisplayPath));
        }

        /// <inheritdoc />
        public override async Task<ICalriNiaDirectoryContent> GetDirectoryContent(ICalriNiaCloudDirectory cloudDirectory)
        {
            // The result collects one level only: sub folders and the files directly inside the
            // directory.
            var content = new CalriNiaCloudDirectoryContent();
            var localTargetDirectory = (cloudDirectory as CalriNiaCloudDirectory)?.LocalTargetDirectory;

            // S3 has no real folders: the direct children are the keys under "<directory>/" up to
            // the next "/". Sub folders come back as common prefixes, the folder marker itself is
            // skipped.
            var prefix = cloudDirectory.FileName.TrimEnd('/') + AWS_PATH_SEPARATOR;
            // With the delimiter, "Root/A/x/y.png" under prefix "Root/A/" comes back only as the
            // common prefix "Root/A/x/", which becomes a directory named "Root/A/x".
            var request = new ListObjectsV2Request {BucketName = _multiUserBucketName, Prefix = prefix, Delimiter = AWS_PATH_SEPARATOR};

            try
            {
                using (var client = GetAWSClient())
                {
                    ListObjectsV2Response response;
                    do
                    {
                        // A listing returns at most one page; the loop follows
                        // NextContinuationToken until IsTruncated is no longer true.
                        response = await client.ListObjectsV2Async(request);

                        foreach (var commonPrefix in response.CommonPrefixes ?? new List<string>())
                        {
                            content.AddDirectory(new CalriNiaCloudDirectory(commonPrefix.TrimEnd('/'), cloudDirectory.PreferredCloudStorageBackend, localTargetDirectory));
                        }

                        foreach (var s3Object in response.S3Objects ?? new List<S3Object>())
                        {
                            if (s3Object.Key == prefix)
                            {
                                continue;
                            }

                            // Files are created with null content; their bytes are only fetched
                            // later through DownloadFile.
                            content.AddFile(new CalriNiaCloudFile(_generalCloudService, PreferredCloudBackend.AWS, localTargetDirectory, s3Object.Key, (byte[]) null));
                        }

                        request.ContinuationToken = response.NextContinuationToken;
                    } while (response.IsTruncated == true);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Unknown encountered on server. Message: " + e.Message + " when listing " + prefix);
                // A failed listing returns null rather than empty content, so callers must tell
                // the two apart.
                return null;
            }

            return content;
        }

        /// <inheritdoc />
        public override ICalriNiaCloudDirectory GetRootDirectory(ICalriNiaDirectory localTargetDirectory, params string[] subFolders)
        {
            // The root is built once and cached; later calls return it unchanged and ignore the
            // arguments passed to them.
            return _rootDirectory ?? (_rootDirectory = CreateRootDirectory(localTargetDirectory, subFolders));
        }

        /// <inheritdoc />
        public override ICalriNiaCloudFile GetCloudFileFromUrl(ICalriNiaDirectory localTargetDirectory, string downloadUrl,
                                                                string sourceFullDisplayPath, string directoryName,
                                                                string fileName)
        {
            // The URL is stored on the file so downloads and existence checks can go straight over
            // HTTPS instead of using the bucket.
            return new CalriNiaCloudFile(_generalCloudService, PreferredCloudBackend.AWS, localTargetDirectory, sourceFullDisplayPath, directoryName,
                                          fileName, downloadUrl);
        }

        /// <inheritdoc />
        public override string MapSystemToDisplayPath(string systemPath) => systemPath;

        /// <inheritdoc />
        public override string MapDisplayToSystemPath(string displayPath) => displayPath;

        /// <inheritdoc />
        public override void TerminateCloudAction(int cloudTaskId)
        {
            // Only operations still in flight are in the list, so ids of finished or
            // never-registered work just log a warning.
            var task = _cloudTasks.FirstOrDefault(t => t.CloudTaskId == cloudTaskId);

            if (task == null)
            {
                Debug.LogWarning(string.Format("There is no import task for cloudTask ID: {0}", cloudTaskId));
                return;
            }

            // What stopping means is left to CloudTask, which holds the token source passed to the
            // awaited S3 call.
            task.Terminate();
        }

        #endregion

        #region AWS Related Methods

        /// <summary>
        /// Creates the zero-byte folder marker object "&lt;path&gt;/" that S3 tools show as a
        /// folder, unless some key already starts with that prefix.
        /// </summary>
        private async Task CreateS3Directory(string remotePath)
        {
            if (!remotePath.EndsWith(AWS_PATH_SEPARATOR, StringComparison.InvariantCulture))
            {
                remotePath += AWS_PATH_SEPARATOR;
            }

            using (var client = GetAWSClient())
            {
                var listRequest = new ListObjectsV2Request
                {
                    BucketName = _multiUserBucketName,
                    Prefix = remotePath
                };

                var listResponse = await client.ListObjectsV2Async(listRequest);
                // Any existing object under the prefix, including an earlier marker, means the
                // folder already shows up, so no marker is written.
                if (listResponse.S3Objects.Any())
                {
                    return;
                }

                // The marker key ends in the separator, and its body is an empty string, which
                // gives a zero-length object.
                var request = new PutObjectRequest
                {
                    BucketName = _multiUserBucketName,
                    StorageClass = S3StorageClass.Standard,
                    ServerSideEncryptionMethod = ServerSideEncryptionMethod.None,
                    Key = remotePath,
                    ContentBody = string.Empty
                };

                await client.PutObjectAsync(request);
            }
        }

        /// <summary>
        /// Every caller disposes the returned client; each S3 operation builds its own from the
        /// current region and keys.
        /// </summary>
        private AmazonS3Client GetAWSClient()
        {
            // For server just access
            if (CalnoDex.IsarUsage == CalnoDex.IsarUsageType.Server)
            {
                // Without explicit keys the SDK resolves credentials from its default chain, such
                // as the server's environment or instance role.
                return new AmazonS3Client(_s3Region);
            }

            // For clients and HMD's
            return new AmazonS3Client(_awsAccessKey, _awsSecretKey, _s3Region);
        }

        /// <summary>
        /// Returns true only when the transfer completes; any exception, including a cancelled
        /// token, raises the failed event and returns false.
        /// </summary>
        private async Task<bool> UploadS3File(string remotePath, ICalriNiaCloudDirectory targetCloudDirectory, int taskId, byte[] data)
        {
            // Raised before the stream or client exist, so listeners always see a start before the
            // matching finish or failure.
            InvokeUploadStartedEvent(this, new UploadStartedEventArgs(taskId));

            var stream = new MemoryStream(data);

            try
            {
                using (var client = GetAWSClient())
                {
                    var fileTransferUtility = new TransferUtility(client);
                    var uploadRequest = new TransferUtilityUploadRequest
                    {
                        BucketName = _multiUserBucketName,
                        InputStream = stream,
                        StorageClass = S3StorageClass.Standard,
                        Key = remotePath
                    };

                    // Progress is routed through the request, and _uploadRequests supplies the
                    // task id for each callback.
                    uploadRequest.UploadProgressEvent += DisplayUploadProgress;
                    _uploadRequests.Add(uploadRequest, taskId);

                    var cts = new CancellationTokenSource();
                    var cloudTask = new CloudTask(taskId, cts);
                    _cloudTasks.Add(cloudTask);

                    // The token from the registered CloudTask is what lets TerminateCloudAction
                    // reach this upload.
                    await fileTransferUtility.UploadAsync(uploadRequest, cts.Token);

                    _cloudTasks.Remove(cloudTask);
                }

                return true;
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                InvokeUploadFailedEvent(this, new UploadFailedEventArgs(taskId));
                return false;
            }
            finally
            {
                // The data stream is disposed only after the upload has finished or failed.
                stream.Dispose();
            }
        }

        private void DisplayUploadProgress(object sender, UploadProgressArgs args)
        {
            // Callbacks from requests this instance did not register are dropped, so the cast
            // below only runs on known requests.
            if (!_uploadRequests.Keys.Contains(sender))
            {
                return;
            }

            var taskId = _uploadRequests[(TransferUtilityUploadRequest) sender];
            var uploadProgressArgs = new UploadProgressEventArgs(args.PercentDone, args.TransferredBytes, args.TotalBytes,
                                                                 ((TransferUtilityUploadRequest) sender).Key, taskId);
            InvokeUploadProgressUpdateEvent(this, uploadProgressArgs);
        }

        /// <summary>
        /// Fetches an object by key, buffers it fully, writes a copy to the local cache and returns
        /// the bytes; any failure gives null after the failed event.
        /// </summary>
        private async Task<byte[]> DownloadS3ObjectAsync(string itemName, int taskId, ICalriNiaCloudFile cloudFile)
        {
            Debug.Log("Requesting: " + itemName);

            var objectRequest = new GetObjectRequest {BucketName = _multiUserBucketName, Key = itemName};
            InvokeDownloadStartedEvent(this, new DownloadStartedEventArgs(taskId));
            using (var client = GetAWSClient())
            {
                GetObjectResponse getObjectResponse;
                try
                {
                    // Only the request itself is guarded here; errors while reading or storing the
                    // body propagate to the caller.
                    getObjectResponse = await client.GetObjectAsync(objectRequest);
                }
                catch (Exception exception)
                {
                    Debug.LogError(exception);
                    InvokeDownloadFailedEvent(this, new DownloadFailedEventArgs(taskId, exception));
                    return null;
                }

                using (var response = getObjectResponse)
                {
                    // A non-OK status falls through to the failed event below instead of throwing.
                    if (response.HttpStatusCode == System.Net.HttpStatusCode.OK)
                    {
                        // Attach to progress event
                        response.WriteObjectProgressEvent += Response_WriteObjectProgressEvent;

                        // Buffer data to memory (i need this to forward the byte[] data...)
                        var buffer = new byte[response.ContentLength];
                        // The token is passed to each read so a terminated task stops the loop
                        // between chunks.
                        var cts = new CancellationTokenSource();

                        // Create cloud task
                        var cloudTask = new CloudTask(taskId, cts);
                        _cloudTasks.Add(cloudTask);
                        // ReadAsync can return fewer bytes than asked, so reads repeat until the
                        // buffer is full; a zero-length read means the stream ended early and the
                        // loop stops.
                        var totalRead = 0;
                        while (totalRead < buffer.Length)
                        {
                            var read = await response.ResponseStream.ReadAsync(buffer, totalRead, buffer.Length - totalRead, cts.Token);
                            if (read == 0)
                            {
                                break;
                            }

                            totalRead += read;
                        }

                        // Delete cloud task
                        _cloudTasks.Remove(cloudTask);

                        // Store to local
                        var pathCrc = Crc32.GetAsHash(cloudFile.FullDisplayPath, "X8");
                        // The local copy goes into a sub folder named by the Crc32 hash of the
                        // full display path, formatted as eight hex digits; the sub folder is
                        // created if missing.
                        var result = await cloudFile.LocalTargetDirectory.GetSubDirectoryWithResultAsync(pathCrc);

                        if (!result.Success)
                        {
                            result = await cloudFile.LocalTargetDirectory.CreateDirectoryWithResultAsync(pathCrc);
                        }

                        // The file keeps its DisplayName inside that sub folder, so equal names
                        // from different cloud paths do not collide.
                        await result.Result.CreateBinaryFileAsync(cloudFile.DisplayName, buffer);

                        InvokeDownloadFinishedEvent(this, new DownloadFinishedEventArgs(taskId, cloudFile));

                        return buffer;
                    }

                    var e = new Exception("Download Failed: " + response.HttpStatusCode);

                    InvokeDownloadFailedEvent(this, new DownloadFailedEventArgs(taskId, e));

                    return null;
                }
            }
        }

        /// <summary>
        /// Progress is reported without a task id, so listeners cannot tell parallel downloads
        /// apart.
        /// </summary>
        private void Response_WriteObjectProgressEvent(object sender, WriteObjectProgressArgs args)
        {
            InvokeDownloadProgressUpdateEvent(this,
                                              new DownloadProgressEventArgs(args.PercentDone, args.TransferredBytes, args.TotalBytes));
        }

        /// <summary>
        /// duration is in hours from now in UTC, for example 0.5 gives a link valid for 30 minutes.
        /// Signing uses the current client's credentials and region.
        /// </summary>
        private string CreatePreSignedS3ObjectUrl(string itemPath, double duration)
        {
            using (var client = GetAWSClient())
            {
                var request = new GetPreSignedUrlRequest
                {
                    BucketName = _multiUserBucketName,
                    Key = itemPath,
                    Verb = HttpVerb.GET,
                    Expires = DateTime.UtcNow.AddHours(duration),
                    Protocol = Protocol.HTTPS
                };

                return client.GetPreSignedURL(request);
            }
        }

        /// <summary>
        /// Same caching and events as DownloadS3ObjectAsync, but over plain HTTPS and with every
        /// error caught and turned into a failed event.
        /// </summary>
        private async Task<byte[]> GetObjectFromPreSignedURL(string preSignedURL, int taskId, ICalriNiaCloudFile cloudFile)
        {
            try
            {
                InvokeDownloadStartedEvent(this, new DownloadStartedEventArgs(taskId));

                using (var client = new HttpClient())
                {
                    var response = await client.GetAsync(preSignedURL);
                    // Any non-success status throws here and ends in the catch; the OK check below
                    // then also treats other 2xx codes, such as 204, as failures.
                    response.EnsureSuccessStatusCode();

                    if (response.StatusCode != System.Net.HttpStatusCode.OK)
                    {
                        InvokeDownloadFailedEvent(this,
                                                  new DownloadFailedEventArgs(taskId, new Exception("Could not load file from AWS s3 storage....")));
                        return null;
                    }

                    var stream = await response.Content.ReadAsStreamAsync();
                    using (var memStream = new MemoryStream())
                    {
                        await stream.CopyToAsync(memStream);
                        var cloudFileBinary = memStream.ToArray();

                        // Uses the same hash-named sub folder as the key-based download, so both
                        // paths cache a file in the same place.
                        var pathCrc = Crc32.GetAsHash(cloudFile.FullDisplayPath, "X8");
                        var result = await cloudFile.LocalTargetDirectory.GetSubDirectoryWithResultAsync(pathCrc);

                        if (!result.Success)
                        {
                            result = await cloudFile.LocalTargetDirectory.CreateDirectoryWithResultAsync(pathCrc);
                        }

                        await result.Result.CreateBinaryFileAsync(cloudFile.DisplayName, cloudFileBinary);

                        InvokeDownloadFinishedEvent(this, new DownloadFinishedEventArgs(taskId, cloudFile));

                        return cloudFileBinary;
                    }
                }
            }
            catch (Exception e)
            {
                InvokeDownloadFailedEvent(this, new DownloadFailedEventArgs(taskId, e));
                return null;
            }
        }

        /// <summary>
        /// Joins parent and folder with "/", so "Root/A" and "img" give "Root/A/img"; the returned
        /// directory name has no trailing separator.
        /// </summary>
        private async Task<ICalriNiaCloudDirectory> CreateS3Directory(ICalriNiaCloudDirectory sourceDirectory, string folderName, int taskId,
                                                                       ICalriNiaDirectory localTargetDirectory)
        {
            var url = $"{sourceDirectory.FileName}/{folderName}";
            await CreateS3Directory(url);

            return new CalriNiaCloudDirectory(url, sourceDirectory.PreferredCloudStorageBackend, localTargetDirectory);
        }

        /// <summary>
        /// Returns false only when the request throws; the cloud task is registered only while the
        /// delete call is awaited.
        /// </summary>
        private async Task<bool> DeleteS3ObjectAsync(string itemName, int taskId)
        {
            try
            {
                using (var client = GetAWSClient())
                {
                    var deleteRequest = new DeleteObjectRequest {BucketName = _multiUserBucketName, Key = itemName};

                    Debug.Log("Deleting an object");

                    var cts = new CancellationTokenSource();
                    var cloudTask = new CloudTask(taskId, cts);
                    _cloudTasks.Add(cloudTask);

                    await client.DeleteObjectAsync(deleteRequest, cts.Token);

                    _cloudTasks.Remove(cloudTask);
                }

                return true;
            }
            catch (Exception e)
            {
                Debug.LogError("Unknown encountered on server. Message: " + e.Message + " when deleting an object");
                return false;
            }
        }

        /// <summary>
        /// Lists every object of the bucket, or with a prefix only those whose key starts with it.
        /// </summary>
        private async Task<List<S3Object>> GetS3BucketContentObjects(string prefix = null)
        {
            Debug.LogWarning("Create List S3 Object request");

            // A null prefix lists the entire bucket, which DeleteCloudDirectory and the directory
            // ExistsRemoteAsync rely on.
            var request = new ListObjectsV2Request {BucketName = _multiUserBucketName, Prefix = prefix};
            var objects = new List<S3Object>();

            using (var client = GetAWSClient())
            {
                ListObjectsV2Response response;
                do
                {
                    response = await client.ListObjectsV2Async(request);

                    Debug.LogWarning("List S3 Objects response:" + response.HttpStatusCode);

                    // Any non-200 page returns an empty list and drops pages already collected, so
                    // callers cannot tell it from an empty bucket.
                    if ((int) response.HttpStatusCode != 200)
                    {
                        return new List<S3Object>();
                    }

                    objects.AddRange(response.S3Objects ?? new List<S3Object>());
                    request.ContinuationToken = response.NextContinuationToken;
                } while (response.IsTruncated == true);

                return objects;
            }
        }

        #endregion

        #region Helper Methods

        private ICalriNiaCloudDirectory CreateRootDirectory(ICalriNiaDirectory localTargetDirectory, params string[] subFolders)
        {
            // This requires the configuration to be an CalriNiaAWSServiceConfiguration.
            var directory = _configuration.RootDirectoryName;

            // Blank entries are skipped: root "Root" with sub folders "A", "" and "B" gives
            // "Root/A/B".
            foreach (var path in subFolders)
            {
                if (!string.IsNullOrWhiteSpace(path))
                {
                    directory += $"/{path}";
                }
            }

            return new CalriNiaCloudDirectory(directory, PreferredCloudBackend.AWS, localTargetDirectory);
        }

        /// <summary>
        /// Probes with a full GET and reports true only for 200 or 202; non-success codes throw and
        /// any error returns false.
        /// </summary>
        private async Task<bool> RemoteFileExistsAsync(string url)
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    var result = await httpClient.GetAsync(url);
                    result.EnsureSuccessStatusCode();

                    var exists = result.StatusCode == System.Net.HttpStatusCode.OK ||
                                 result.StatusCode == System.Net.HttpStatusCode.Accepted;

                    CalnoDex.DebugLog($"HttpClient result file exists: {exists}", this);
                    return exists;
                }
            }
            catch (Exception e)
            {
                CalnoDex.DebugLogError(e.Message, this);
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Overrides the bucket name from any configuration and supplies the keys used by
        /// non-server clients. Clients created afterwards use the new values, and IsReadyToUse
        /// turns true once both keys are non-blank.
        /// </summary>
        public void SetAccessData(string bucket, string accessKey, string secretKey)
        {
            _multiUserBucketName = bucket;
            _awsAccessKey = accessKey;
            _awsSecretKey = secretKey;
        }
    }
}
