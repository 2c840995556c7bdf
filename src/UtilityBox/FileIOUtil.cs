/*
 * Static helpers over System.IO and Unity's Application paths for writing, reading, finding,
 * renaming and deleting files and folders, plus a few LINQ-style extension methods on FileInfo
 * sequences. Outcomes come back as a bool, a null result, or an optional onResult callback that
 * takes a success flag and a message, and failures are logged to the Unity console. The
 * persistent-path variants join a file name with Application.persistentDataPath and hand off to
 * the path-based method. Several helpers are built on one another, such as GetFileInfo on
 * FileExists, RenameFile(string) on GetFileInfo, and the extension-list GetFilesInDirectory on the
 * search-pattern overload. No state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine;

namespace UtilityBox
{
    public static class FileIOUtil
    {
        /// <summary>
        /// Opening and writing sit in separate try blocks, so a file that can't be opened returns
        /// early before any writer exists. A failure at either stage logs the exception message and
        /// reports false through onResult. A completed write reports true with the path.
        /// </summary>
        public static void WriteStringFile(string filePath, string data, FileMode fileMode = FileMode.OpenOrCreate, Action<bool, string> onResult = null)
        {
            // Starts as null so the catch block that follows can refer to it even though the
            // assignment never ran.
            Stream fileStream = null;
            try
            {
                // The default OpenOrCreate is opened as Create, so an existing file is cut short
                // and no old tail remains after the new text.
                fileStream = File.Open(filePath, fileMode == FileMode.OpenOrCreate ? FileMode.Create : fileMode);
            }
            catch (Exception exception)
            {
                string resultMessage = "Exception thrown: " + exception.Message;
                Debug.LogError(resultMessage);
                onResult?.Invoke(false, resultMessage);
                fileStream?.Dispose();
                return;
            }

            using StreamWriter streamWriter = new(fileStream);
            try
            {
                streamWriter.Write(data);
                // Closing flushes the buffered text and also closes the underlying stream, so the
                // file is complete on disk before the success callback runs.
                streamWriter.Close();
                string resultMessage = "Successfully file written at path: " + filePath;
                onResult?.Invoke(true, resultMessage);
            }
            catch (Exception exception)
            {
                string resultMessage = "Exception thrown: " + exception.Message;
                Debug.LogError(resultMessage);
                onResult?.Invoke(false, resultMessage);
                fileStream?.Dispose();
            }

            fileStream?.Dispose();
        }

        /// <summary>
        /// For example, "save.json" becomes persistentDataPath/save.json. The mode and callback are
        /// passed on unchanged.
        /// </summary>
        public static void WriteStringFileToPersistentPath(string fileName, string data, FileMode fileMode = FileMode.OpenOrCreate, Action<bool, string> onResult = null)
        {
            string filePath = Path.Combine(Application.persistentDataPath, fileName);
            WriteStringFile(filePath, data, fileMode, onResult);
        }

        /// <summary>
        /// Returns the whole file as one string, or null when the file is missing or reading
        /// throws. On success the callback gets true with a null message.
        /// </summary>
        public static string ReadStringFile(string filePath, Action<bool, string> onResult = null)
        {
            // Checking first gives a missing file its own message instead of an exception.
            // FileExists is called without logging because this method logs the message itself.
            if (FileExists(filePath))
            {
                try
                {
                    using StreamReader streamReader = new(filePath);
                    string rawJson = streamReader.ReadToEnd();
                    onResult?.Invoke(true, null);
                    return rawJson;
                }
                catch (Exception exception)
                {
                    string resultMessage = "Exception thrown: " + exception.Message;
                    Debug.LogError(resultMessage);
                    onResult?.Invoke(false, resultMessage);
                    return null;
                }
            }

            string fileNotExistMessage = "The file not found at path: " + filePath;
            Debug.LogError(fileNotExistMessage);
            onResult?.Invoke(false, fileNotExistMessage);

            return null;
        }

        /// <summary>
        /// Builds the path the same way as WriteStringFileToPersistentPath, so a name written
        /// through that method can be read back with the same name.
        /// </summary>
        public static string ReadStringFileFromPersistentPath(string fileName, FileMode fileMode = FileMode.OpenOrCreate, Action<bool, string> onResult = null)
        {
            string filePath = Path.Combine(Application.persistentDataPath, fileName);
            return ReadStringFile(filePath, onResult);
        }

        /// <summary>
        /// FileMode.Create always truncates any existing file. BinaryWriter.Write(byte[]) writes
        /// the raw bytes with no length prefix, so the file holds exactly dataBytes.
        /// </summary>
        public static void WriteBinaryFile(string filePath, byte[] dataBytes, Action<bool, string> onResult = null)
        {
            Stream fileStream;
            try
            {
                fileStream = File.Open(filePath, FileMode.Create);
            }
            catch (Exception exception)
            {
                string resultMessage = "Exception thrown: " + exception.Message;
                Debug.LogError(resultMessage);
                onResult?.Invoke(false, resultMessage);
                return;
            }

            using var binaryWriter = new BinaryWriter(fileStream);
            try
            {
                binaryWriter.Write(dataBytes);
                binaryWriter.Close();
                string resultMessage = "Successfully file written at path: " + filePath;
                onResult?.Invoke(true, resultMessage);
            }
            catch (Exception exception)
            {
                string resultMessage = "Exception thrown: " + exception.Message;
                Debug.LogError(resultMessage);
                onResult?.Invoke(false, resultMessage);
            }
        }

        public static bool FileExists(string filePath, bool debugLog = false)
        {
            bool isFileExists = File.Exists(filePath);

            if (!isFileExists && debugLog)
                Debug.LogError("File not exist at path: " + filePath);

            return isFileExists;
        }

        /// <summary>
        /// Extensions are tried in the order given, and the first match wins, so the order sets the
        /// priority. They are passed without a dot. For example, folder "Data", name "level" and
        /// extensions ["json","txt"] check Data/level.json and then Data/level.txt. An empty
        /// sequence or no match gives false and a null resultPath.
        /// </summary>
        public static bool IsFileExistWithExtensionNames(string folderPath, string fileNameWithoutExtension, IEnumerable<string> extensionNames, out string resultPath)
        {
            foreach (string extensionName in extensionNames)
            {
                string curResultPath = Path.Combine(folderPath, fileNameWithoutExtension + "." + extensionName);
                if (File.Exists(curResultPath))
                {
                    resultPath = curResultPath;
                    return true;
                }
            }

            resultPath = null;
            return false;
        }

        /// <summary>
        /// For example, "a/b/report.txt" gives "report.txt", or "report" when includeExtensionName
        /// is false. When the name part fails IsValidString, defaultName is returned instead.
        /// </summary>
        public static string GetFileNameFromPath(string filePath, bool includeExtensionName = true, string defaultName = null)
        {
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(filePath);
            string fileExtension = Path.GetExtension(filePath);

            if (fileNameWithoutExtension.IsValidString())
            {
                if (!includeExtensionName)
                    return fileNameWithoutExtension;
                else
                    return fileNameWithoutExtension + fileExtension;
            }

            return defaultName;
        }

        /// <summary>
        /// Returns a FileInfo only for a file that exists at the moment of the check, and null
        /// otherwise.
        /// </summary>
        public static FileInfo GetFileInfo(string filePath, bool debugLog = false)
        {
            if (FileExists(filePath, debugLog))
                return new FileInfo(filePath);

            if (debugLog)
                Debug.LogError("File not exist at path: " + filePath);

            return null;
        }

        /// <summary>
        /// Uses the FileInfo's full path, but returns it only if the file still exists on disk.
        /// Otherwise it returns null.
        /// </summary>
        public static string GetFilePath(FileInfo fileInfo, bool debugLog = false)
        {
            string filePath = fileInfo.FullName;

            if (FileExists(filePath, debugLog))
                return filePath;

            if (debugLog)
                Debug.LogError("File not exist at path: " + filePath);

            return null;
        }

        /// <summary>
        /// Takes the parent folder of the path and returns it only if that folder exists, so null
        /// covers both a missing folder and a path with no directory part.
        /// </summary>
        public static string GetFilePathDirectory(string fullFilePath, bool debugLog = false)
        {
            string directoryPath = Path.GetDirectoryName(fullFilePath);

            if (IsDirectoryExist(directoryPath, debugLog))
                return directoryPath;

            return null;
        }

        /// <summary>
        /// Empties persistentDataPath but leaves the folder itself in place.
        /// </summary>
        public static void DeleteAllUnityPersistentData()
        {
            DeleteAllDirectoryContents(Application.persistentDataPath);
        }

        /// <summary>
        /// Deletes the top-level files first and then each subfolder recursively. Nothing is caught
        /// here, so a locked or protected entry throws and stops the loop partway through.
        /// </summary>
        public static void DeleteAllDirectoryContents(string directoryPath)
        {
            DirectoryInfo directoryInfo = new(directoryPath);

            foreach (FileInfo curFileInfo in directoryInfo.GetFiles())
                curFileInfo.Delete();

            foreach (DirectoryInfo curDirectoryInfo in directoryInfo.GetDirectories())
                curDirectoryInfo.Delete(true);
        }

        // Creates a sub directly in a directory.
        public static bool CreateDirectory(string directoryPath, bool debugLog = false)
        {
            return CreateDirectory(directoryPath, out _, debugLog);
        }

        // Creates a sub directly in a directory and returns it's information.
        public static bool CreateDirectory(string directoryPath, out DirectoryInfo directoryInfo, bool debugLog = false)
        {
            // Directory.CreateDirectory also creates any missing parent folders and succeeds when
            // the folder already exists. Any exception gives false and a null directoryInfo.
            try
            {
                directoryInfo = Directory.CreateDirectory(directoryPath);

                if (debugLog)
                    Debug.Log(string.Format("Directory created successfully at time: {0}.", Directory.GetCreationTime(directoryPath)));

                return true;
            }
            catch (Exception exception)
            {
                directoryInfo = null;

                if (debugLog)
                    Debug.Log("Directory creation failed: " + exception.ToString());

                return false;
            }
        }

        /// <summary>
        /// A false result means either that the folder already existed or that creating it failed.
        /// The caller can only tell these apart through the debug log.
        /// </summary>
        public static bool CreateDirectoryIfNotExist(string directoryPath, bool debugLog = false)
        {
            if (IsDirectoryExist(directoryPath))
            {
                if (debugLog)
                    Debug.Log("Directory already exists");

                return false;
            }
            else
            {
                return CreateDirectory(directoryPath, debugLog);
            }
        }

        public static bool IsDirectoryExist(string directoryPath, bool debugLog = false)
        {
            bool isDirectroyExists = Directory.Exists(directoryPath);

            if (!isDirectroyExists && debugLog)
                Debug.LogError("Directory does not exist. Path= " + directoryPath);

            return isDirectroyExists;
        }

        /// <summary>
        /// Only IOException is caught, so other exceptions such as UnauthorizedAccessException
        /// reach the caller. File.Delete does not throw for a file that is already absent, so that
        /// case returns true.
        /// </summary>
        public static bool DeleteFile(string filePath, bool debugLog = false)
        {
            string fileName = Path.GetFileName(filePath);

            try
            {
                File.Delete(filePath);
                if (debugLog)
                    Debug.Log("Successfully deleted file: " + fileName);

                return true;
            }
            catch (IOException exception)
            {
                if (debugLog)
                    Debug.LogError("Can't delete file: " + fileName + ", Exception: " + exception.Message);

                return false;
            }
        }

        public static bool DeleteFile(FileInfo fileInfo, bool debugLog = false)
        {
            return DeleteFile(fileInfo.FullName, debugLog);
        }

        /// <summary>
        /// A missing file returns false before any rename is tried.
        /// </summary>
        public static bool RenameFile(string filePath, string newFileName, bool debugLog = false)
        {
            FileInfo fileInfo = GetFileInfo(filePath, debugLog);
            return fileInfo != null && RenameFile(fileInfo, newFileName, debugLog);
        }

        /// <summary>
        /// newFileName is a bare name that is appended to the file's own folder, so the file stays
        /// in the same directory. Exceptions from MoveTo, for instance when the target name is
        /// taken, give false.
        /// </summary>
        public static bool RenameFile(FileInfo fileInfo, string newFileName, bool debugLog = false)
        {
            string resultFilePath = fileInfo.Directory.FullName.AddBackslash() + newFileName;

            try
            {
                fileInfo.MoveTo(resultFilePath);
                return true;
            }
            catch (Exception exception)
            {
                if (debugLog)
                    Debug.LogError("Exception thrown: " + exception.Message);

                return false;
            }
        }

        /// <summary>
        /// With append set, the old text is read, the file is deleted and rewritten with the new
        /// text first. For example, a file holding "old" with textContent "new" ends up as
        /// "new\nold". Without append, the file is overwritten with "new\n". With append set, a
        /// missing file makes the StreamReader throw.
        /// </summary>
        public static void AddTextToFile(string filePath, string textContent, bool append = true)
        {
            string existingContent = null;

            if (append)
            {
                // 1. Read the existing contents into memory.
                using (StreamReader streamReader = new StreamReader(filePath))
                    existingContent = streamReader.ReadToEnd();

                // 2. Delete the existing file.
                File.Delete(filePath);
            }

            // 3. Create a new file, and write the new contents.
            using (StreamWriter streamWriter = new StreamWriter(filePath, append))
            {
                // When existingContent is still null, the concatenation treats it as an empty
                // string.
                string finalContent = textContent + "\n" + existingContent;
                streamWriter.Write(finalContent);
                streamWriter.Close();
            }
        }

        /// <summary>
        /// The three parts are joined as plain strings, so filePath needs its trailing separator
        /// and the extension its dot. For example, if Saves/slot.dat exists, it tries slot_2, then
        /// slot_3, and so on. The index is raised before its first use, so the first suffix is _2.
        /// The result has no folder or extension.
        /// </summary>
        public static string FindAvailableFileName(string filePath, string fileName, string fileExtentionName)
        {
            int duplicatedFileIndex = 1;
            string resultFileName = fileName;

            while (File.Exists(filePath + resultFileName + fileExtentionName))
            {
                duplicatedFileIndex++;
                resultFileName = fileName + "_" + duplicatedFileIndex;
            }

            return resultFileName;
        }

        /// <summary>
        /// Hashes the file as a stream and returns the 16-byte MD5 as 32 lowercase hex characters
        /// with the dashes removed.
        /// </summary>
        public static string GenerateMD5Hash(string filePath)
        {
            using MD5 md5 = MD5.Create();
            using FileStream fileStream = File.OpenRead(filePath);
            return BitConverter.ToString(md5.ComputeHash(fileStream)).Replace("-", "").ToLowerInvariant();
        }

        /// <summary>
        /// Application.dataPath ends in "Assets", so this cuts everything before that folder. For
        /// example, "/proj/Assets/Tex/a.png" becomes "Assets/Tex/a.png". The input must start with
        /// the project root for the cut to land there.
        /// </summary>
        public static string GetFileRelativePath(string fileAbsolutePath)
        {
            return fileAbsolutePath.Remove(0, Application.dataPath.Length - "Assets".Length);
        }

        /// <summary>
        /// For example, "/proj/Assets" becomes "/proj".
        /// </summary>
        public static string GetUnityProjectRootFolderPath()
        {
            return Application.dataPath.Replace("/Assets", "");
        }

        public static FileInfo[] GetAllFilesInDirectory(string directoryPath, bool debugLog = false)
        {
            return GetFilesInDirectory(directoryPath, "*.*", debugLog);
        }

        /// <summary>
        /// Runs one search per extension and joins the results in extension order. A part is added
        /// only when it passes IsValidList. The result is always an array, never null.
        /// </summary>
        public static FileInfo[] GetFilesInDirectory(string directoryPath, string[] fileExtensionNames, bool debugLog = false)
        {
            List<FileInfo> resultFileInfos = new();
            foreach (string extensionName in fileExtensionNames)
            {
                string extensionNameSearchPattern = "*." + extensionName;
                FileInfo[] extensionNameFilesInfo = GetFilesInDirectory(directoryPath, extensionNameSearchPattern, debugLog);

                if (extensionNameFilesInfo.IsValidList())
                    resultFileInfos.AddRange(extensionNameFilesInfo);
            }

            return resultFileInfos.ToArray();
        }

        /// <summary>
        /// Returns null when the folder is missing. Refresh reloads the DirectoryInfo state before
        /// listing, and GetFiles with a pattern searches only the top level.
        /// </summary>
        public static FileInfo[] GetFilesInDirectory(string directoryPath, string searchPattern, bool debugLog = false)
        {
            if (IsDirectoryExist(directoryPath, debugLog))
            {
                var contentFileInfo = new DirectoryInfo(directoryPath);
                contentFileInfo.Refresh();

                return contentFileInfo.GetFiles(searchPattern);
            }

            return null;
        }

        /// <summary>
        /// Joined with "/" rather than Path.Combine, so relativeFilePath should not start with a
        /// separator.
        /// </summary>
        public static bool IsFileExistInStreamingAssets(string relativeFilePath)
        {
            return FileExists(Application.streamingAssetsPath + "/" + relativeFilePath);
        }

        /// <summary>
        /// Passes true to FileExists, so a missing file is logged as an error.
        /// </summary>
        public static bool IsFileExistInPersistentPath(string fileName)
        {
            string filePath = Path.Combine(Application.persistentDataPath, fileName);
            return FileExists(filePath, true);
        }

        public static string AddBackslash(string filePath)
        {
            return filePath + "\\";
        }

        /// <summary>
        /// The timestamp is UTC at one-second resolution, so two calls within the same second give
        /// the same name.
        /// </summary>
        public static string GenerateFileName(string baseName = "File", string extensionName = "bin", bool appendTimestamp = true)
        {
            string resultFileName;

            if (appendTimestamp)
            {
                // e.g: File-20240907-154530.bin
                resultFileName = $"{baseName}-{DateTime.UtcNow.ToString("yyyyMMdd-HHmmss")}.{extensionName}";
            }
            else
            {
                // e.g: Data.bin
                resultFileName = $"{baseName}.{extensionName}";
            }

            return resultFileName;
        }

        public static string CombinePath(string path1, string path2)
        {
            return Path.Combine(path1, path2);
        }

        public static string NameWithoutExtension(this FileInfo fileInfo)
        {
            return Path.GetFileNameWithoutExtension(fileInfo.Name);
        }

        // Select files from given fileInfos by file attributes.
        public static IEnumerable<FileInfo> SelectFilesByAttributes(this IEnumerable<FileInfo> fileInfos, FileAttributes fileAttributes, bool removeSelected = false)
        {
            // HasFlag is true only when every bit in fileAttributes is set on the file. With
            // removeSelected, the matching entries are passed to RemoveRange on a copied list.
            // Otherwise only the matches are returned.
            var resultFileInfos = fileInfos.ToList();
            var selectedFileInfos = fileInfos.Where(curFileInfo => curFileInfo.Attributes.HasFlag(fileAttributes));

            if (removeSelected)
            {
                resultFileInfos.RemoveRange(selectedFileInfos);
                return resultFileInfos;
            }
            else
            {
                return selectedFileInfos.ToList();
            }
        }

        // Select files from given FileInfos whose file names contain the given file name content.
        public static List<FileInfo> SelectFilesIfNameContains(this IEnumerable<FileInfo> fileInfos, string fileNameContent, bool removeSelected = false)
        {
            // string.Contains here is ordinal and case-sensitive. removeSelected works the same
            // way as in SelectFilesByAttributes.
            var resultFileInfos = fileInfos.ToList();
            var selectedFileInfos = fileInfos.Where(curFileInfo => curFileInfo.Name.Contains(fileNameContent));

            if (removeSelected)
            {
                resultFileInfos.RemoveRange(selectedFileInfos);
                return resultFileInfos;
            }
            else
            {
                return selectedFileInfos.ToList();
            }
        }

        /// <summary>
        /// The projection is lazy, so the full paths are read only when the result is enumerated.
        /// </summary>
        public static IEnumerable<string> ToFilePaths(this IEnumerable<FileInfo> fileInfos)
        {
            return fileInfos.Select(curFileInfo => curFileInfo.FullName);
        }
    }
}
