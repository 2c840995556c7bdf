/*
 * Declares one cloud storage backend: file download and upload, directory listing, creation and
 * deletion of remote files and folders, existence checks, download URLs and mapping between
 * display and system paths. Long-running calls return Tasks, while each upload and download is
 * also reported through started, progress, finished, failed and aborted events. Backends are told
 * apart by CompareIdentifier with a PreferredCloudBackend value, and IsReadyToUse is the flag to
 * check before making calls.
 */
using System;
using System.Threading.Tasks;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Definitions.GeneralCloudService;

namespace CalriNia.VeldeLin.Core.Services
{
    public interface ICalriNiaCustomCloudService : IVeldeLinService
    {
        /// <summary>
        /// Each transfer has five events, so a subscriber that needs a final outcome must handle
        /// finished, failed and aborted alike.
        /// </summary>
        event EventHandler<UploadStartedEventArgs> UploadStartedEvent;
        event EventHandler<UploadFinishedEventArgs> UploadFinishedEvent;
        event EventHandler<UploadProgressEventArgs> UploadProgressUpdateEvent;
        event EventHandler<UploadFailedEventArgs> UploadFailedEvent;
        event EventHandler<UploadAbortedEventArgs> UploadAbortedEvent;

        event EventHandler<DownloadStartedEventArgs> DownloadStartedEvent;
        event EventHandler<DownloadFinishedEventArgs> DownloadFinishedEvent;
        event EventHandler<DownloadProgressEventArgs> DownloadProgressUpdateEvent;
        event EventHandler<DownloadFailedEventArgs> DownloadFailedEvent;
        event EventHandler<DownloadAbortedEventArgs> DownloadAbortedEvent;

        bool IsReadyToUse { get; }

        bool CompareIdentifier(PreferredCloudBackend cloudIdentifier);
        Task<byte[]> DownloadFile(ICalriNiaCloudFile cloudFile);
        Task<ICalriNiaDirectoryContent> GetDirectoryContent(ICalriNiaCloudDirectory cloudDirectory);
        Task<byte[]> TryLoadFileFromLocalDownloadFolderAsync(ICalriNiaCloudFile cloudFile);
        /// <summary>
        /// validTime sets how long the returned URL should stay usable; the overload below does the
        /// same for a whole directory.
        /// </summary>
        string CreateDownloadURL(ICalriNiaCloudFile cloudFile, double validTime);
        string CreateDownloadURL(ICalriNiaCloudDirectory cloudDirectory, double validTime);

        /// <summary>
        /// Two overloads: one takes an ICalriNiaFile, the other a path with raw bytes; both name a
        /// cloud directory and a local target directory.
        /// </summary>
        Task<ICalriNiaCloudFile> CreateCloudFile(ICalriNiaCloudDirectory cloudDirectory, ICalriNiaDirectory targetLocalDirectory, ICalriNiaFile file);
        Task<ICalriNiaCloudFile> CreateCloudFile(ICalriNiaCloudDirectory cloudDirectory, ICalriNiaDirectory targetLocalDirectory, string filePath, byte[] content);
        Task<ICalriNiaCloudDirectory> CreateCloudDirectory(ICalriNiaCloudDirectory cloudDirectory, string folderName, ICalriNiaDirectory localTargetDirectory);

        /// <summary>
        /// The local and remote deletions are separate calls, so removing a file in both places
        /// takes both calls.
        /// </summary>
        Task<bool> DeleteLocalFileAsync(ICalriNiaCloudFile cloudFile);
        Task<bool> DeleteCloudFile(ICalriNiaCloudFile cloudFile);
        Task<bool> DeleteCloudDirectory(ICalriNiaCloudDirectory cloudDirectory);

        Task<bool> ExistsRemoteAsync(ICalriNiaCloudFile cloudFile);
        Task<bool> ExistsRemoteAsync(ICalriNiaCloudDirectory cloudDirectory);

        ICalriNiaCloudDirectory GetRootDirectory(ICalriNiaDirectory localTargetDirectory, params string[] subFolders);
        ICalriNiaCloudFile GetCloudFileFromUrl(ICalriNiaDirectory localTargetDirectory, string downloadUrl, string soruceFullDisplayPath, string directoryName, string fileName);
        string MapSystemToDisplayPath(string systemPath);
        string MapDisplayToSystemPath(string displayPath);
        void TerminateCloudAction(int cloudTaskId);
    }
}
