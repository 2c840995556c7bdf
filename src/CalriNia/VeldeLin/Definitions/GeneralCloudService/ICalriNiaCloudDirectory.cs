/*
 * A directory with a preferred cloud backend, a pre-signed URL and upload handlers.
 */
using System;
using CalriNia.VeldeLin.Definitions.FileIOService;


namespace CalriNia.VeldeLin.Definitions.GeneralCloudService
{
    public interface ICalriNiaCloudDirectory : ICalriNiaDirectory
    {
        #region properties

        PreferredCloudBackend PreferredCloudStorageBackend { get; }
        /// <summary>
        /// These are properties rather than events, so assigning with = replaces any handler
        /// already set.
        /// </summary>
        EventHandler<UploadProgressEventArgs> OnUploadBinaryFileProgress { get; set; }
        EventHandler<UploadFinishedEventArgs> OnUploadBinaryFileComplete { get; set; }
        string PreSignedUrl { get; }

        #endregion
    }
}
