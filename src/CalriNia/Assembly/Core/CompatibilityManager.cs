/*
 * Checks whether a loaded asset bundle or training file matches the running application's version.
 * The version is read from a bracketed tag in the bundle root's name or the training path, parsed,
 * and compared with Application.version. Three listed versions count as compatible with each
 * other. Bundles are first scanned for missing scripts and Attachable components, to reject models
 * that are not assembly models or whose references broke. Results from the reference check and
 * from version comparison go through OnCompatibilityDetermined, which shows a toast through
 * AppManager and then raises the static CompatibilityDetermined event.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Cysharp.Threading.Tasks;
using CalriNia.Assembly.Attachments;
using CalriNia.Assembly.Core.Definitions.Compatibility;
using CalriNia.Assembly.Utilities;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using AssetBundle = UnityEngine.AssetBundle;
using Object = UnityEngine.Object;

namespace CalriNia.Assembly.Core
{
	[Serializable]
	public class CompatibilityManager
	{
		/// <summary>
		/// Matches tags like "[v2023.1.0.12]": a four-digit major, single-digit minor and build,
		/// and a one- or two-digit revision, so "[v2023.10.0.0]" is not detected.
		/// </summary>
		public const string VERSIONING_PATTERN = @"\[v\d{4}\.\d{1}\.\d{1}\.\d{1,2}\]";
		/// <summary>
		/// Returned as the version text whenever the pattern finds no tag.
		/// </summary>
		public const string UNDETECTABLE_VERSION_NUMBER = "UNDETECTABLE";
		private const int EQUAL_VERSION_COMPARISON = 0;
		public static event Action<CompatibleAssetType, CompatibilityResult> CompatibilityDetermined;

		/// <summary>
		/// Cache for CurrentAssemblyVersion, rebuilt whenever Application.version changes.
		/// </summary>
		private static Version _currentAssemblyVersion = null;
		
		public static readonly Version VERSION_2022_1_0_0 = new Version("2022.1.0.0");

		// Special Case of Versions that are compatible
		public static readonly Version VERSION_2023_1_0_0 = new Version(2023, 1, 0, 0);
		public static readonly Version VERSION_2023_1_1_0 = new Version(2023, 1, 1, 0);
		public static readonly Version VERSION_2024_0_0_0 = new Version(2024, 0, 0, 0);

		public static string AssemblyVersion => Application.version;

		public static Version CurrentAssemblyVersion
		{
			get
			{
				// The Version constructor throws if Application.version is not a parsable version
				// string.
				if (_currentAssemblyVersion == null || _currentAssemblyVersion.ToString() != Application.version)
				{
					_currentAssemblyVersion = new Version(AssemblyVersion);
				}

				return _currentAssemblyVersion;
			}
		}

		/// <summary>
		/// check whether the Assets version is compatible with the current Assembly Version
		/// </summary>
		/// <param name="goParent">the Asset Root transform</param>
		/// <param name="version">the detected version number of the Asset Bundle</param>
		/// <param name="compatibilityResult">the determined compatibility result</param>
		public static bool CheckAssetBundleCompatibility(GameObject goParent, out Version version, out CompatibilityResult compatibilityResult)
		{
			// Both out values must be set before the early return below.
			compatibilityResult = CompatibilityResult.Undetermined;
			version = null;
			// Without an AssemblyRoot on the root object, this returns false with Undetermined and
			// raises no notification.
			if (!goParent.TryGetComponent(out AssemblyRoot _))
			{
				return false;
			}

			// Includes the root's own Transform, so scripts missing on the root are counted too.
			Transform[] goLoadedChildren = goParent.GetComponentsInChildren<Transform>();
			int missingScripts = 0;
			version = null;
			compatibilityResult = CompatibilityResult.Undetermined;
			
			foreach (Transform goChild in goLoadedChildren)
			{
				foreach (Component component in goChild.GetComponents<Component>())
				{
					// Check, whether we are missing Scripts in the loaded Model
					if (component == null)
					{
						missingScripts++;
					}
				}
			}

			Attachable[] attachables = goParent.GetComponentsInChildren<Attachable>();

			// Having no Attachable and no missing script means an ordinary model, so nothing is
			// shown or raised.
			if (attachables.Length == 0 && missingScripts == 0)
			{
				// Model is not an Assembly Model at all
				Debug.Log("No Attachables found in the Imported file, the Assembly Extension will not be started..");
				return false;
			}
			else if (attachables.Length == 0 && missingScripts != 0)
			{
				// the namespace and/or the class name got refactored
				Debug.LogError($"Some namespaces of the imported " +
				               $"AssetBundle \"{goParent.name}\" differ from this " +
				               $"Assembly Extension Version ({CurrentAssemblyVersion}) as there are '{missingScripts}' missing Scripts! " +
				               "The imported Model is probably not compatible anymore with the current " +
				               "Assembly Extension Version!");
				
				compatibilityResult = CompatibilityResult.BrokenReference;
				OnCompatibilityDetermined(CompatibleAssetType.AssetBundle, compatibilityResult);
				return false;
			}
			else
			{
				// all missing and all versions mismatch Handling
				string detectedVersionNumber = GetVersionNumberFromString(goParent.name, CompatibleAssetType.AssetBundle, out compatibilityResult);
				version = Version.TryParse(detectedVersionNumber, out Version parsedVersion) ? parsedVersion : null;
				// A mismatch still returns true so the bundle loads with a warning. UnknownVersion
				// returns false.
				return compatibilityResult == CompatibilityResult.Compatible ||
				       compatibilityResult == CompatibilityResult.VersionMismatch;
			}
		}

		/// <summary>
		/// check whether the Assets version is compatible with the current Assembly Version
		/// </summary>
		/// <param name="trainingPath">the path to the asset</param>
		/// <param name="versionNumber">the detected version number of the Training File</param>
		public static bool CheckTrainingFileCompatibility(string trainingPath, out string versionNumber)
		{
			// Unlike bundles, training files only pass when the result is exactly Compatible; a
			// version mismatch returns false.
			string versionDetectedIn = GetVersionNumberFromString(trainingPath,
				CompatibleAssetType.TrainingFile, out CompatibilityResult compatibilityResult);
			versionNumber = versionDetectedIn;
			return compatibilityResult == CompatibilityResult.Compatible;
		}

		public static string GetVersionNumberFromString(string path, CompatibleAssetType assetType,
			out CompatibilityResult compatibilityResult)
		{
			string versionNumber = UNDETECTABLE_VERSION_NUMBER;
			// Only the first tag in the string is used.
			Match regexMatch = new Regex(VERSIONING_PATTERN).Match(path);
			
			if (regexMatch.Success)
			{
				// Strips the brackets and prefix, turning "[v2023.1.0.12]" into "2023.1.0.12".
				versionNumber = regexMatch.Value.Replace("[v", "").Replace("]", "");
				CompareVersionNumbers(versionNumber, assetType, out compatibilityResult);
			}
			else
			{
				// This branch only logs; no toast is shown and no event is raised for an untagged
				// string.
				compatibilityResult = CompatibilityResult.UnknownVersion;
				Debug.LogError($"Could not detect embedded Version of the {assetType} in \"{path}\"!");
			}

			return versionNumber;
		}

		private static void CompareVersionNumbers(string versionNumber, CompatibleAssetType assetType, out CompatibilityResult compatibilityResult)
		{
			if (!Version.TryParse(versionNumber, out Version assetVersion))
			{
				compatibilityResult = CompatibilityResult.UnknownVersion;
				OnCompatibilityDetermined(assetType, compatibilityResult);
				return;
			}

			// A result of 1 marks the assembly as newer and -1 marks the asset as newer in the
			// message below.
			int versionCompareResult = CurrentAssemblyVersion.CompareTo(assetVersion);
			// With the current version at 2024.0.0.0 and an asset at 2023.1.1.0, the comparison is
			// nonzero but both are listed, so the result is Compatible. An asset at 2022.1.0.0
			// gives VersionMismatch.
			if (versionCompareResult != EQUAL_VERSION_COMPARISON && !AreDifferentVersionsCompatible(assetVersion, CurrentAssemblyVersion))
			{
				string warningMessage =
					$"Version Mismatch, the " +
					$"{(assetType == CompatibleAssetType.AssetBundle ? "AssetBundle" : "Training")}" +
					$" might not work properly!\n" +
					$"Assembly Extension Version: {CurrentAssemblyVersion}{(versionCompareResult == 1 ? "( newer)" : "")}\n" +
					$"{(assetType == CompatibleAssetType.AssetBundle ? "AssetBundle" : "Training")}" +
					$" Version: {assetVersion}{(versionCompareResult == -1 ? "( newer)" : "")}";
				
				Debug.LogError(warningMessage);
				compatibilityResult = CompatibilityResult.VersionMismatch;
			}
			else
			{
				compatibilityResult = CompatibilityResult.Compatible;
			}
			
			OnCompatibilityDetermined(assetType, compatibilityResult);
		}

		/// <summary>
		/// Symmetric, and true only when both versions are among the three listed ones. The caller
		/// reaches it only for unequal versions.
		/// </summary>
		private static bool AreDifferentVersionsCompatible(Version version1, Version version2)
		{
			bool isVersion1InList = version1 == VERSION_2023_1_0_0 || version1 == VERSION_2023_1_1_0 ||
			                        version1 == VERSION_2024_0_0_0;
			bool isVersion2InList = version2 == VERSION_2023_1_0_0 || version2 == VERSION_2023_1_1_0 ||
			                        version2 == VERSION_2024_0_0_0;
			return isVersion1InList && isVersion2InList;
		}
		
		/// <summary>
		/// The toast is requested before event subscribers run.
		/// </summary>
		private static void OnCompatibilityDetermined(CompatibleAssetType assetType, CompatibilityResult result)
		{
			DisplayCompatibilityNotification(assetType, result);
			
			CompatibilityDetermined?.Invoke(assetType, result);
		}

		private static void DisplayCompatibilityNotification(CompatibleAssetType assetType, CompatibilityResult compatibilityResult)
		{
			// Undetermined falls to the default arm and produces an empty message.
			var compatibilityMessage = compatibilityResult switch
			{
				CompatibilityResult.Compatible =>
					$"Assembly Extension supported {assetType} loaded",
				CompatibilityResult.VersionMismatch =>
					$"Version Mismatch, the {assetType} may not work properly.",
				CompatibilityResult.BrokenReference =>
					"Broken References detected, this File is not compatible with the current Version!",
				CompatibilityResult.Incompatible =>
					$"This {assetType} is not compatible!",
				CompatibilityResult.UnknownVersion =>
					"Could not parse the Assets Version!",
				_ => string.Empty
			};
			
			bool isCompatibleMessage = compatibilityResult == CompatibilityResult.Compatible;
			// A Compatible result shows a white toast only when AppManager.CurrentAssemblyData is
			// null; once that data exists, the Compatible toast is skipped.
			if (isCompatibleMessage && AppManager.CurrentAssemblyData == null)
			{
				AppManager.Instance.ShowToastAsync(compatibilityMessage, Color.white);
			}
			else if (isCompatibleMessage && AppManager.CurrentAssemblyData != null)
			{
				// Assembly Data was loaded in beforehand, don't warn again
				return;
			}
			else
			{
				// This branch is reached only for results other than Compatible, so the colour is
				// always red.
				AppManager.Instance.ShowToastAsync(compatibilityMessage, isCompatibleMessage ? Color.white : Color.red);
			}
		}
	}
}
