/*
 * Represents a single server file found by a directory listing. It keeps the client, its name, its
 * absolute path on the server, the server URL and a size, and derives its extension from the name.
 * FullSystemPath rebuilds the full server URI on each access, while GetDirectory creates an
 * OmniDirectory for the containing folder. Existence checks report true without asking the server.
 */
using System;
using System.Threading.Tasks;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.Omniverse;

namespace CalriNia.Ares.Pro.Omniverse
{
    public class OmniFile : ICalriNiaFile
    {
        public string Extension { get {
                return _extension;
            }
        }

        public string DisplayName
        {
            get
            {
                return _fileName;
            }
        }

        public string FileName
        {
            get
            {
                return _fileName;
            }
        }

        /// <summary>
        /// Unlike OmniDirectory, the display path here is the bare server path, with no 'root\'
        /// prefix.
        /// </summary>
        public string FullDisplayPath
        {
            get
            {
                return _path;
            }
        }

        public string FullSystemPath
        {
            get
            {
                // A new UriBuilder is made on every read, so the result always reflects the stored
                // server URL and path.
                return new UriBuilder(_serverUrl) { Path = _path }.ToString();
            }
        }

        public ulong SizeInBytes { get; set; }

        private readonly OmniClient _omniClient;
        private readonly string _fileName;
        private readonly string _path;
        private readonly string _serverUrl;
        private readonly string _extension;

        public OmniFile(OmniClient omniClient, string name, string path, string serverUrl, ulong sizeInBytes)
        {
            _omniClient = omniClient;
            _fileName = name;
            // GetExtension keeps the dot: 'Scene.usd' gives '.usd', and a name without a dot gives
            // an empty string.
            _extension = System.IO.Path.GetExtension(_fileName);
            _path = path;
            _serverUrl = serverUrl;
            SizeInBytes = sizeInBytes;
        }

        public Task<bool> DeleteAsync(Action<ICalriNiaFile, string, FileIOAsyncParameters> onFileDeleteSucceeded = null, Action<ICalriNiaFile, Exception, FileIOAsyncParameters> onFileDeleteFailed = null, FileIOAsyncParameters parameters = null, bool invokeInMainThread = true)
        {
            throw new NotImplementedException();
        }

        public void DeleteInAsyncTask(Action<ICalriNiaFile, string, FileIOAsyncParameters> onFileDeleteSucceeded = null, Action<ICalriNiaFile, Exception, FileIOAsyncParameters> onFileDeleteFailed = null, FileIOAsyncParameters parameters = null, bool invokeInMainThread = true)
        {
            throw new NotImplementedException();
        }

        public bool Exists()
        {
            return true;
        }

        public Task<bool> ExistsAsync(Action<ICalriNiaFile, bool, FileIOAsyncParameters> onExist = null, FileIOAsyncParameters parameters = null, bool invokeInMainThread = true)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// GetDirectoryName drops the last segment of the file path. The whole resulting URI
        /// string, server part included, becomes the path passed to the new directory.
        /// </summary>
        public ICalriNiaDirectory GetDirectory()
        {
            UriBuilder builder = new(_serverUrl)
            {
                Path = System.IO.Path.GetDirectoryName(_path) //Directory name of a file path should be a "directory path".
            };

            return new OmniDirectory(_omniClient, builder.Uri.ToString(), _serverUrl);
        }

        public Task<byte[]> OpenBinaryAsync(Action<ICalriNiaFile, byte[], FileIOAsyncParameters> onOpenBinarySucceeded = null, Action<ICalriNiaFile, Exception, FileIOAsyncParameters> onOpenBinaryFailed = null, FileIOAsyncParameters parameters = null, bool invokeInMainThread = true)
        {
            throw new NotImplementedException();
        }
    }
}
