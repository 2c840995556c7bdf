/*
 * Translates between display paths, which begin with virtual prefixes such as
 * root\persistentpath\, and real system paths, using one static prefix table.
 * InitializeComparableKnownFolders fills that table once, under a lock, from
 * GetComparableKnownFolders. Until then both mapping methods see an empty table: system paths come
 * back prefixed with system\, and display paths map to null unless they already start with
 * system\. Each mapping walks the table and, for the first entry whose prefix matches, swaps that
 * prefix through ReplaceStart.
 */
using CalriNia.VeldeLin.Utilities.FileIOUtils;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CalriNia.Services.FileIOService
{

	public static class PlatformSpecificFolders
	{
		/// <summary>
		/// Keys are normalised display-folder prefixes and values the matching system folders; only
		/// InitializeComparableKnownFolders writes here.
		/// </summary>
		private static readonly Dictionary<string, string> _knownFolders = new Dictionary<string, string>();
        private static bool _isInitialized = false;
        private static readonly object _locker = new object();

		public static void InitializeComparableKnownFolders()
		{
            lock (_locker)
            {
                // Repeated or concurrent calls return here, so the table is built once per
                // process.
                if (_isInitialized)
                {
                    return;
                }

                var comparableKnownFolders = GetComparableKnownFolders();
                foreach (var knownFolder in comparableKnownFolders)
                {
                    if (!_knownFolders.ContainsKey(knownFolder.Key))
                    {
                        _knownFolders.Add(knownFolder.Key, knownFolder.Value);
                    }
                }

                _isInitialized = true;
            }
        }

		public static string MapSystemToDisplayPath(string systemPath)
		{
			if (string.IsNullOrEmpty(systemPath))
			{
				return null;
			}

			systemPath = CalriNiaFileIOUtilities.NormalizePath(systemPath, isDisplayPath: false);

            // The first matching entry wins, so the order in which entries were added decides
            // between overlapping prefixes: the profile's documents folder is added before the
            // whole profile.
            var knownFolders = _knownFolders.Keys.ToArray();
			foreach (var key in knownFolders)
			{
				string replaced = systemPath.ReplaceStart(_knownFolders[key], key);
				if (replaced != null)
				{
					return CalriNiaFileIOUtilities.NormalizePath(replaced, isDisplayPath: true);
				}
			}

			// No known folder matched, so the raw system path is kept behind a system\ prefix,
			// which MapDisplayToSystemPath strips again on the way back.
			return "system\\" + systemPath;
		}

		public static string MapDisplayToSystemPath(string displayPath)
		{
			if (string.IsNullOrEmpty(displayPath))
			{
				return null;
			}

			displayPath = CalriNiaFileIOUtilities.NormalizePath(displayPath, isDisplayPath: true);

			// This is checked before the table, so such paths never reach the root\ entry.
			if (displayPath.StartsWith("system\\"))
			{
				return CalriNiaFileIOUtilities.NormalizePath(displayPath.ReplaceStart("system\\", ""), isDisplayPath: CalriNiaFileIOUtilities.IsWindowsFileSystem);
			}

            var knownFolders = _knownFolders.Keys.ToArray();
			foreach (var key in knownFolders)
			{
				// The final "root\" entry maps to itself, so an unmatched "root\" path comes back
				// unchanged on Windows, not null (elsewhere it is no system path: null).
				string replaced = displayPath.ReplaceStart(key, _knownFolders[key]);
				if (replaced != null)
				{
					// Windows' system paths have the display form; elsewhere the mapped path is normalised as a system path.
					return CalriNiaFileIOUtilities.NormalizePath(replaced, isDisplayPath: CalriNiaFileIOUtilities.IsWindowsFileSystem);
				}
			}

			// Reached for a display path starting with neither system\ nor a table key, which
			// includes every non-system\ path before initialisation.
			return null;
		}

		/// <summary>
		/// Each entry sits in its own try, so one failure drops only that entry. Failures are
		/// logged in the editor, and the library entries also log outside it.
		/// </summary>
		private static ComparableKnownFolders GetComparableKnownFolders()
		{
			var paths = new ComparableKnownFolders();
			string folderPath = null;

			try
			{
				// ExpandEnvironmentVariables leaves an unset variable as literal text, so the
				// entry is still added, with %userprofile% left in it.
				folderPath = Environment.ExpandEnvironmentVariables("%userprofile%") + @"\documents";
				paths.Add($@"root\knownfolders\documents\", folderPath);
			}
			catch (Exception ex)
			{
				if(Application.isEditor)
				{
					Debug.LogWarning(ex.Message);
				}
			}
			try
			{
				folderPath = Environment.ExpandEnvironmentVariables("%userprofile%") + @"\3d objects\";
				paths.Add($@"root\knownfolders\3d objects\", folderPath);
			}
			catch (Exception ex)
			{
				if(Application.isEditor)
				{
					Debug.LogWarning(ex.Message);
				}
				Debug.LogWarning("---> 3D Object " + ex.Message);
			}
			try
			{
				folderPath = Environment.ExpandEnvironmentVariables("%userprofile%") + @"\pictures\";
				paths.Add($@"root\knownfolders\pictures\", folderPath);
			}
			catch (Exception ex)
			{
				if(Application.isEditor)
				{
					Debug.LogWarning(ex.Message);
				}
				Debug.LogWarning("---> PicturesLibrary " + ex.Message);
			}
			try
			{
				folderPath = Environment.ExpandEnvironmentVariables("%userprofile%") + @"\music\";
				paths.Add($@"root\knownfolders\Music\", folderPath);
			}
			catch (Exception ex)
			{
				if(Application.isEditor)
				{
					Debug.LogWarning(ex.Message);
				}
				Debug.LogWarning("---> MusicLibrary " + ex.Message);
			}
			try
			{
				folderPath = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
				paths.Add($@"root\knownfolders\Videos\", folderPath);
			}
			catch (Exception ex)
			{
				if (Application.isEditor)
				{
					Debug.LogWarning(ex.Message);
				}
				Debug.LogWarning("---> VideosLibrary " + ex.Message);
			}
			try
			{
				paths.Add($@"root\streamingassets\", Application.streamingAssetsPath);
			}
			catch (Exception ex)
			{
				if(Application.isEditor)
				{
					Debug.LogWarning(ex.Message);
				}
			}
			try
			{
				paths.Add($@"root\applicationdatapath\", Application.dataPath);
			}
			catch (Exception ex)
			{
				if(Application.isEditor)
				{
					Debug.LogException(ex);
				}
			}
			try
			{
				paths.Add($@"root\persistentpath\", Application.persistentDataPath);
			}
			catch (Exception ex)
			{
				if(Application.isEditor)
				{
					Debug.LogException(ex);
				}
			}
			try
			{
				// Only the root\ entry below is virtual; this whole-profile entry comes after the
				// specific knownfolders entries, so it is tried only after they fail to match.
				bool isVirtual = false;
				folderPath = Environment.ExpandEnvironmentVariables("%userprofile%");
				paths.Add($@"root\knownfolders\", folderPath, isVirtual);
			}
			catch (Exception ex)
			{
				if(Application.isEditor)
				{
					Debug.LogWarning(ex.Message);
				}
			}

			// Add root (this should always be last)
			try
			{
				// Because isVirtual is true, the value root\ is normalised as a display folder and
				// maps onto itself.
				paths.Add($@"root\", @"root\", isVirtual: true);
			}
			catch (Exception ex)
			{
				if(Application.isEditor)
				{
					Debug.LogWarning(ex.Message);
				}
			}
			return paths;
		}

		/// <summary>
		/// Returns null rather than str when the prefix is absent, which the mapping loops treat as
		/// "try the next entry". The match is case-sensitive. Example: with str
		/// root\persistentpath\a.txt and originValue root\persistentpath\ (20 characters), the
		/// first 20 characters are removed and replace is inserted before a.txt.
		/// </summary>
		private static string ReplaceStart(this string str, string originValue, string replace)
		{
			if (!str.StartsWith(originValue))
			{
				return null;
			}

			int trimLength = originValue.Length;
			return str.Remove(0, Math.Min(trimLength, str.Length)).Insert(0, replace);
		}
	}

	/// <summary>
	/// Normalises both sides of every entry on Add and silently skips any entry whose display or
	/// system path is null or empty.
	/// </summary>
	internal class ComparableKnownFolders : Dictionary<string, string>
	{
		public void Add(string displayPath, string systemPath)
		{
			Add(displayPath, systemPath, false);
		}

		public void Add(string displayPath, string systemPath, bool isVirtual)
		{
			if (string.IsNullOrEmpty(displayPath) || string.IsNullOrEmpty(systemPath))
			{
				return;
			}

			// A virtual system path is normalised with the display-path setting, so root\ keeps
			// its display form.
			string normalizedDisplayPath = CalriNiaFileIOUtilities.NormalizeFolderPath(displayPath, true);
			string normalizedSystemPath = CalriNiaFileIOUtilities.NormalizeFolderPath(systemPath, isVirtual);

			// A duplicate display key makes Dictionary.Add throw ArgumentException, which
			// GetComparableKnownFolders catches for that entry alone.
			base.Add(normalizedDisplayPath, normalizedSystemPath);
		}
	}
}
