/*
 * Provides asynchronous directory access in two styles. Most methods take optional success and
 * failure callbacks, a FileIOAsyncParameters value and an invokeInMainThread flag, and also return
 * a Task. The WithResult methods take only a name and return an IOResult wrapper instead.
 * CreateBinaryFileInAsyncTask returns void, so its outcome can be seen only through its callbacks.
 */
using System;
using System.Threading.Tasks;


namespace CalriNia.VeldeLin.Definitions.FileIOService
{
    public interface ICalriNiaDirectory : ICalriNiaFileIOBase
    {
        #region methods

        /// <summary>
        /// Synchronous, unlike the other navigation methods here.
        /// </summary>
        ICalriNiaDirectory GetParentDirectory();

        /// <summary>
        /// The optional values are C# default parameters, which are copied into each call site. A
        /// call made through this interface uses these defaults even if an implementation declares
        /// different ones, and changing them requires recompiling callers.
        /// </summary>
        Task<ICalriNiaDirectory> GetSubDirectoryAsync(
            string directoryName,
            Action<ICalriNiaDirectory, FileIOAsyncParameters> onDirectoryRetrievalSucceeded = null,
            Action<ICalriNiaDirectory, Exception, FileIOAsyncParameters> onDirectoryRetrievalFailed = null,
            FileIOAsyncParameters parameters = null,
            bool invokeInMainThread = true);

        Task<IOResult<ICalriNiaDirectory>> GetSubDirectoryWithResultAsync(string directoryName);

        Task<ICalriNiaFile> GetFileAsync(
            string fileName,
            Action<ICalriNiaDirectory, ICalriNiaFile, FileIOAsyncParameters> onFileRetrievalSucceeded = null,
            Action<ICalriNiaDirectory, Exception, FileIOAsyncParameters> onFileRetrievalFailed = null,
            FileIOAsyncParameters parameters = null,
            bool invokeInMainThread = true);

        void CreateBinaryFileInAsyncTask(
            string fileName,
            byte[] content,
            Action<ICalriNiaDirectory, ICalriNiaFile, FileIOAsyncParameters> onFileCreationSucceeded = null,
            Action<ICalriNiaDirectory, Exception, FileIOAsyncParameters> onFileCreationFailed = null,
            FileIOAsyncParameters parameters = null,
            bool invokeInMainThread = true);

        Task<ICalriNiaFile> CreateBinaryFileAsync(
            string fileName,
            byte[] content,
            Action<ICalriNiaDirectory, ICalriNiaFile, FileIOAsyncParameters> onFileCreationSucceeded = null,
            Action<ICalriNiaDirectory, Exception, FileIOAsyncParameters> onFileCreationFailed = null,
            FileIOAsyncParameters parameters = null,
            bool invokeInMainThread = true);

        Task<ICalriNiaDirectoryContent> GetDirectoryContentAsync(
            Action<ICalriNiaDirectory, ICalriNiaDirectoryContent, FileIOAsyncParameters>
                onDirectoryContentCreationSucceeded = null,
            Action<ICalriNiaDirectory, Exception, FileIOAsyncParameters>
                onDirectoryContentCreationFailed = null,
            FileIOAsyncParameters parameters = null,
            bool invokeInMainThread = true);

        Task<IOResult<ICalriNiaDirectory>> CreateDirectoryWithResultAsync(string directoryName);

        /// <summary>
        /// The onExist callback receives the same bool that the Task yields, so a caller can use
        /// either one.
        /// </summary>
        Task<bool> ExistsAsync(
            Action<ICalriNiaDirectory, bool, FileIOAsyncParameters> onExist = null,
            FileIOAsyncParameters parameters = null,
            bool invokeInMainThread = true);

        /// <summary>
        /// Unlike the deletion methods on ICalriNiaFile, this one takes no callbacks and reports
        /// only through IOResult.
        /// </summary>
        Task<IOResult> DeleteWithResultAsync();

        #endregion
    }
}
