/*
 * Fronts a set of registered cloud backends: RegisterService adds one from a concrete type and
 * arguments, TryGetSubService fetches one by type, and Initialize receives the configuration with
 * the interface type. Several calls take a PreferredCloudBackend to pick the backend, while file
 * and directory calls take cloud objects directly. Its upload and download events use the same
 * argument types as each backend's, so handlers written for one backend fit here too.
 */
using System;
using System.Threading.Tasks;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Definitions.GeneralCloudService;

namespace CalriNia.VeldeLin.Core.Services
{
    /// <summary>
    /// This is the front for registered ICalriNiaCustomCloudService backends. Many calls pick the
    /// backend through a PreferredCloudBackend argument.
    /// </summary>
    public interface ICalriNiaGeneralCloudService : IVeldeLinService
    {
        void PrefilterCustomServices();
        /// <summary>
        /// Returns a registered backend by type; T must implement ICalriNiaCustomCloudService.
        /// </summary>
        bool TryGetSubService<T>(out T subService) where T : ICalriNiaCustomCloudService;
        /// <summary>
        /// args is a params array, so RegisterService(typeof(X)) with no more arguments is a valid
        /// call; the bool reports whether registration succeeded.
        /// </summary>
        bool RegisterService(Type concreteType, params object[] args);
        Task<byte[]> TryLoadFileFromLocalDownloadFolderAsync(ICalriNiaCloudFile cloudFile);

        Task<byte[]> DownloadFile(ICalriNiaCloudFile cloudFile);
        Task<ICalriNiaDirectoryContent> GetDirectoryContentAsync(ICalriNiaCloudDirectory directory);
        string CreateDownloadURL(ICalriNiaCloudFile cloudFile, double validTime);
        string CreateDownloadURL(ICalriNiaCloudDirectory cloudDirectory, double validTime);

        Task<bool> DeleteFileLocalAsync(ICalriNiaCloudFile calriNiaCloudFile);

        Task<bool> ExistsRemoteAsync(ICalriNiaCloudFile cloudFile);
        Task<bool> ExistsRemoteAsync(ICalriNiaCloudDirectory cloudDirectory);

        Task<ICalriNiaCloudFile> CreateBinaryFileAsync(string fileName, byte[] content, ICalriNiaCloudDirectory cloudDirectory, ICalriNiaDirectory localTargetDirectory);

        /// <summary>
        /// Unlike the backend's own GetCloudFileFromUrl, this takes a PreferredCloudBackend first,
        /// naming the backend that builds the file object.
        /// </summary>
        ICalriNiaCloudFile GetCloudFileFromUrl(PreferredCloudBackend cloudBackend, ICalriNiaDirectory localTargetDirectory, string downloadUrl, string sourceFullDisplayPath, string directoryHash, string fileName);
        /// <summary>
        /// isDisplayPath defaults to true, so a plain call treats directoryPath as a display path;
        /// pass false to give a system path.
        /// </summary>
        ICalriNiaCloudDirectory GetDirectory(string directoryPath, bool isDisplayPath = true);
        Task<ICalriNiaCloudDirectory> CreateDirectoryAsync(ICalriNiaCloudDirectory cloudDirectory, string directoryName, ICalriNiaDirectory localTargetDirectory);
        Task<bool> DeleteFileAsync(ICalriNiaCloudFile cloudFile);
        Task<bool> DeleteDirectoryAsync(ICalriNiaCloudDirectory cloudDirectory);
        /// <summary>
        /// The bool reports success; read cloudDirectory only when it is true.
        /// </summary>
        bool TryGetRootDirectory(PreferredCloudBackend remoteCloudBackend, ICalriNiaDirectory localTargetDirectory, out ICalriNiaCloudDirectory cloudDirectory, params string[] subFolders);
        string MapDisplayToSystemPath(string displayPath, PreferredCloudBackend preferredCloudBackend);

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

        /// <summary>
        /// Readiness is asked per backend here, unlike the per-backend IsReadyToUse property.
        /// </summary>
        bool IsReadyToUse(PreferredCloudBackend remoteCloudBackend);
        void Initialize(BaseCalriNiaGeneralCloudServiceConfiguration cloudServiceConfig, Type cloudServiceInterface);
    }
}
