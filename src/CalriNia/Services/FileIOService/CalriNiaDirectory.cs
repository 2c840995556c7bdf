using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Utilities.FileIOUtils;
using CalriNia.VeldeLin.Utilities.TypeUtils;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using CalriNia.VeldeLin.Core.Application;
using UnityEngine.Rendering;

namespace CalriNia.Services.FileIOService
{
    /// <summary>
    /// Representation of Calrinia Directory
    /// </summary>
    public class CalriNiaDirectory : ICalriNiaDirectory
    {
        /// <summary>
        /// Special storage area that represents known folders.
        /// </summary>
        public static readonly ICalriNiaDirectory KNOWNFOLDERS = new CalriNiaDirectory("root\\knownfolders\\", true, true);

        /// <summary>
        /// root
        /// </summary>
        public static readonly ICalriNiaDirectory ROOT = new CalriNiaDirectory("root\\", true, true);

        /// <summary>
        /// Where application’s read/write user data are placed.
        /// </summary>
        public static readonly ICalriNiaDirectory PERSISTENTDATA = new CalriNiaDirectory("root\\persistentpath\\", true, false);

        /// <summary>
        /// On mobile platforms this will point to an unpacked copy of StreamingAssets. 
        /// On desktop platforms this will point to the raw StreamingAssets directory.
        /// </summary>
        public static readonly ICalriNiaDirectory STREAMINGASSETS = new CalriNiaDirectory("root\\streamingassets\\", true, false);

        private string _displayPath;

        private string _systemPath;

        private bool _isVirtual;

        /// <summary>
        /// Used to initialize the cached KNOWNFOLDER PATHS
        /// </summary>
        static CalriNiaDirectory()
        {
            // C# runs the static field initializers above before this body, so the four static
            // directories are built before this call. PERSISTENTDATA and STREAMINGASSETS map their
            // display paths during that construction.
            PlatformSpecificFolders.InitializeComparableKnownFolders();
        }

        /// <summary>
        /// Constructor for Calrinia Directory. Path could be a virtual path (display path) or a real path (system path)
        /// </summary>
        /// <param name="displayOrSystemPath">Path can be a virtual path (display path) or a real path (system path)</param>
        /// <param name="isDisplayPath">To say if displayOrSystemPath is a display path or a systypath</param>
        /// <param name="isVirtual">True if you represent a virtual directory (e.g. KNOWNFOLDERS = virtual directory containing aliases)</param>
        public CalriNiaDirectory(string displayOrSystemPath, bool isDisplayPath = true, bool isVirtual=false)
        {
            // With a null or empty path the object keeps null paths. Exists then returns false and
            // listing yields null or a failure.
            if (String.IsNullOrEmpty(displayOrSystemPath))
            {
                Debug.LogError("Can't find directory, because path is null or empty");
                return;
            }

            // The path is normalized before any comparison or mapping. Equality and the name
            // lookups rely on every instance storing paths in this one form.
            displayOrSystemPath = CalriNiaFileIOUtilities.NormalizeFolderPath(displayOrSystemPath, isDisplayPath);

            _isVirtual = isVirtual;

            if (_isVirtual)
            {
                // A virtual directory has no disk location. Its display path also serves as its
                // system path.
                if (isDisplayPath)
                {
                    FullDisplayPath = displayOrSystemPath;
                    FullSystemPath = displayOrSystemPath;
                }
                else
                {
                    // A virtual directory given a system path keeps both paths null.
                    Debug.LogError("Virtual system paths are not allowed.");
                }
                return;
            }

            String systemPath = null;
            String displayPath = null;

            if (isDisplayPath)
            {
                try
                {
                    // A mapping failure is only logged and leaves the system path null, so
                    // construction never throws here. Listing later reports the missing path
                    // instead.
                    systemPath = PlatformSpecificFolders.MapDisplayToSystemPath(displayOrSystemPath);
                }
                catch(Exception e)
                {
                    Debug.Log("Can't map path: " + e);
                }
                displayPath = displayOrSystemPath;
            }
            else
            {
                try
                { 
                    // If the reverse mapping fails, the display path stays null and DisplayName
                    // returns null.
                    displayPath = PlatformSpecificFolders.MapSystemToDisplayPath(displayOrSystemPath);
                }
                catch (Exception e)
                {
                    Debug.Log("Can't map path: " + e);
                }
                systemPath = displayOrSystemPath;
            }

            FullDisplayPath = displayPath ;
            FullSystemPath = systemPath;
        }

        /// <summary>
        /// Name of the directory
        /// </summary>
        public string DisplayName
        {
            get
            {
                return GetDisplayPath();
            }
        }

        /// <summary>
        /// Name of the directory taken from the system path
        /// </summary>
        public string FileName
        {
            get
            {
                return GetSystemPath();
            }
        }

        public string FullDisplayPath { get; private set; }

        public string FullSystemPath { get; private set; }

        public bool IsVirtual { get { return _isVirtual; } }

        /// <summary>
        /// Get the directory name from display path
        /// </summary>
        /// <returns>Name of the directory</returns>
        private string GetDisplayFolderName()
        {
            if (string.IsNullOrEmpty(FullDisplayPath))
            {
                return null;
            }

            string folderName;

            // Equals compares both display and system paths. Virtual directories store the display
            // path in both, so only a directory built from the same display path matches these
            // statics. These four are named from their display path, so the browser shows the
            // virtual name rather than a disk folder name.
            if (Equals(ROOT))
            {
                folderName = ROOT.FullDisplayPath.TrimEnd("\\");
            }
            else if (Equals(KNOWNFOLDERS))
            {
                folderName = KNOWNFOLDERS.FullDisplayPath.TrimStart(ROOT.FullDisplayPath);
                folderName = folderName.TrimEnd("\\");
            }
            else if (Equals(PERSISTENTDATA))
            {
                folderName = PERSISTENTDATA.FullDisplayPath.TrimStart(ROOT.FullDisplayPath);
                folderName = folderName.TrimEnd("\\");
            }
            else if (Equals(STREAMINGASSETS))
            {
                folderName = STREAMINGASSETS.FullDisplayPath.TrimStart(ROOT.FullDisplayPath);
                folderName = folderName.TrimEnd("\\");
            }
            else if (FullSystemPath == null)
            {
                return null;
            }
            else if (FullSystemPath.Length == 3 && FullSystemPath.EndsWith(@":\"))
            { 
                folderName = FullSystemPath.TrimEnd("\\");
            }
            else
            {
                folderName = GetSystemFolderName();
                folderName = folderName.TrimEnd("\\");
            }

           // DisplayName is always lower case when not null. Lookups by name compare against this
           // lower-cased value.
           return folderName.ToLowerInvariant();
        }

        /// <summary>
        /// Get the name of the directory (display path)
        /// </summary>
        /// <returns>Name of the directory (display path)</returns>
        private string GetDisplayPath()
        {
            // Only a non-null name is cached. A null result is computed again on every read.
            if(_displayPath == null)
            {
                _displayPath = GetDisplayFolderName();
            }

            return _displayPath;
        }

        private string GetSystemPath()
        {
            if (_systemPath == null)
            {
                _systemPath = GetSystemFolderName();
            }

            return _systemPath;
        }

        /// <summary>
        /// Get the folder name from the system path
        /// </summary>
        /// <returns>The folder's name</returns>
        private string GetSystemFolderName()
        {
            if(String.IsNullOrEmpty(FullSystemPath))
            {
                return null;
            }

            String folderName = null;
            try
            {
                folderName = new DirectoryInfo(FullSystemPath).Name.ToLowerInvariant();
            }
            catch (Exception e)
            {
                // Failures are logged only in the editor. In a player build a null name is
                // returned silently.
                if(Application.isEditor)
                {
                    Debug.LogWarning(FullSystemPath + "does not exist.\n" + e.Message);
                }
            }

            return folderName;
        }

        /// <summary>
        /// Check if the directory does exist
        /// </summary>
        /// <returns>True if directory exist</returns>
        public bool Exists()
        {
            if (String.IsNullOrEmpty(FullSystemPath))
            {
                return false;
            }

            bool exists = false;
            // Virtual directories report existing without touching the disk.
            if (Equals(ROOT) || Equals(KNOWNFOLDERS) || _isVirtual)
            {
                exists = true;
            }
            else
            {
                try
                {
                    // Directory.Exists returns false rather than throwing for most bad paths. The
                    // catch covers the rest.
                    exists = Directory.Exists(FullSystemPath);
                }
                catch (Exception e)
                {
                    if (Application.isEditor)
                    {
                        Debug.LogWarning(FullSystemPath + "does not exist.\n" + e.Message);
                    }
                }
            }

            return exists;
        }


        /// <summary>
        /// Get the parent of current directory
        /// </summary>
        /// <returns>The parent of current directory</returns>
        public ICalriNiaDirectory GetParentDirectory()
        {
            // ROOT has no parent. A directory with no display path also returns null, including
            // one whose paths were cleared by DeleteWithResultAsync.
            if(ROOT.FullDisplayPath == FullDisplayPath || String.IsNullOrEmpty(FullDisplayPath))
            {
                return null;
            }

            ICalriNiaDirectory parentDirectory;

            // The parent display path is made by taking this folder's DisplayName plus a separator
            // off the end of the full display path. For example, "root\knownfolders\documents\"
            // gives "root\knownfolders\".
            String parentPath = FullDisplayPath.TrimEnd(DisplayName + "\\");
            // Only ROOT and KNOWNFOLDERS are rebuilt as virtual parents. Any other parent path
            // goes through display-to-system mapping in the constructor.
            Boolean parentIsVirtual = parentPath == ROOT.FullDisplayPath || parentPath == KNOWNFOLDERS.FullDisplayPath;

            parentDirectory = new CalriNiaDirectory(parentPath, true, parentIsVirtual);

            // handle root folder at driver's root e.g. F:/
            if (FullSystemPath.Length == 3 && FullSystemPath.EndsWith(@":\"))
            {
                // A drive root's parent is always ROOT, whatever the trimmed display path
                // produced.
                parentDirectory = CalriNiaDirectory.ROOT;
            }

            // if equals creates a new instance. handle these cases
            if (CalriNiaDirectory.ROOT.Equals(parentDirectory))
            {
                // Equals is value based, but the result is swapped for the shared static instance.
                // That keeps a single object for ROOT and KNOWNFOLDERS.
                parentDirectory = CalriNiaDirectory.ROOT;
            }

            if (CalriNiaDirectory.KNOWNFOLDERS.Equals(parentDirectory))
            {
                parentDirectory = CalriNiaDirectory.KNOWNFOLDERS;
            }

            return parentDirectory;
        }
        /// <summary>
        /// Get a file given a name
        /// </summary>
        /// <param name="fileName">Name of the file</param>
        /// <returns>A file</returns>
        public ICalriNiaFile GetFile(String fileName)
        {
            ICalriNiaDirectoryContent theContent = GetDirectoryContent();

            // A file's display name is compared in the display form.
            String targetPath = CalriNiaFileIOUtilities.NormalizePath(fileName, true);

            // Returns null when no visible file has that name.
            return theContent?.Files.FirstOrDefault(file => file.DisplayName == targetPath);
        }

        /// <summary>
        /// Internal stuff to fill content of virtual directory root\knownfolders
        /// </summary>
        private void FillKnownFolders(ref CalriNiaDirectoryContent collection, string knownfolderpath, bool isVirtual = false)
        {
            CalriNiaDirectory OSKnownFolderDirectory = new CalriNiaDirectory(knownfolderpath, true, isVirtual);

            // Virtual entries always count as existing. Mapped entries are added only when their
            // folder is on disk.
            if (OSKnownFolderDirectory.Exists())
            {
                collection.AddDirectory(OSKnownFolderDirectory);
            }
        }

        /// <summary>
        /// Get the content from the current directory
        /// </summary>
        /// <returns>The content of the directory</returns>
        private ICalriNiaDirectoryContent GetDirectoryContent()
        {
            CalriNiaDirectoryContent collection = null;

            // ROOT is not on disk. Its content is the known-folders entry, the persistent-data and
            // streaming-assets entries, and then every drive that exists.
            if (Equals(ROOT))
            {
                // special behaviour...
                collection = new CalriNiaDirectoryContent();
                FillKnownFolders(ref collection, "root\\knownfolders\\", true);
                FillKnownFolders(ref collection, "root\\persistentpath\\");
                FillKnownFolders(ref collection, "root\\streamingassets\\");

                FillHardDriveFolders(ref collection);
                return collection;
            }

            // KNOWNFOLDERS lists only these four aliases, and each one only if its mapped folder
            // exists.
            if(Equals(KNOWNFOLDERS))
            {
                // special behaviour...
                collection = new CalriNiaDirectoryContent();
                FillKnownFolders(ref collection, "root\\knownfolders\\documents\\");
                FillKnownFolders(ref collection, "root\\knownfolders\\3d objects\\");
                FillKnownFolders(ref collection, "root\\knownfolders\\pictures\\");
                FillKnownFolders(ref collection, "root\\knownfolders\\Videos\\");

                return collection;
            }

            // GetFile takes its Files from this listing, so a null return here reaches GetFile.
            if(FullSystemPath == null)
            {
                // in case of root or personal etc... collection will stay null
                return collection;
            }

            try
            {
                collection = new CalriNiaDirectoryContent();

                DirectoryInfo dirInfo = new DirectoryInfo(FullSystemPath);

                // GetFiles and GetDirectories both throw for a missing or unreadable folder.
                // Either failure discards the whole listing.
                FileInfo[] files = dirInfo.GetFiles();
                foreach (DirectoryInfo directory in dirInfo.GetDirectories())
                {
                    if(IsCanShowFile(directory))
                    {
                       // Children are built from their system path, so each display path comes
                       // from the reverse mapping.
                       collection.AddDirectory(new CalriNiaDirectory(directory.FullName, false, false));
                    }
                }

                foreach (FileInfo file in files)
                {
                    if (IsCanShowFile(file))
                    {
                        collection.AddFile(new CalriNiaFile(file.FullName, false));
                    }
                }
            }
            catch (Exception e)
            {
                if (Application.isEditor)
                {
                    Debug.LogWarning(FullSystemPath + "does not exist.\n" + e.Message);
                }

                // A partly filled listing is never returned from this method.
                collection = null;
            }

            return collection;
        }

        public override bool Equals(object directoryObject)
        {
            if (directoryObject is CalriNiaDirectory)
            {
                CalriNiaDirectory other = directoryObject as CalriNiaDirectory;
                return other.FullDisplayPath == FullDisplayPath && other.FullSystemPath == FullSystemPath;
            }

            return false;
        }

        public override string ToString()
        {
            return FullDisplayPath;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Creates a new binary file in an async task.
        /// </summary>
        /// <param name="fileName">The name of the file to create.</param>
        /// <param name="content">The content of the file.</param>
        /// <param name="onFileCreationSucceeded">A callback in case of success, eventually invoked in a background thread.</param>
        /// <param name="onFileCreationFailed">A callback in case of failure, eventually invoked in a background thread.</param>
        /// <param name="parameters">Parameters that will be transmitted to the callbacks after invocation.</param>
        /// <param name="invokeInMainThread">Whether to execute callbacks in main thread or not.</param>
        public void CreateBinaryFileInAsyncTask(String fileName, byte[] content, Action<ICalriNiaDirectory, ICalriNiaFile, FileIOAsyncParameters> onFileCreationSucceeded = null, Action<ICalriNiaDirectory, Exception, FileIOAsyncParameters> onFileCreationFailed = null, FileIOAsyncParameters parameters = null, bool invokeInMainThread = true)
        {
            // The task is not awaited and its result is dropped. Outcomes reach the caller only
            // through the callbacks. The write runs on a thread-pool thread, so callbacks need
            // invokeInMainThread set to true before they touch Unity objects.
            Task.Run(async () => { return await CreateBinaryFileAsync(fileName, content, onFileCreationSucceeded, onFileCreationFailed, parameters, invokeInMainThread); });
        }

        /// <summary>
        /// Handles the callback invocation.
        /// </summary>
        /// <param name="action">The callback to invoke.</param>
        /// <param name="invokeInMainThread">Whether to execute in main thread or not.</param>
        private void HandleActionInvoke(Action action, bool invokeInMainThread)
        {
            if (invokeInMainThread)
            {
                // Queued actions run later on the main thread. Results reach the caller before the
                // callback does.
                CalnoDex.EnqueueActionToMainThreadQueue(action);
            }
            else
            {
                if (action != null)
                {
                    action();
                }
            }
        }

        /// <summary>
        /// /Checks that the system path is available.
        /// </summary>
        /// <returns>True if system path is defined, false if not.</returns>
        private Boolean CheckIfIsVirtualAndSystemPathIsSet()
        {
            // An empty system path fails without logging. Only the virtual case logs an error.
            if (String.IsNullOrEmpty(FullSystemPath))
            {
                return false;
            }
            if (_isVirtual)
            {
                Debug.LogError("File creation is not allowed in virtual directories.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets a subdirectory in an async manner.
        /// </summary>
        /// <param name="directoryName">The name of the directory to get.</param>
        /// <param name="onDirectoryRetrievalSucceeded">A callback in case of success, invoked in main thread if <see cref="invokeInMainThread"/> is set to true, or in the current thread if not.</param>
        /// <param name="onDirectoryRetrievalFailed">A method to execute in case of failure, invoked in main thread if <see cref="invokeInMainThread"/> is set to true, or in the current thread if not.</param>
        /// <param name="parameters">Parameters that will be transmitted to the callbacks after invocation.</param>
        /// <param name="invokeInMainThread">Whether to execute callbacks in main thread or not.</param>
        public async Task<ICalriNiaDirectory> GetSubDirectoryAsync(String directoryName,
            Action<ICalriNiaDirectory, FileIOAsyncParameters> onDirectoryRetrievalSucceeded = null,
            Action<ICalriNiaDirectory, Exception, FileIOAsyncParameters> onDirectoryRetrievalFailed = null,
            FileIOAsyncParameters parameters = null,
            bool invokeInMainThread = true)
        {
            try
            {
                ICalriNiaDirectoryContent dirContent = await GetDirectoryContentAsync();
                String targetPath = CalriNiaFileIOUtilities.NormalizePath(directoryName);

                // The match is by DisplayName, which is lower case.
                ICalriNiaDirectory targetDirectory = dirContent.Directories.FirstOrDefault(directory => directory.DisplayName == targetPath);

                // When no listed child matches, a directory object is still built from the
                // combined display path. It is not checked for existence.
                if (targetDirectory == null)
                {
                    targetPath = Path.Combine(FullDisplayPath, directoryName);
                    targetDirectory = new CalriNiaDirectory(targetPath);
                }

                // The success callback receives the retrieved directory. It also
                // runs when no listed child matched.
                Action onDirectoryRetrievalSucceededAction = () => onDirectoryRetrievalSucceeded?.Invoke(targetDirectory, parameters);

                HandleActionInvoke(onDirectoryRetrievalSucceededAction, invokeInMainThread);
                return targetDirectory;
            }
            catch (Exception e)
            {
                // A null listing, for example when the system path is unset, makes the lookup
                // above throw and lands here. A directory object for the combined path is still
                // returned.
                Action onDirectoryRetrievalFailedAction = () => onDirectoryRetrievalFailed?.Invoke(this, e, parameters);
                HandleActionInvoke(onDirectoryRetrievalFailedAction, invokeInMainThread);
                return new CalriNiaDirectory(Path.Combine(FullDisplayPath, directoryName));
            }
        }

        /// <summary>
        /// Gets a subdirectory without raising an exception in case of a missing directory.
        /// </summary>
        /// <param name="directoryName">The name of the directory to get.</param>
        /// <returns>The result class which represents the status of the operation containing the subdirectory, if found.</returns>
        public async Task<IOResult<ICalriNiaDirectory>> GetSubDirectoryWithResultAsync(String directoryName)
        {
            // The result is created with this directory before the outcome is known.
            IOResult<ICalriNiaDirectory> result = new IOResult<ICalriNiaDirectory>(this);

            try
            {
                IOResult<ICalriNiaDirectoryContent> resultContentDirectory = await GetDirectoryContentWithResultAsync();

                // Any listing failure is reported as DirectoryNotFoundException, whatever its
                // cause.
                if (!resultContentDirectory.Success)
                {
                    result.Fail(new DirectoryNotFoundException());
                    return result;
                }

                ICalriNiaDirectoryContent dirContent = resultContentDirectory.Result;

                String targetPath = CalriNiaFileIOUtilities.NormalizePath(directoryName);

                ICalriNiaDirectory targetDirectory = dirContent.Directories.FirstOrDefault(directory => directory.DisplayName == targetPath);

                if (targetDirectory == null)
                {
                    targetPath = Path.Combine(FullDisplayPath, directoryName);
                    result.Fail(new DirectoryNotFoundException());
                }
                else
                {
                    result.Succeed(targetDirectory);
                }

                return result;
            }
            catch (Exception e)
            {
                Path.Combine(FullDisplayPath, directoryName);
                result.Fail(e);
                return result;
            }
        }

        /// <summary>
        /// Gets a file in an async manner.
        /// </summary>
        /// <param name="fileName">The name of the file with optional extension.</param>
        /// <param name="onFileRetrievalSucceeded">A method to execute in case of success, invoked in main thread if <see cref="invokeInMainThread"/> is set to true, or in the current thread if not.</param>
        /// <param name="onFileRetrievalFailed">A method to execute in case of failure, invoked in main thread if <see cref="invokeInMainThread"/> is set to true, or in the current thread if not.</param>
        /// <param name="parameters">The parameters of the asynchronous operation.</param>
        /// <param name="invokeInMainThread">Whether to execute callbacks in main thread or not.</param>
        /// <returns>An CalriNiaFile if a file was found, an exception otherwise.</returns>
        public async Task<ICalriNiaFile> GetFileAsync(String fileName, Action<ICalriNiaDirectory, ICalriNiaFile, FileIOAsyncParameters> onFileRetrievalSucceeded = null, Action<ICalriNiaDirectory, Exception, FileIOAsyncParameters> onFileRetrievalFailed = null, FileIOAsyncParameters parameters = null, bool invokeInMainThread = true)
        {
            try
            {
                ICalriNiaDirectoryContent dirContent = await GetDirectoryContentAsync();
                String targetPath = CalriNiaFileIOUtilities.NormalizePath(fileName);

                ICalriNiaFile targetFile = dirContent.Files.FirstOrDefault(file => file.DisplayName == targetPath);

                // As with subdirectories, a missing file still yields a new file object for the
                // combined display path, and the success callback still fires.
                if (targetFile == null)
                {
                    targetPath = Path.Combine(FullDisplayPath, fileName);
                    targetFile = new CalriNiaFile(targetPath);
                }

                Action onFileRetrievalSucceededAction = () => onFileRetrievalSucceeded?.Invoke(this, targetFile, parameters);
                HandleActionInvoke(onFileRetrievalSucceededAction, invokeInMainThread);

                return targetFile;
            }
            catch (Exception e)
            {
                Action onFileRetrievalFailedAction = () => onFileRetrievalFailed?.Invoke(this, e, parameters);
                HandleActionInvoke(onFileRetrievalFailedAction, invokeInMainThread);

                // Callers cannot tell failure from the return value alone, since a file object is
                // returned in both cases.
                return new CalriNiaFile(Path.Combine(FullDisplayPath, fileName));
            }
        }

        /// <summary>
        /// Creates a new binary file in an async manner.
        /// </summary>
        /// <param name="fileName">The name of the binary file.</param>
        /// <param name="content">The content of the file.</param>
        /// <param name="onFileCreationSucceeded">A callback in case of success, invoked in main thread if <see cref="invokeInMainThread"/> is set to true, or in the current thread if not.</param>
        /// <param name="onFileCreationFailed">A callback in case of failure, invoked in main thread if <see cref="invokeInMainThread"/> is set to true, or in the current thread if not.</param>
        /// <param name="parameters">Parameters transmitted to the callbacks after invocation.</param>
        /// <param name="invokeInMainThread">Whether to execute callbacks in main thread or not.</param>
        public async Task<ICalriNiaFile> CreateBinaryFileAsync(String fileName, byte[] content, Action<ICalriNiaDirectory, ICalriNiaFile, FileIOAsyncParameters> onFileCreationSucceeded = null, Action<ICalriNiaDirectory, Exception, FileIOAsyncParameters> onFileCreationFailed = null, FileIOAsyncParameters parameters = null, bool invokeInMainThread = true)
        {
            // For a virtual directory or one without a system path, this returns null and neither
            // callback runs.
            if (!CheckIfIsVirtualAndSystemPathIsSet())
            {
                return null;
            }

            try
            {
                // Plain concatenation requires FullSystemPath to end with a separator. For
                // example, "C:\data\" plus "a.bin" gives "C:\data\a.bin".
                String path = FullSystemPath + fileName;

                // FileMode.CreateNew throws an IOException when the file already exists. An
                // existing file is never overwritten; the failure callback gets the exception.
                using (FileStream fs = new FileStream(path, FileMode.CreateNew))
                {
                    // A null content array throws here and is reported through the failure
                    // callback.
                    await fs.WriteAsync(content, 0, content.Length);
                }

                CalriNiaFile ret = new CalriNiaFile(path, false);

                Action onFileCreationSucceededAction = () => onFileCreationSucceeded?.Invoke(this, ret, parameters);
                HandleActionInvoke(onFileCreationSucceededAction, invokeInMainThread);

                return ret;
            }
            catch (Exception e)
            {
                Action onFileCreationFailedAction = () => onFileCreationFailed?.Invoke(this, e, parameters);
                HandleActionInvoke(onFileCreationFailedAction, invokeInMainThread);

                return null;
            }
        }

        /// <summary>
        /// Gets the content of a directory in an async manner.
        /// </summary>
        /// <param name="onDirectoryContentCreationSucceeded">A method to execute in case of success, invoked in main thread if <see cref="invokeInMainThread"/> is set to true, or in the current thread if not.</param>
        /// <param name="onDirectoryContentCreationFailed">A method to execute in case of failure, invoked in main thread if <see cref="invokeInMainThread"/> is set to true, or in the current thread if not.</param>
        /// <param name="parameters">Parameters that will be transmitted to the callbacks.</param>
        /// <param name="invokeInMainThread">Whether to execute callbacks in main thread or not.</param>
        /// <returns>The directory content.</returns>
        public async Task<ICalriNiaDirectoryContent> GetDirectoryContentAsync(Action<ICalriNiaDirectory, ICalriNiaDirectoryContent, FileIOAsyncParameters> onDirectoryContentCreationSucceeded = null, Action<ICalriNiaDirectory, Exception, FileIOAsyncParameters> onDirectoryContentCreationFailed = null, FileIOAsyncParameters parameters = null, bool invokeInMainThread = true)
        {
            CalriNiaDirectoryContent ret = null;

            if (Equals(ROOT))
            {
                //Special behaviour...
                ret = new CalriNiaDirectoryContent();
                FillKnownFolders(ref ret, "root\\knownfolders\\", true);
                FillKnownFolders(ref ret, "root\\persistentpath\\");
                FillKnownFolders(ref ret, "root\\streamingassets\\");
                FillHardDriveFolders(ref ret);

                Action onDirectoryContentCreationSucceededAction = () => onDirectoryContentCreationSucceeded?.Invoke(this, ret, parameters);
                HandleActionInvoke(onDirectoryContentCreationSucceededAction, invokeInMainThread);

                return ret;
            }

            if (Equals(KNOWNFOLDERS))
            {
                // special behaviour...
                ret = new CalriNiaDirectoryContent();
                FillKnownFolders(ref ret, "root\\knownfolders\\documents\\");
                FillKnownFolders(ref ret, "root\\knownfolders\\3d objects\\");
                FillKnownFolders(ref ret, "root\\knownfolders\\pictures\\");
                FillKnownFolders(ref ret, "root\\knownfolders\\Videos\\");

                Action onDirectoryContentCreationSucceededAction = () => onDirectoryContentCreationSucceeded?.Invoke(this, ret, parameters);
                HandleActionInvoke(onDirectoryContentCreationSucceededAction, invokeInMainThread);

                return ret;
            }

            // A directory with no system path reports a NullReferenceException to the failure
            // callback and returns null.
            if (FullSystemPath == null)
            {
                // in case of root or personal etc... collection will stay null
                Action onDirectoryContentCreationFailedAction = () => onDirectoryContentCreationFailed?.Invoke(this, new NullReferenceException("FullSystemPath is null"), parameters);
                HandleActionInvoke(onDirectoryContentCreationFailedAction, invokeInMainThread);

                return ret;
            }

            try
            {
                ret = new CalriNiaDirectoryContent();

                DirectoryInfo dirInfo = new DirectoryInfo(FullSystemPath);

                FileInfo[] files = dirInfo.GetFiles();
                foreach (DirectoryInfo directory in dirInfo.GetDirectories())
                {
                    if (IsCanShowFile(directory))
                    {
                        ret.AddDirectory(new CalriNiaDirectory(directory.FullName, false, false));
                    }

                }

                foreach (FileInfo file in files)
                {
                    if (IsCanShowFile(file))
                    {
                        ret.AddFile(new CalriNiaFile(file.FullName, false));
                    }
                }

                Action onDirectoryContentCreationSucceededAction = () => onDirectoryContentCreationSucceeded?.Invoke(this, ret, parameters);
                HandleActionInvoke(onDirectoryContentCreationSucceededAction, invokeInMainThread);

                return ret;
            }
            catch (Exception e)
            {
                Action onDirectoryContentCreationFailedAction = () => onDirectoryContentCreationFailed?.Invoke(this, e, parameters);
                HandleActionInvoke(onDirectoryContentCreationFailedAction, invokeInMainThread);

                // On failure this returns the partly filled listing, not null.
                return ret;
            }
        }

        /// <summary>
        /// Gets the content of a directory without raising an exception in case of any problem.
        /// </summary>
        /// <returns>The result class representing the status of the operation, containing the directory content or a possible exception, if any</returns>
        private async Task<IOResult<ICalriNiaDirectoryContent>> GetDirectoryContentWithResultAsync()
        {
            CalriNiaDirectoryContent ret = null;
            IOResult<ICalriNiaDirectoryContent> result = new IOResult<ICalriNiaDirectoryContent>();

            if (Equals(ROOT))
            {
                //Special behaviour...
                ret = new CalriNiaDirectoryContent();
                FillKnownFolders(ref ret, "root\\knownfolders\\", true);
                FillKnownFolders(ref ret, "root\\persistentpath\\");
                FillKnownFolders(ref ret, "root\\streamingassets\\");
                FillHardDriveFolders(ref ret);
                result.Succeed(ret);
                return result;
            }

            if (Equals(KNOWNFOLDERS))
            {
                // special behaviour...
                ret = new CalriNiaDirectoryContent();
                FillKnownFolders(ref ret, "root\\knownfolders\\documents\\");
                FillKnownFolders(ref ret, "root\\knownfolders\\3d objects\\");
                FillKnownFolders(ref ret, "root\\knownfolders\\pictures\\");
                FillKnownFolders(ref ret, "root\\knownfolders\\Videos\\");

                result.Succeed(ret);
                return result;
            }

            // Without a system path there is nothing on disk to list, so the result fails.
            if (FullSystemPath == null)
            {
                // in case of root or personal etc... collection will stay null
                result.Fail(new DirectoryNotFoundException());
                return result;
            }

            try
            {
                ret = new CalriNiaDirectoryContent();

                DirectoryInfo dirInfo = new DirectoryInfo(FullSystemPath);

                FileInfo[] files = dirInfo.GetFiles();
                foreach (DirectoryInfo directory in dirInfo.GetDirectories())
                {
                    if (IsCanShowFile(directory))
                    {
                        ret.AddDirectory(new CalriNiaDirectory(directory.FullName, false, false));
                    }

                }

                foreach (FileInfo file in files)
                {
                    if (IsCanShowFile(file))
                    {
                        ret.AddFile(new CalriNiaFile(file.FullName, false));
                    }
                }

                result.Succeed(ret);
                return result;
            }
            catch (Exception e)
            {
                result.Fail(e);
                return result;
            }
        }

        /// <summary>
        /// Creates a new directory.
        /// </summary>
        /// <param name="directoryName">The name of the new directory to create.</param>
        /// <returns>A result class representing the status of the operation containing the created directory, if success.</returns>
        public async Task<IOResult<ICalriNiaDirectory>> CreateDirectoryWithResultAsync(String directoryName)
        {
            IOResult<ICalriNiaDirectory> result = new IOResult<ICalriNiaDirectory>();

            if (!CheckIfIsVirtualAndSystemPathIsSet())
            {
                // The same exception is used both when the directory is virtual and when its
                // system path is unset.
                result.Fail(new OperationNotAllowedOnVirtualDirectoryException());
                return result;
            }

            try
            {
                // CreateSubdirectory does not fail when the folder already exists; it returns the
                // existing one. Nested names create every missing level.
                string dirPath = new DirectoryInfo(FullSystemPath).CreateSubdirectory(directoryName).FullName;
                result.Succeed(new CalriNiaDirectory(dirPath, false));
                return result;
            }
            catch (Exception e)
            {
                result.Fail(e);
                return result;
            }
        }

        /// <summary>
        /// Deletes an existing directory, designated by its full system path.
        /// </summary>
        /// <returns>A result class representing the status of the operation.</returns>
        public async Task<IOResult> DeleteWithResultAsync()
        {
            IOResult result = new IOResult();

            try
            {
                // The root directory of CalriNia must not be deleted...
                if (CalriNiaFileIOUtilities.IsEssentialDirectory(this))
                {
                    result.Fail("Can't remove essential ARES directory...");
                    return result;
                }

                // The delete is recursive, so all files and subfolders go with it.
                new DirectoryInfo(FullSystemPath).Delete(recursive: true);

                // Clearing both paths makes Exists return false and GetParentDirectory return null
                // for this instance afterwards.
                FullDisplayPath = null;
                FullSystemPath = null;

                result.Succeed();
                return result;
            }
            catch (Exception e)
            {
                result.Fail(e);
                return result;
            }
        }

        /// <summary>
        /// Checks whether the current directory exists or not in an async manner.
        /// </summary>
        /// <returns>True if it exists, false otherwise.</returns>
        public async Task<bool> ExistsAsync(Action<ICalriNiaDirectory, bool, FileIOAsyncParameters> onExist = null, FileIOAsyncParameters parameters = null, bool invokeInMainThread = true)
        {
            if (String.IsNullOrEmpty(FullSystemPath))
            {
                // This early callback runs on the calling thread even when invokeInMainThread is
                // true.
                onExist?.Invoke(this, false, parameters);
                return false;
            }

            bool exists = false;
            if (Equals(ROOT) || Equals(KNOWNFOLDERS) || _isVirtual)
            {
                exists = true;
            }
            else
            {
                try
                {
                    exists = Directory.Exists(FullSystemPath);
                }
                catch (Exception)
                {
                }
            }

            Action onExistAction = () => onExist?.Invoke(this, exists, parameters);

            HandleActionInvoke(onExistAction, invokeInMainThread);

            return exists;
        }


        private Boolean IsCanShowFile(FileSystemInfo element)
        {
            // Hidden and system entries are never shown in listings.
            bool hidden = element.Attributes.HasFlag(FileAttributes.Hidden);
            bool isSystem = element.Attributes.HasFlag(FileAttributes.System);

            return !hidden && !isSystem;
        }

        /// <summary>
        /// Internal stuff... fill logical drives in collection for special virtual directory root.
        /// </summary>
        /// <param name="collection">The content to add the drives to.</param>
        private void FillHardDriveFolders(ref CalriNiaDirectoryContent collection)
        {
            foreach (var drive in DriveInfo.GetDrives())
            {
                // Drive names such as "C:\" are system paths, so each is mapped back to a display
                // path. A drive that is not ready fails Exists and is skipped.
                CalriNiaDirectory OSDriveFolder = new CalriNiaDirectory(drive.Name, false);

                if (OSDriveFolder.Exists())
                {
                    collection.AddDirectory(OSDriveFolder);
                }
            }
        }

        /// <summary>
        /// Carried in the failed result of CreateDirectoryWithResultAsync.
        /// </summary>
        public class OperationNotAllowedOnVirtualDirectoryException : System.Exception { };
    }
}
