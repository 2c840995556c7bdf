/*
 * Loads a custom Addressables content catalog from a configurable base URI and builds a lookup
 * from asset groups to toolbox entry GUIDs. LoadContentUri stores the base in the shared
 * ContentProvider.Uri. InitializeAsync falls back to the default base if none was set, then
 * initializes Addressables, waits for caching, loads the catalog and makes two passes over
 * resource locations. The "GroupIdentifier" pass fills BundleToGroup, and the "ToolBoxEntry" pass
 * reads it to fill ToolBoxBlueprints, so the two passes must run in that order. UnloadAddressables
 * clears the cache, cached runtime properties and registered locators.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using _Absorber.Core.Extensions.FileUtility;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.AbsorberApp.ToolBox;
using _Absorber.Infrastructure.Groups;
using _Absorber.Settings.Raw;
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Linq;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.AddressableAssets.Initialization;
using UnityEngine.AddressableAssets.ResourceLocators;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;
using ZLogger;

namespace _Absorber.Infrastructure.Managers.Addressable
{
    [AbsLog]
    public static class ContentManager
    {
        /// <summary>
        /// Filled by MapBundlesToToolBoxEntries: each group maps to the set of entry identifiers
        /// whose bundle belongs to that group.
        /// </summary>
        public static readonly Dictionary<GroupIdentifier, HashSet<ToolBoxEntryIdentifier>> ToolBoxBlueprints = new();
        /// <summary>
        /// Keyed by the primary key of a location's first dependency, or of the location itself
        /// when it has none. DiscoverAssetGroups writes it and MapBundlesToToolBoxEntries reads it.
        /// </summary>
        private static readonly Dictionary<string, GroupIdentifier> BundleToGroup = new();

        const string CatalogName = "catalog_absorber";
        private const string DefaultCatalogPath = "file:///C:/Absorber/Data/Catalog";
        private const FileExtensions.FileEndExtensions CatalogFileExtension = FileExtensions.FileEndExtensions.json;
        
        /// <summary>
        /// Not readonly, so OnRuntimeInitializeOnLoadMethod can swap in a fresh Lazy once a logger
        /// has been created.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger(nameof(ContentManager)));
        public static bool IsInitialized { get; private set; } = false;
        /// <summary>
        /// Lets InitializeAsync keep a URI that a caller set earlier instead of overwriting it with
        /// the DataPath default.
        /// </summary>
        private static bool _isUriSet = false;
        
        /// <summary>
        /// Loads the content path from datapath
        /// </summary>
        public static void LoadContentUri()
        {
            LoadContentUri(DataPath.CatalogPathUri);
        }

        /// <summary>
        /// Loads the content path from the given URI
        /// </summary>
        /// <param name="path"></param>
        public static void LoadContentUri(Uri path)
        {
            // A null URI, or one with an empty AbsoluteUri, falls back to the default catalog
            // location.
            if (path == null || string.IsNullOrEmpty(path.AbsoluteUri))
            {
                path = new Uri(DefaultCatalogPath, UriKind.Absolute);
            }
            
            // SetupAndInitialize reads this shared value as the base for the catalog file.
            ContentProvider.Uri = path;
            _isUriSet = true;
            Logger.ZLogInformation($"Setting Content URI: {ContentProvider.Uri.AbsoluteUri}");
        }
        
        
        /// <summary>
        /// SubsystemRegistration runs early at each play start. Replacing an already created Lazy
        /// makes the next Logger access build a new logger.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new(() => ZLog.GetLogger(nameof(ContentManager)));
            }
        }
        
        public static void UnloadAddressables()
        {
            // Clearing the cache will result in dependency bundles being queued for deletion.
            Caching.ClearCache();
            
            // Drops cached values of evaluated runtime properties, so they are evaluated again on
            // the next initialization.
            AddressablesRuntimeProperties.ClearCachedPropertyValues();
            
            // Removes every registered locator, including the one added by the custom catalog.
            Addressables.ClearResourceLocators();
        }
        
        static ILogger Logger => _loggerLazy.Value;
        
        /// <summary>
        /// This method will populate the dictionaries ToolBoxBlueprints and BundleToGroup.
        /// <br/>Then you can access ToolBoxBlueprints if you need to inspect the content at runtime.
        /// </summary>
        public static async UniTask InitializeAsync(CancellationToken token)
        {
            try
            {
                // A URI given earlier through LoadContentUri is kept. Otherwise the DataPath
                // default is used.
                if (!_isUriSet) LoadContentUri();
                
                // First, the Addressables system is initialized, by setting up and initializing a default catalog.
                // https://docs.unity3d.com/Packages/com.unity.addressables@1.21/manual/DownloadContent.html#custom-catalogs
                if (!await SetupAndInitialize(token))
                {
                    Logger.ZLogCritical($"Failed to load catalog {ContentProvider.Uri}");
                    // IsInitialized stays false when the catalog could not be set up.
                    return;
                }
                
                // Groups must be discovered first, because blueprint mapping looks bundles up in
                // BundleToGroup.
                await DiscoverAssetGroups();

                await MapBundlesToToolBoxEntries();
                // Both passes catch and log their own exceptions, so this flag is set even if
                // either pass failed partway.
                IsInitialized = true;
            }
            catch (Exception e)
            {
                // Exceptions that escape the inner steps are caught here. IsInitialized is then
                // left unchanged.
                Logger.ZLogWarning($"Failed to initialize addressables: {e}");
            }
        }

        private static async UniTask<bool> SetupAndInitialize(CancellationToken token)
        {
            try
            {
                AddressablesRuntimeProperties.ClearCachedPropertyValues();
				// Cancelling the token throws here. The outer catch turns that into a false
				// result, which InitializeAsync logs as critical.
				await Addressables.InitializeAsync().WithCancellation(token);

                if (ContentProvider.Uri == null)
                {
                    Logger.ZLogError($"Content Provider URI was null");
                    return false;
                }
                
                // The catalog name plus its extension is a relative URI, resolved against the base
                // in ContentProvider.Uri.
                var catalogUri = new Uri(CatalogName.AddFileExtension(CatalogFileExtension), UriKind.Relative);
                // Under standard URI resolution, a base without a trailing slash loses its last
                // segment. With the default base, the file resolves inside C:/Absorber/Data, not
                // inside Catalog.
                var uri = new Uri(ContentProvider.Uri, catalogUri);
				if (!uri.IsWellFormedOriginalString())
				{
					Logger.ZLogError($"Could not create URI from {uri}");
					return false;
				}

				string catalogPath = uri.AbsoluteUri;
                
                // Wait for caching to become ready, before loading any content
                Logger.ZLogInformation($"Waiting for cache to be ready");
                // Polled once per Update until Caching.ready is true, or until the token is
                // cancelled.
                await UniTask.WaitUntil(() => Caching.ready, PlayerLoopTiming.Update, token);
                
                if (token.IsCancellationRequested)
                {
                    Logger.ZLogWarning($"Catalog loading was cancelled");
                    return false;
                }
                
                Logger.ZLogInformation($"Loading catalog: {catalogPath}");
                
                try
                {
                    // On success the loaded catalog's locator is added to Addressables, which the
                    // label lookups below rely on.
                    var handle = Addressables.LoadContentCatalogAsync(catalogPath);
                    await handle;
                    
                    // An invalid handle or a non-succeeded status both count as failure.
                    if (!handle.IsValid() || handle.Status != AsyncOperationStatus.Succeeded)
					{
						Logger.ZLogWarning($"Failed to load catalog: {catalogPath}");
						return false;
					}
                            
                    Logger.ZLogInformation($"Loaded catalog: {catalogPath}");

                    // Only the load handle is released here. The catalog's locator stays
                    // registered.
                    Addressables.Release(handle);
                }
                catch (Exception e)
                {
                    Logger.ZLogWarning($"Error loading catalog: {e}");
                    return false;   
				}

				return true;
            }
			catch (Exception e)
            {
                // This outer catch returns false without logging. InitializeAsync logs the
                // critical message instead.
                return false;
            }
        }

        private static async UniTask DiscoverAssetGroups()
        {
            try
            {
                // Finds every location labelled "GroupIdentifier". Each one should load as an
                // AssetGroupIdentifierSO.
                var handle = Addressables.LoadResourceLocationsAsync("GroupIdentifier");
                await handle;
                var allObjects = handle.Result;
                if (allObjects is null)
                {
                    Logger.ZLogWarning($"Failed to find any asset groups");
                    return;
                }

                foreach (var location in allObjects)
                {
                    // The first dependency is used as the bundle key. MapBundlesToToolBoxEntries
                    // derives its key the same way, so the two keys match.
                    var primaryLocation = location.Dependencies.Count > 0
                        ? location.Dependencies[0]
                        : location;

                    // The asset is loaded by the location's own key, while the result is filed
                    // under the bundle key.
                    var obj = await Addressables.LoadAssetAsync<AssetGroupIdentifierSO>(location.PrimaryKey);
                    if (obj is null)
                    {
                        Logger.ZLogWarning(
                            $"Failed to load {typeof(AssetGroupIdentifierSO)} for {primaryLocation.PrimaryKey}");
                        continue;
                    }

                    var groupIdentifier = obj.GetIdentifier();
                    // The indexer overwrites, so when two group assets share a bundle key, the one
                    // loaded last wins.
                    BundleToGroup[primaryLocation.PrimaryKey] = groupIdentifier;
                    
                }
                Addressables.Release(handle);
            }
            catch (Exception e)
            {
                Logger.ZLogError($"Failed to load asset groups: {e}");
            }
        }

        private static async UniTask MapBundlesToToolBoxEntries()
        {
            try
            {
                // Every location labelled "ToolBoxEntry" is a candidate blueprint.
                var handle = Addressables.LoadResourceLocationsAsync("ToolBoxEntry");
                await handle;
                var allObjects = handle.Result;
                if (allObjects is null)
                {
                    Logger.ZLogWarning($"Failed to find any blueprints");
                    return;
                }

                foreach (var location in allObjects)
                {
                    var primaryKey = (location.Dependencies.Count > 0
                        ? location.Dependencies[0]
                        : location).PrimaryKey;

                    // An entry whose bundle key has no discovered group is skipped without a log
                    // message.
                    if (BundleToGroup.TryGetValue(primaryKey, out var groupIdentifier))
                    {
                        // The set is created before the GUID check. A group whose entries all fail
                        // parsing still appears, with an empty set.
                        if (!ToolBoxBlueprints.ContainsKey(groupIdentifier))
                        {
                            ToolBoxBlueprints[groupIdentifier] = new();
                        }
                        // The entry's InternalId must parse as a GUID, for example in 32-digit
                        // hyphenated form. Entries that fail are logged and skipped.
                        if (!Guid.TryParse(location.InternalId, out var entryGuid))
                        {
                            Logger.ZLogWarning($"Addressable {location.InternalId} was not a valid GUID");
                            continue;
                        }
                        ToolBoxBlueprints[groupIdentifier].Add(new ToolBoxEntryIdentifier(entryGuid));
                    }
                }

                // The locations handle is released once the whole list has been processed.
                Addressables.Release(handle);
            }
            catch (Exception e)
            {
                Logger.ZLogError($"Failed to map blueprints: {e}");
            }
        }
    } // class
} // NS.
