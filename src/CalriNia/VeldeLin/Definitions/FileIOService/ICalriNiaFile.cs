/*
 * Provides asynchronous file access in the same callback-plus-Task style as ICalriNiaDirectory,
 * for reading bytes, deleting and checking existence. The owning directory and the extension are
 * available synchronously.
 */
using System;
using System.Threading.Tasks;


namespace CalriNia.VeldeLin.Definitions.FileIOService
{
    public interface ICalriNiaFile : ICalriNiaFileIOBase
    {
        #region properties

        string Extension { get; }

        #endregion

        #region methods

        ICalriNiaDirectory GetDirectory();

        Task<byte[]> OpenBinaryAsync(
            Action<ICalriNiaFile, byte[], FileIOAsyncParameters> onOpenBinarySucceeded = null,
            Action<ICalriNiaFile, Exception, FileIOAsyncParameters> onOpenBinaryFailed = null,
            FileIOAsyncParameters parameters = null,
            bool invokeInMainThread = true);

        /// <summary>
        /// Returns void, so success or failure is reported only through the callbacks; DeleteAsync
        /// accepts the same callbacks and also returns a Task&lt;bool&gt;.
        /// </summary>
        void DeleteInAsyncTask(
            Action<ICalriNiaFile, string, FileIOAsyncParameters> onFileDeleteSucceeded = null,
            Action<ICalriNiaFile, Exception, FileIOAsyncParameters> onFileDeleteFailed = null,
            FileIOAsyncParameters parameters = null,
            bool invokeInMainThread = true);

        Task<bool> DeleteAsync(Action<ICalriNiaFile, string, FileIOAsyncParameters> onFileDeleteSucceeded = null,
            Action<ICalriNiaFile, Exception, FileIOAsyncParameters> onFileDeleteFailed = null,
            FileIOAsyncParameters parameters = null,
            bool invokeInMainThread = true);

        /// <summary>
        /// Overlaps the synchronous Exists from ICalriNiaFileIOBase; this version reports through
        /// both the Task and the optional onExist callback.
        /// </summary>
        Task<bool> ExistsAsync(
            Action<ICalriNiaFile, bool, FileIOAsyncParameters> onExist = null,
            FileIOAsyncParameters parameters = null,
            bool invokeInMainThread = true);

        #endregion
    }
}
