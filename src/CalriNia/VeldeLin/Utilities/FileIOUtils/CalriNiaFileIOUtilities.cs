using System;
using System.IO;
using CalriNia.VeldeLin.Definitions.FileIOService;
using Microsoft.MixedReality.Toolkit.Utilities;
using System.Text.RegularExpressions;
using UnityEngine;

namespace CalriNia.VeldeLin.Utilities.FileIOUtils
{
	public static class CalriNiaFileIOUtilities
	{
		/// <summary>
		/// System path limit by default is 260 characters. We use 250, because we need
		/// to append config files on the end of path
		/// </summary>
		private const int MAX_PATH_LENGTH = 250;

		/// <summary>
		/// Used as replacer during long file name truncation
		/// </summary>
		private const string TOO_LONG_FILE_NAME_REPLACER = "[...]";

		/// <summary>
		/// Display-path roots. They end with a backslash because CombinePaths appends directly to
		/// them and IsEssentialDirectory compares them as whole strings.
		/// </summary>
		public const string STREAMINGASSETS = "root\\streamingassets\\";
		public const string APPLICATIONDATA = "root\\applicationdatapath\\";
		public const string DOCUMENTS = "root\\knownfolders\\documents\\";
		public const string OBJECTS3D = "root\\knownfolders\\3d objects\\";
		public const string PICTURES = "root\\knownfolders\\pictures\\";
		public const string MUSIC = "root\\knownfolders\\Music\\";
		public const string VIDEOS = "root\\knownfolders\\Videos\\";
		public const string PERSISTENTDATA = "root\\persistentpath\\";
		public const string ROOT = "root\\";
		public const string KNOWNFOLDERS = "root\\knownfolders\\";
		public const string SYSTEMPATH = "system\\";
		public const string CALRINIA_SPACE_FOLDER_NAME = "Calrinia Space";
		public const string APPLICATION_LOG_FILE_NAME = "CalriniaSpace_Log";
		public const string CALRINIA_SPACE_FOLDER_PATH = "root\\knownfolders\\3d objects\\" + CALRINIA_SPACE_FOLDER_NAME + "\\";
		public const string SAVED_SPACES_FOLDER_NAME = "Saved Spaces";
		public const string CLOUD_EXPORTED_SCENE_SUBFOLDER_NAME = "AR3S_export";
		public const string LOCAL_EXPORTED_SCENE_SUBFOLDER_NAME = "Export";
		public const string META_DATA_FOLDER_NAME = "Metadata";

		/// <summary>
		/// Tries to shorten a given file name if length of local path is above MAX_PATH_LENGTH
		/// </summary>
		/// <param name="directorySystemPath">The local directory of the file</param>
		/// <param name="fileName">The file name</param>
		/// <returns>True, if file name is shortened, false if file name is invalid</returns>
		public static bool TryShortenFileNameIfTooLong(string directorySystemPath, ref string fileName)
		{
			// Take apart file extension from name
			var extension = Path.GetExtension(fileName);
			// Only the name part is shortened; the extension is kept intact.
			var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(fileName);

			// Calc new length of path
			var totalPathLen = directorySystemPath.Length + fileName.Length;
			if (totalPathLen <= MAX_PATH_LENGTH)
			{
				return true;
			}

			// Calculate how many characters we have to delete
			var numCharsToRemove = totalPathLen + TOO_LONG_FILE_NAME_REPLACER.Length - MAX_PATH_LENGTH;

			// Calculate the range in the middle of filename from which characters will be cut
			var charRangeStart = fileNameWithoutExtension.Length / 2 - numCharsToRemove / 2;

			// If the cut would reach the start of the name, the method reports failure and leaves
			// fileName unchanged.
			if (charRangeStart <= 0)
			{
				return false;
			}

			// Remove characters from the filename
			var shortenedFilename = fileNameWithoutExtension.Remove(charRangeStart, numCharsToRemove);

			// Insert replacer to the remvoed place
			shortenedFilename = shortenedFilename.Insert(charRangeStart, TOO_LONG_FILE_NAME_REPLACER);

			// Put together the filename and extension
			fileName = shortenedFilename + extension;

			// Success
			return true;
		}

		/// <summary>
		/// Only ApplicationData is reported unsupported.
		/// </summary>
		public static bool IsPathDefaultImplementationSupported(DefaultPath implementation)
		{
			if (implementation == DefaultPath.ApplicationData)
			{
				return false;
			}

			return true;
		}

		public static string GetDefaultPath(DefaultPath defaultImplementation)
		{
			string defaultPath;
			switch (defaultImplementation)
			{
				case DefaultPath.ApplicationData:
					defaultPath = APPLICATIONDATA;
					break;
				case DefaultPath.Documents:
					defaultPath = DOCUMENTS;
					break;
				case DefaultPath.Objects3D:
					defaultPath = OBJECTS3D;
					break;
				case DefaultPath.PersistentData:
					defaultPath = PERSISTENTDATA;
					break;
				case DefaultPath.Pictures:
					defaultPath = PICTURES;
					break;
				case DefaultPath.StreamingAssets:
					defaultPath = STREAMINGASSETS;
					break;
				case DefaultPath.Music:
					defaultPath = MUSIC;
					break;
				case DefaultPath.Videos:
					defaultPath = VIDEOS;
					break;
				case DefaultPath.CalriniaSpace:
					defaultPath = CALRINIA_SPACE_FOLDER_PATH;
					break;
				default:
					return null;
			}

			// Returned as a lower-case display path. An unmapped value returns null before
			// normalisation.
			return NormalizePath(defaultPath, true);
		}

		public static bool IsEssentialDirectory(ICalriNiaDirectory directory)
		{
			// Exact match against the constants, so the trailing backslash must be identical;
			// letter case is ignored for the mixed-case constants.
			string directoryPath = directory.FullDisplayPath;

			switch (directoryPath)
			{
				case STREAMINGASSETS:
				case APPLICATIONDATA:
				case DOCUMENTS:
				case OBJECTS3D:
				case PICTURES:
				case var _ when string.Equals(directoryPath, MUSIC, StringComparison.OrdinalIgnoreCase):
				case var _ when string.Equals(directoryPath, VIDEOS, StringComparison.OrdinalIgnoreCase):
				case PERSISTENTDATA:
				case var _ when string.Equals(directoryPath, CALRINIA_SPACE_FOLDER_PATH, StringComparison.OrdinalIgnoreCase):
				case ROOT:
				case KNOWNFOLDERS:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// No separator is inserted, so subCustomPath must end with one before fileName is
		/// appended. A null default path concatenates as empty.
		/// </summary>
		public static string CombinePaths(DefaultPath pathDefaultImplemenation, string subCustomPath, string fileName = "")
		{
			return NormalizePath(GetDefaultPath(pathDefaultImplemenation) + subCustomPath + fileName, true);
		}

		/// <summary>
		/// Returns path with trailing '\' at the end.
		/// Useful for directory paths.
		/// </summary>
		public static string NormalizeFolderPath(string path, bool isDisplayPath = false)
		{
			// Requires a non-null path; either separator counts as already terminated.
			if (!path.EndsWith("/") &&
			    !path.EndsWith("\\"))
			{
				// Add slash at the end
				path += "\\";
			}

			return NormalizePath(path, isDisplayPath);
		}

		/// <summary>
		/// Forwards path to the format used by Peppermint
		/// </summary>
		/// <param name="path">The input path.</param>
		/// <param name="isDisplayPath">If true the path will be displayed to the user.</param>
		/// <returns>Path using backslash separators, lowercase on Windows (a system path off Windows: this platform's form)</returns>
		public static string NormalizePath(string path, bool isDisplayPath = false)
		{
			// Null or empty input returns null rather than throwing.
			if (string.IsNullOrEmpty(path))
			{
				return null;
			}

			if (!isDisplayPath)
			{
				// Normalize path for proper FileSystemWatcher filtering
				// For a demonstration run two instances of \\Calrinia.VeldeLin and run the sample AR3S_export_V05_01 in both.
				// If the FSW filters aren't equal the changes to the filesystem won't be detected by the unmatched instance

				try
				{
					// Uri needs an absolute path; relative or malformed input throws and ends in a
					// null result.
					path = Path.GetFullPath(new Uri(IsWindowsFileSystem ? path : path.Replace('\\', '/')).LocalPath);
				}
				catch (Exception e)
				{
					if (Application.isEditor)
					{
						// Skip \\?\ device validation on UWP due to occasional crashes in native plugin
						// Application is run with random characters in editor, which can resolve too long or invalid path,
						// causing IsDevicePath to throw.
						// Console: System.ArgumentException: 'The path is not of a legal form.'
						UnityEngine.Debug.LogError("Can't normalize system path: " + path + "\n" + e);
					}

					// Invalid path detected
					return null;
				}

				// Off Windows a system path stays in this platform's form: '/' separators and its case.
				if (!IsWindowsFileSystem)
				{
					return path;
				}
			}

			// Display paths skip the resolution above and are only reformatted.
			path = path.Replace("/", @"\");

			// Windows' file system ignores case, so paths are lowercased there to compare alike. A case-sensitive file system
			// (/a/file.txt is not /A/FILE.txt) keeps the case, so a display path maps back to the same file.
			return IsWindowsFileSystem ? path.ToLowerInvariant() : path;
		}

		/// <summary>
		/// Windows' paths: '\' separators, case ignored. Elsewhere ('/', case-sensitive) display paths keep their case and
		/// system paths their platform form.
		/// </summary>
		public static bool IsWindowsFileSystem => Path.DirectorySeparatorChar == '\\';

		/// <summary>
		/// Checks if a given path is part of a demo folder
		/// </summary>
		/// <param name="path">The path which has to be checked</param>
		/// <returns>True, if path contains a demo folder. False if not</returns>
		public static bool IsPartOfDemoFolder(string path)
		{
            // The first pattern is anchored at the start; the second matches anywhere. Both expect
            // the lower-case backslash form that NormalizePath produces.
            if(Regex.IsMatch(path, @"^root\\knownfolders\\documents\\[^\\]+\\assets\\streamingassets\\") || 
               Regex.IsMatch(path, @"root\\streamingassets\\"))
            {
                return true;
            }

            return false;
		}

		public static void ShowExplorer(string itemPath)
		{
			itemPath = itemPath.Replace(@"/", @"\");
			// explorer doesn't like front slashes
			itemPath = itemPath.Replace("\"", string.Empty);
			// Quotes were stripped above, so the path cannot close the surrounding quotes early.
			System.Diagnostics.Process.Start("explorer.exe", "\"" + itemPath + "\"");
		}

		/// <summary>
		/// Copies given text to system clipboard
		/// </summary>
		/// <param name="textToCopy"></param>
		public static void CopyToClipboard(string textToCopy)
		{
			GUIUtility.systemCopyBuffer = textToCopy;
		}
	}
}
