/*
 * Presents server-side folders as ICalriNiaDirectory objects for a file browser. Each directory
 * keeps the client, its path on the server and the server URL, and derives a display name and a
 * 'root\'-prefixed display path from them. Listing a directory asks the client for its entries and
 * turns each one into a child OmniDirectory or an OmniFile. These are packed into an
 * OmniDirectoryContent that wraps the same lists. Parent navigation rebuilds a directory from the
 * path with '..' appended, and an empty path stands for the root.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.Omniverse;

namespace CalriNia.Ares.Pro.Omniverse
{
    public class OmniDirectory : ICalriNiaDirectory
    {
        public bool IsVirtual { get { return false; } }

        public string DisplayName
        {
            get
            {
                return _name;
            }
        }

        public string FileName
        {
            get
            {
                return _name;
            }
        }

        public string FullDisplayPath
        {
            get
            {
                return _displayPath;
            }
        }

        public string FullSystemPath
        {
            get
            {
                return _path;
            }
        }

        private readonly OmniClient _omniClient;

        private readonly string _name;
        private readonly string _displayPath; //Path to use for displaying purposes (e.g. FileBrowser)
        private readonly string _path; //Path to use when accessing CalriNia API
        private readonly string _serverUrl;

        /// <summary>
        /// The name comes from the last URI segment of the path, resolved against the server URL
        /// and then unescaped. For example, path '/Projects/Scenes/' gives the segments '/',
        /// 'Projects/' and 'Scenes/', so the name is 'Scenes'. A null or empty path is the root.
        /// </summary>
        public OmniDirectory(OmniClient omniClient, string path, string serverUrl)
        {
            _omniClient = omniClient;
            _path = path;
            _serverUrl = serverUrl;

            if(string.IsNullOrEmpty(path))
            { 
                // The trailing backslash is trimmed from the name only, so the root shows as
                // 'root' while its display path keeps 'root\'.
                _name = "root\\";
                _name = _name.Trim('\\');
                _displayPath = "root\\";

                return;
            }

            var builder = new UriBuilder(_serverUrl) { Path = path };
            var segments = builder.Uri.Segments;
            var name = segments[^1].Trim('/'); //Get last segment, should be name of directory.

            _name = Uri.UnescapeDataString(name);
            // Path.Combine does not rewrite separators, so '/Projects/Scenes/' becomes
            // 'root\Projects/Scenes', with mixed separators.
            _displayPath = System.IO.Path.Combine("root\\", path.Trim('/'));
        }

        public Task<ICalriNiaFile> CreateBinaryFileAsync(string fileName, byte[] content, Action<ICalriNiaDirectory, ICalriNiaFile, FileIOAsyncParameters> onFileCreationSucceeded = null, Action<ICalriNiaDirectory, System.Exception, FileIOAsyncParameters> onFileCreationFailed = null, FileIOAsyncParameters parameters = null, bool invokeInMainThread = true)
        {
            throw new NotImplementedException();
        }

        public void CreateBinaryFileInAsyncTask(string fileName, byte[] content, Action<ICalriNiaDirectory, ICalriNiaFile, FileIOAsyncParameters> onFileCreationSucceeded = null, Action<ICalriNiaDirectory, System.Exception, FileIOAsyncParameters> onFileCreationFailed = null, FileIOAsyncParameters parameters = null, bool invokeInMainThread = true)
        {
            throw new NotImplementedException();
        }

        public Task<IOResult<ICalriNiaDirectory>> CreateDirectoryWithResultAsync(string directoryName)
        {
            throw new NotImplementedException();
        }

        public Task<IOResult> DeleteWithResultAsync()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Existence is reported as true without asking the server. ExistsAsync does the same and
        /// does not invoke onExist.
        /// </summary>
        public bool Exists()
        {
            return true;
        }

        public Task<bool> ExistsAsync(Action<ICalriNiaDirectory, bool, FileIOAsyncParameters> onExist = null, FileIOAsyncParameters parameters = null, bool invokeInMainThread = true)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Lists this directory through the client using its full server URI and sorts the entries
        /// into child directories and files. It then hands the result to the success callback and
        /// also returns it.
        /// </summary>
        public async Task<ICalriNiaDirectoryContent> GetDirectoryContentAsync(Action<ICalriNiaDirectory, ICalriNiaDirectoryContent, FileIOAsyncParameters> onDirectoryContentCreationSucceeded = null, Action<ICalriNiaDirectory, Exception, FileIOAsyncParameters> onDirectoryContentCreationFailed = null, FileIOAsyncParameters parameters = null, bool invokeInMainThread = true)
        {
            UriBuilder builder = new(_serverUrl)
            {
                Path = _path
            };

            // A listing that throws or is not OK is reported to the failure callback and returns
            // null, so callers must handle null.
            ListResult list;
            try
            {
                list = await _omniClient.ListAsync(builder.Uri.ToString());
            }
            catch (Exception e)
            {
                onDirectoryContentCreationFailed?.Invoke(this, e, parameters);
                return null;
            }

            if(!Extensions.IsOk(list.Result))
            {
                onDirectoryContentCreationFailed?.Invoke(this, new Exception($"Could not list {builder.Uri}: {list.Result}"), parameters);
                return null;
            }

            var files = new List<ICalriNiaFile>();
            var dirs = new List<ICalriNiaDirectory>();

            // Each entry's RelativePath is joined to this directory's path to form the child's
            // absolute server path.
            foreach(var entry in list.Entries)
            {
                var flags = entry.ItemFlags;
                var entryBuilder = new UriBuilder(_serverUrl) { Path = System.IO.Path.Combine(_path, entry.RelativePath) };

                // The directory test comes first, so an entry that can have children is listed
                // only as a directory, even if it also carries file flags. Entries with none of
                // the checked flags are left out of both lists.
                if (flags.HasFlag(ItemFlags.CanHaveChildren))
                {
                    //Entry is a directory.
                    var dir = new OmniDirectory(_omniClient, entryBuilder.Uri.AbsolutePath, _serverUrl);
                    dirs.Add(dir);
                    continue;
                }

                // Files take the raw RelativePath as their name and the entry's Size as their byte
                // count.
                if (entry.ItemFlags.HasFlag(ItemFlags.ReadableFile) || entry.ItemFlags.HasFlag(ItemFlags.WriteableFile))
                {
                    //Entry is a file.
                    var file = new OmniFile(omniClient: _omniClient, name: entry.RelativePath, path: entryBuilder.Uri.AbsolutePath, serverUrl: _serverUrl, sizeInBytes: entry.Size);
                    files.Add(file);
                }
            }

            // The content object wraps these very lists rather than copies, so later AddFile or
            // AddDirectory calls on it change them.
            var dirContent = new OmniDirectoryContent(files, dirs);
            onDirectoryContentCreationSucceeded?.Invoke(this, dirContent, parameters);

            return dirContent;
        }

        public Task<ICalriNiaFile> GetFileAsync(string fileName, Action<ICalriNiaDirectory, ICalriNiaFile, FileIOAsyncParameters> onFileRetrievalSucceeded = null, Action<ICalriNiaDirectory, Exception, FileIOAsyncParameters> onFileRetrievalFailed = null, FileIOAsyncParameters parameters = null, bool invokeInMainThread = true)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns null for the root. Otherwise it appends '..' to the path and takes the Uri's
        /// absolute path. For example, '/Projects/Scenes/' becomes '/Projects/' once Uri resolves
        /// the dot segment. When the result is '/', a directory with an empty path is built, so it
        /// gets the same root name, display path and null parent as the constructor's root case.
        /// </summary>
        public ICalriNiaDirectory GetParentDirectory()
        {
            if(string.IsNullOrEmpty(_path))
            {
                return null;
            }

            UriBuilder builder = new(_serverUrl);
            var path = System.IO.Path.Combine(_path, "..");
            builder.Path = path;

            if (builder.Uri.AbsolutePath == "/")
            {
                return new OmniDirectory(_omniClient, "", _serverUrl);
            }
            else
            {
                return new OmniDirectory(_omniClient, builder.Uri.AbsolutePath, _serverUrl);
            }
        }

        public Task<ICalriNiaDirectory> GetSubDirectoryAsync(string directoryName, Action<ICalriNiaDirectory, FileIOAsyncParameters> onDirectoryRetrievalSucceeded = null, Action<ICalriNiaDirectory, Exception, FileIOAsyncParameters> onDirectoryRetrievalFailed = null, FileIOAsyncParameters parameters = null, bool invokeInMainThread = true)
        {
            throw new NotImplementedException();
        }

        public Task<IOResult<ICalriNiaDirectory>> GetSubDirectoryWithResultAsync(string directoryName)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Holds a listing's files and directories in the lists given to the constructor, without
    /// copying them. The getters return those same lists, and the Add methods append to them.
    /// </summary>
    internal class OmniDirectoryContent : ICalriNiaDirectoryContent
    {
        public List<ICalriNiaFile> Files
        {
            get
            {
                return _files;
            }
        }

        public List<ICalriNiaDirectory> Directories
        {
            get
            {
                return _dirs;
            }
        }

        private readonly List<ICalriNiaFile> _files;
        private readonly List<ICalriNiaDirectory> _dirs;

        public OmniDirectoryContent(List<ICalriNiaFile> files, List<ICalriNiaDirectory> dirs)
        {
            _files = files;
            _dirs = dirs;
        }

        public void AddDirectory(ICalriNiaDirectory directory)
        {
            _dirs.Add(directory);
        }

        public void AddFile(ICalriNiaFile file)
        {
            _files.Add(file);
        }

        /// <summary>
        /// Filtering is left entirely to the filter, which receives this instance and decides what
        /// content to return.
        /// </summary>
        public ICalriNiaDirectoryContent GetFilteredContent(ICalriNiaDirectoryContentFilter filter)
        {
            return filter.FilterContent(this);
        }
    }
}
