/*
 * Represents one file by two paths, a display path and a system path, where one is mapped from the
 * other through PlatformSpecificFolders when the file is constructed. Existence checks, deletion
 * and whole-file reads all act on the system path. The async operations report their outcome both
 * as a return value and through optional callbacks. HandleActionInvoke either queues those
 * callbacks through CalnoDex or runs them at once.
 * PlatformSpecificFolders.InitializeComparableKnownFolders must run before construction, or the
 * known-folder mappings are not applied. A successful delete clears both paths.
 */
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Utilities.FileIOUtils;
using CalriNia.VeldeLin.Utilities.TypeUtils;
using System;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

namespace CalriNia.Services.FileIOService
{
    public class CalriNiaFile : ICalriNiaFile
    {
        #region Lazy Variables

        /// <summary>
        /// These caches fill on the first read of Extension and DisplayName and are never reset, so
        /// after DeleteAsync they keep the old values.
        /// </summary>
        private string _extension;
        private string _displayName;

        #endregion Lazy Variables

        #region Public Variables and Properties

        public string Extension
        {
            get
            {
                // Path.GetExtension caches an empty string for a name without an extension, but a
                // null result (no path at all) is recomputed on every read.
                if (_extension == null)
                {
                    // The display path is preferred; the system path is used only when
                    // FullDisplayPath is null.
                    var path = FullDisplayPath ?? FullSystemPath;
                    _extension = Path.GetExtension(path);
                }
                return _extension;
            }
        }

        public string DisplayName
        {
            get
            {
                if (_displayName == null)
                {
                    // Display paths are separated by '\' on every platform.
                    _displayName = Path.GetFileName(FullDisplayPath?.Replace('\\', Path.DirectorySeparatorChar));
                }
                return _displayName;
            }
        }

        /// <summary>
        /// Unlike DisplayName, this is recomputed on every read and gives null once DeleteAsync has
        /// cleared the paths.
        /// </summary>
        public string FileName => Path.GetFileName(FullSystemPath);

        public string FullDisplayPath { get; private set; }

        public string FullSystemPath { get; private set; }

        #endregion Public Variables and Properties

        #region Constructor

        /// <summary>
        /// Mapping a display path to a system path gives null when neither a known-folder prefix
        /// nor system\ matches, leaving FullSystemPath null. Mapping a non-empty system path to a
        /// display path always gives a value, at worst one prefixed with system\.
        /// </summary>
        public CalriNiaFile(string path, bool isDisplayPath = true)
        {
            path = CalriNiaFileIOUtilities.NormalizePath(path, isDisplayPath);

            var pathForOtherDisplay = isDisplayPath ? PlatformSpecificFolders.MapDisplayToSystemPath(path) : PlatformSpecificFolders.MapSystemToDisplayPath(path);
            if (isDisplayPath)
            {
                FullDisplayPath = path;
                FullSystemPath = pathForOtherDisplay;
            }
            else
            {
                FullDisplayPath = pathForOtherDisplay;
                FullSystemPath = path;
            }
        }

        #endregion Constructor

        /// <summary>
        /// A null system path makes File.Exists return false; any exception also gives false and is
        /// logged only in the editor.
        /// </summary>
        public bool Exists()
        {
            try
            {
                return File.Exists(FullSystemPath);
            }
            catch (Exception ex)
            {
                if (Application.isEditor)
                {
                    Debug.LogWarning(FullSystemPath + "does not exist.\n" + ex.Message);
                }
                return false;
            }
        }

        public ICalriNiaDirectory GetDirectory()
        {
            return new CalriNiaDirectory(FullDisplayPath.TrimEnd(DisplayName), true, false);
        }

        public override string ToString() => GetType()?.ToString() + ": " + FullDisplayPath;

        #region Async Read/Write Operations

        /// <summary>
        /// Starts DeleteAsync on the thread pool and returns at once, so the caller learns the
        /// outcome only through the callbacks.
        /// </summary>
        public void DeleteInAsyncTask(
            Action<ICalriNiaFile, string, FileIOAsyncParameters> onFileDeleteSucceeded = null,
            Action<ICalriNiaFile, Exception, FileIOAsyncParameters> onFileDeleteFailed = null,
            FileIOAsyncParameters parameters = null,
            bool invokeInMainThread = true)
        {
            Task.Run(async () =>
            {
                return await DeleteAsync(onFileDeleteSucceeded, onFileDeleteFailed, parameters, invokeInMainThread);
            });
        }

        public async Task<bool> DeleteAsync(
            Action<ICalriNiaFile, string, FileIOAsyncParameters> onFileDeleteSucceeded = null,
            Action<ICalriNiaFile, Exception, FileIOAsyncParameters> onFileDeleteFailed = null,
            FileIOAsyncParameters parameters = null,
            bool invokeInMainThread = true)
        {
            try
            {
                var fi = new FileInfo(FullSystemPath);
                // A missing file is not an error: the success callback still runs and true is
                // returned.
                if (fi.Exists)
                {
                    fi.Delete();
                }

                // The path is copied before the fields are cleared below, because a callback
                // queued to the main thread may run after FullSystemPath is already null.
                var deletedPath = FullSystemPath;
                var sucDel = new Action(() => onFileDeleteSucceeded?.Invoke(this, deletedPath, parameters));
                HandleActionInvoke(sucDel, invokeInMainThread);

                // After these lines Exists and ExistsAsync report false, and FileName and
                // GetDirectory work on null paths.
                FullDisplayPath = null;
                FullSystemPath = null;
                return true;
            }
            catch (Exception e)
            {
                var errDel = new Action(() => onFileDeleteFailed?.Invoke(this, e, parameters));
                HandleActionInvoke(errDel, invokeInMainThread);
                return false;
            }
        }

        public async Task<byte[]> OpenBinaryAsync(
            Action<ICalriNiaFile, byte[], FileIOAsyncParameters> onOpenBinarySucceeded = null,
            Action<ICalriNiaFile, Exception, FileIOAsyncParameters> onOpenBinaryFailed = null,
            FileIOAsyncParameters parameters = null,
            bool invokeInMainThread = true)
        {
            try
            {
                byte[] ret = null;
                // The whole file is read into memory. On any failure, such as a missing file or a
                // null path, the failure callback receives the exception and null is returned.
                using (FileStream fs = File.OpenRead(FullSystemPath))
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        await fs.CopyToAsync(ms);
                        ret = ms.ToArray();
                    }
                }

                var sucDel = new Action(() => onOpenBinarySucceeded?.Invoke(this, ret, parameters));
                HandleActionInvoke(sucDel, invokeInMainThread);
                return ret;
            }
            catch (Exception e)
            {
                var errDel = new Action(() => onOpenBinaryFailed?.Invoke(this, e, parameters));
                HandleActionInvoke(errDel, invokeInMainThread);
                return null;
            }
        }

        public async Task<bool> ExistsAsync(
            Action<ICalriNiaFile, bool, FileIOAsyncParameters> onExist = null,
            FileIOAsyncParameters parameters = null,
            bool invokeInMainThread = true)
        {
            // Any exception counts as false, as in Exists but without logging; onExist receives
            // the same value that is returned.
            bool result = false;
            try
            {
                result = File.Exists(FullSystemPath);
            }
            catch
            {
                result = false;
            }

            var existDel = new Action(() => onExist?.Invoke(this, result, parameters));
            HandleActionInvoke(existDel, invokeInMainThread);

            return result;
        }

        #endregion Async Read/Write Operations

        #region Private Helper Functions

        /// <summary>
        /// When invokeInMainThread is false, the action runs at once on the current thread. In
        /// DeleteAsync and OpenBinaryAsync that is still inside their try blocks, so an exception
        /// thrown by a success callback also triggers the failure callback.
        /// </summary>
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

        #endregion Private Helper Functions
    }
}
