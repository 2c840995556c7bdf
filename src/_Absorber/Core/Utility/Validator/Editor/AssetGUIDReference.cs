/*
 * Offers static lookups of prefab assets by GUID, backed by a lazily created single instance and a
 * lazy logger. Both lookups here log an error about AssetDatabase access outside the Editor and
 * return null or false without touching either dictionary, so callers always get the not-found
 * result.
 */
using System;
using System.Collections.Generic;
using _Absorber.Core.Extensions.Logging;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;

namespace _Absorber.Core.Utility.Validator.Editor
{
    [AbsLog]
    public sealed class AssetGUIDReference
    {
        private readonly Dictionary<string, string> guidToPath = new();
        private readonly Dictionary<string, GameObject> pathToObj = new();
        /// <summary>
        /// The instance is created on the first access to Instance, and Lazy's default mode makes
        /// that creation thread-safe.
        /// </summary>
        private static readonly Lazy<AssetGUIDReference> lazyInstance = new(() => new AssetGUIDReference());
        private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<AssetGUIDReference>());
        
        private static AssetGUIDReference Instance => lazyInstance.Value;

        private static ILogger Logger => _loggerLazy.Value;

        public static GameObject GetAssetFromGUID(string guid)
        {
	        Debug.LogError("Attempted to access AssetDatabase outside of Editor!");
	        return null;
        }

        public static bool InheritsFromBasePrefab(GameObject gameObject, string basePrefabGuid)
        {
	        Debug.LogError("Attempted to access AssetDatabase outside of Editor!");
	        return false;
        }
        
        /// <summary>
        /// Rebuilds the logger Lazy at subsystem registration if a logger was already made.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod() {
	        if (_loggerLazy.IsValueCreated){
		        _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<AssetGUIDReference>());
	        }
        }
    }
}
