/*
 * Resolves the Assembly Extension folder and its subfolders under the Calrinia Space folder, both
 * as backslash-terminated relative paths wrapped in CalriNiaDirectory and as full system paths,
 * and creates them on disk on demand. GenerateAssemblyFolder first ensures the Assembly Extension
 * root exists, then the requested subfolder. The sequence, screenshot and report helpers call it
 * before adding deeper folders. Both name switches must map the same enum values.
 */
using System;
using System.Globalization;
using System.IO;
using CalriNia.Services;
using CalriNia.Services.FileIOService;
using UnityEngine;

namespace CalriNia.Assembly.Utilities
{
    /// <summary>
    /// Maps AssemblyFolder values to folders under Calrinia Space\Assembly Extension and creates
    /// them on demand.
    /// </summary>
    public static class AssemblyFileIOUtilities
    {
        private const string CALRINIA_SPACE_FOLDER = @"root\knownfolders\3d objects\Calrinia Space\";
        /// <summary>
        /// This must equal CALRINIA_SPACE_FOLDER plus "Assembly Extension\" so the relative and
        /// absolute paths agree.
        /// </summary>
        private const string ASSEMBLY_EXTENSION_FOLDER = @"root\knownfolders\3d objects\Calrinia Space\Assembly Extension\";
        /// <summary>
        /// Each name appears in both GetAssemblyFolderName and GetAssemblyFolder, so a rename
        /// changes relative and absolute paths together.
        /// </summary>
        private const string EXPORTED_ASSEMBLIES_FOLDER_NAME = "Exported Assemblies";
        private const string ASSEMBLY_SEQUENCES_FOLDER_NAME = "Assembly Sequences";
        private const string SCREENSHOT_FOLDER_NAME = "Screenshots";

        /// <summary>
        /// Names the per-day screenshot and report folders: four-digit year, then two-digit month
        /// and day, joined by underscores.
        /// </summary>
        public const string MEDIA_DATETIME_FORMAT = "yyyy_MM_dd";

        /// <summary>
        /// Root is -1 so the subfolders number from 0. Enum.GetValues still returns Root, and
        /// GenerateAssemblyFolder creates no subfolder for it.
        /// </summary>
        public enum AssemblyFolder { Root = -1, AssemblySequences, ExportedAssemblies, Screenshots, Reports };

        /// <summary>
        /// Names serve as sequence subfolder names as they stand and, lower-cased with a leading
        /// dot, as file extensions.
        /// </summary>
        public enum SequenceFileExtension { XML, CSV };

        internal static void GenerateAssemblyFolders()
        {
            var rootPath = new CalriNiaDirectory(CALRINIA_SPACE_FOLDER, true).FullSystemPath;

            foreach (AssemblyFolder value in Enum.GetValues(typeof(AssemblyFolder)))
            {
                var folderName = Path.Combine(rootPath, GetAssemblyFolderName(value));
                // Root gives false here, and existing folders do too, so only freshly created
                // subfolders are logged.
                if (GenerateAssemblyFolder(value, out _))
                {
                    Debug.Log($"Generated the Assembly Extension folder \"{folderName}\"..");
                }
            }
        }

        /// <summary>
        /// <para>
        /// Generates the specified Assembly Extension Folder if it does not exists. If it does, it returns the path it found.
        /// </para>
        /// <para>
        /// Returns True if it generated a folder; False if not.
        /// </para>
        /// </summary>
        internal static bool GenerateAssemblyFolder(AssemblyFolder folder, out string generatedPath)
        {
            var assemblyPath = Path.Combine(new CalriNiaDirectory(CALRINIA_SPACE_FOLDER, true).FullSystemPath, "Assembly Extension");

            // Check the root folder
            if (!Directory.Exists(assemblyPath))
            {
                Directory.CreateDirectory(assemblyPath);
                Debug.Log($"Generated the Assembly Extension root folder \"{assemblyPath}\"..");
            }

            // Check Sub Folders
            generatedPath = assemblyPath;

            // For Root the out value is the Assembly Extension path, and the result is false even
            // if the root was just created.
            if (folder == AssemblyFolder.Root)
            {
                return false;
            }

            generatedPath = Path.Combine(assemblyPath, GetAssemblyFolderName(folder));
            
            // An existing subfolder gives false but still returns its full path, so callers can
            // use generatedPath either way.
            if (Directory.Exists(generatedPath))
                return false;

            Debug.Log($"Creating the Assembly Extension folder \"{generatedPath}\"..");
            Directory.CreateDirectory(generatedPath);

            return true;
        }

        private static string GetAssemblyFolderName(AssemblyFolder folder)
        {
            // Root maps to the same name that GenerateAssemblyFolder combines onto the Calrinia
            // Space path. Reports uses the enum name itself.
            return folder switch
            {
                AssemblyFolder.Root => "Assembly Extension",
                AssemblyFolder.ExportedAssemblies => EXPORTED_ASSEMBLIES_FOLDER_NAME,
                AssemblyFolder.AssemblySequences => ASSEMBLY_SEQUENCES_FOLDER_NAME,
                AssemblyFolder.Screenshots => SCREENSHOT_FOLDER_NAME,
                AssemblyFolder.Reports => AssemblyFolder.Reports.ToString(),
                _ => throw new ArgumentOutOfRangeException(nameof(folder), folder, null)
            };
        }

        private static string GetAssemblyFolder(AssemblyFolder folder)
        {
            // The trailing backslash lets callers append folder names by concatenation, as
            // GetSequenceDirectoryPath does.
            return folder switch
            {
                AssemblyFolder.Root => ASSEMBLY_EXTENSION_FOLDER,
                AssemblyFolder.ExportedAssemblies => ASSEMBLY_EXTENSION_FOLDER + EXPORTED_ASSEMBLIES_FOLDER_NAME + "\\",
                AssemblyFolder.AssemblySequences => ASSEMBLY_EXTENSION_FOLDER + ASSEMBLY_SEQUENCES_FOLDER_NAME + "\\",
                AssemblyFolder.Screenshots => ASSEMBLY_EXTENSION_FOLDER + SCREENSHOT_FOLDER_NAME + "\\",
                AssemblyFolder.Reports => ASSEMBLY_EXTENSION_FOLDER + AssemblyFolder.Reports.ToString() + "\\",
                _ => throw new ArgumentOutOfRangeException(nameof(folder), folder, null)
            };
        }

        public static CalriNiaDirectory GetAssemblyDirectory(AssemblyFolder folder)
        {
            return new CalriNiaDirectory(GetAssemblyFolder(folder), true);
        }

        public static CalriNiaDirectory GetSequenceDirectoryPath(SequenceFileExtension fileExtension)
        {
            var fileExtensionFolder = GetAssemblyFolder(AssemblyFolder.AssemblySequences);
            var folder = new CalriNiaDirectory(fileExtensionFolder, true);

            // The Assembly Sequences folder must exist before the XML or CSV subfolder is created
            // inside it.
            if (!folder.Exists())
                GenerateAssemblyFolder(AssemblyFolder.AssemblySequences, out _);

            var path = Path.Combine(folder.FullSystemPath, fileExtension.ToString());

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            // Return Relative Path with the correct "/" <-> "\\" ratio.
            return new CalriNiaDirectory(fileExtensionFolder + fileExtension.ToString() + "\\", true);
        }

        public static string GetSequenceFileExtension(SequenceFileExtension sequenceFileExtension)
        {
            // XML becomes ".xml" and CSV becomes ".csv".
            return "." + sequenceFileExtension.ToString().ToLower();
        }

        public static string GetScreenshotSaveDirectoryPath(string modelName, DateTime dateTime)
        {
            // Only the Screenshots folder is created. The model-name and date folders in the
            // returned path are left to the caller.
            GenerateAssemblyFolder(AssemblyFolder.Screenshots, out var generatedPath);

            return Path.Combine(generatedPath, modelName, dateTime.ToString(MEDIA_DATETIME_FORMAT));
        }
        /// <summary>
        /// Unlike GetScreenshotSaveDirectoryPath, this also creates the model-name and date folders
        /// before returning their path.
        /// </summary>
        public static string EnsureReportSaveDirectoryPath(string modelName, DateTime dateTime)
        {
            GenerateAssemblyFolder(AssemblyFolder.Reports, out var generatedPath);
            var path = Path.Combine(generatedPath, modelName, dateTime.ToString(MEDIA_DATETIME_FORMAT));

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return path;
        }

        /// <summary>
        /// Returns a unique Identifier for a DateTime-like in the form of [yyyy-MM-dd-HH-mm-ss] as a String.
        /// </summary>
        public static string GenerateUniqueDateTimeString()
        {
            // The invariant culture keeps the calendar and digits independent of the user's
            // locale. The result has one-second resolution, so calls within the same second return
            // equal strings.
            var year = DateTime.Now.ToString($"yyyy-MM-dd", CultureInfo.InvariantCulture);
            var time = DateTime.Now.ToString($"HH-mm-ss", CultureInfo.InvariantCulture);

            return $"[{year}-{time}]";
        }
    }
}
