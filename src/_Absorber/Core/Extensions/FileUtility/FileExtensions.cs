/*
 * String and FileInfo helpers for file names: appending extensions taken from an enum, stripping
 * extensions, adding and removing a dash-separated date suffix, normalising slashes and making
 * paths under the Unity data folder Assets-relative. GetEnding turns an enum member into its
 * dotted ending for both AddFileExtension and HasExtenstion, so writing and matching agree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace _Absorber.Core.Extensions.FileUtility
{
    public static class FileExtensions
    {
        /// <summary>
        /// Each member's name is the literal extension text because GetEnding uses ToString, so
        /// renaming a member changes what is written and matched.
        /// </summary>
        public enum FileEndExtensions
        {
            none,
            mp4,
            txt,
            exe,
            jpeg,
            png,
            json,
            absv,
            meta,
            tmp,
            zip,
            mkv,
            prefab,
            asset,
            hash,
            snap,
            cs,
            bin,
            geojson,
            uss
        }

        /// <summary>
        /// Adds the provided extension to the given path.
        /// </summary>
        public static string AddFileExtension(this string path, FileEndExtensions extension)
        {
            // A null, empty or whitespace path comes back unchanged; otherwise "clip" with mp4
            // gives "clip.mp4".
            if (string.IsNullOrWhiteSpace(path))
            {
                return path;
            }
            return path + extension.GetEnding();
        }

        public static IEnumerable<string> WithoutExtensions(this IEnumerable<FileInfo> files)
        {
            // The sequence is enumerated once and a new array is returned, so the work is done
            // eagerly.
            FileInfo[] enumerated = files.ToArray();
            string[] withoutExtensions = new string[enumerated.Length];
            for (int i = 0; i < enumerated.Length; i++)
            {
                withoutExtensions[i] = Path.GetFileNameWithoutExtension(enumerated[i].Name);
            }
            return withoutExtensions;
        }

        public static IEnumerable<string> WithoutExtensions(this IEnumerable<string> files)
        {
            string[] enumerated = files.ToArray();
            int length = enumerated.Length;
            string[] withoutExtensions = new string[length];
            for (int i = 0; i < length; i++)
            {
                // Strips the directory as well as the extension, so "a/b/c.txt" becomes "c".
                withoutExtensions[i] = Path.GetFileNameWithoutExtension(enumerated[i]);
            }
            return withoutExtensions;
        }

        /// <summary>
        /// Adds the today date to the filename, useful when making new releases etc.
        /// If no format is given, the format is "d.M.yyyy"
        /// </summary>
        public static string AddTodayDate(this string fileName, string dateFormat = "d.M.yyyy")
        {
            // The dash is the separator GetFileNameWithoutDate cuts at; the date comes from local
            // time.
            return fileName + "-" + DateTime.Now.ToString(dateFormat);
        }

        /// <summary>
        /// Returns the filename without the date format ext: ("d.M.yyyy")
        /// </summary>
        public static string GetFileNameWithoutDate(this string fileNameWithDate)
        {
            string filename = Path.GetFileNameWithoutExtension(fileNameWithDate);
            // Cuts at the last dash after any extension is dropped, so "build-stamp.zip" gives
            // "build"; with no dash, or only a leading one, the whole name is kept.
            int lastIndex = filename.LastIndexOf('-');
            if (lastIndex <= 0)
            {
                return filename;
            }
            return filename.Substring(0, lastIndex);
        }

        /// <summary>
        /// Creates a file path with prefix and postfix.
        /// </summary>
        public static string CreateFilePathWithPrefixPostfix(string folder, string fileName, string prefix = "", string postfix = "")
        {
            // The postfix follows the whole file name, so for "map.json" it lands after the
            // extension.
            return Path.Combine(folder, prefix + fileName + postfix);
        }

        /// <summary>
        /// Checks if the path has a file extension.
        /// </summary>
        public static bool HasExtenstion(this string path, FileEndExtensions extensionToMatch)
        {
            string extension = Path.GetExtension(path);
            // Path.GetExtension keeps the dot, as GetEnding does, and case is ignored, so
            // "IMG.PNG" matches png.
            return !string.IsNullOrEmpty(extension) && string.Equals(extensionToMatch.GetEnding(), extension, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Replaces backslash paths to normal forward slash
        /// </summary>
        public static string FixPathSlash(this string path)
        {
            return path.Replace("\\", "/");
        }

        public static string ToAssetPath(this string path)
        {
            string fixedPath = FixPathSlash(path);
            // Slashes are fixed first so backslash input can match; with dataPath "/proj/Assets",
            // "\proj\Assets\a.png" gives "Assets/a.png".
            if (fixedPath.StartsWith(UnityEngine.Application.dataPath))
            {
                return ("Assets" + fixedPath[UnityEngine.Application.dataPath.Length..]);
            }
            // Outside the data folder the original input is returned, backslashes included.
            return path;
        }

        public static string GetEnding(this FileEndExtensions extension)
        {
            return "." + extension.ToString();
        }
    }
}
