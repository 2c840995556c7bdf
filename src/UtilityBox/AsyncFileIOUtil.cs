using System.IO;
using System.Threading.Tasks;

namespace UtilityBox
{
    /// <summary>
    /// FileIOUtil's file operations off the main thread. Results come back on the awaiting context.
    /// </summary>
    public static class AsyncFileIOUtil
    {
        public static async Task WriteAllBytesAsync(string filePath, byte[] bytes)
        {
            await File.WriteAllBytesAsync(filePath, bytes);
        }

        /// <summary>
        /// Files whose extension (given without the dot) is one of fileExtensionNames, read on a thread-pool thread.
        /// </summary>
        public static Task<FileInfo[]> GetFilesInDirectoryAsync(string directoryPath, string[] fileExtensionNames, bool debugLog = false)
        {
            return Task.Run(() => FileIOUtil.GetFilesInDirectory(directoryPath, fileExtensionNames, debugLog));
        }

        /// <summary>
        /// All files of a directory, read on a thread-pool thread.
        /// </summary>
        public static Task<FileInfo[]> GetFilesInDirectoryAsyncTask(string directoryPath, bool debugLog = false)
        {
            return Task.Run(() => FileIOUtil.GetAllFilesInDirectory(directoryPath, debugLog));
        }
    }
}
