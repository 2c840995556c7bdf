/*
 * Async wrappers over Unity Addressables. Each one awaits the load or instantiate handle with
 * UniTask and returns the result only when the status is Succeeded; otherwise it returns default
 * or null. Label lookups first resolve the resource locations for the label, then load each one
 * through the location overload of LoadAssetAsync. The Guid overloads format the id as 32 hex
 * digits without hyphens and use that as the address. LoadAsset is the one blocking form and does
 * not check the status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace _Absorber.Core.Extensions.AddressablesUtility
{
    public static class AddressablesExtensions
    {
        /// <summary>
        /// Filter used by FindAndLoadAllAssetsByLabel. Returning false leaves that asset's slot at
        /// its default value.
        /// </summary>
        public delegate bool ValidateAsset<in T>(T asset);

        public static async UniTask<IList<IResourceLocation>> FindAllAssetsByLabel(string label)
        {
            var handle = Addressables.LoadResourceLocationsAsync(label);
            await handle;

            // On failure the ?? fallback gives an empty List even if the as-cast yields null, so
            // callers always get a non-null collection to iterate.
            var result = handle.Status == AsyncOperationStatus.Succeeded
                ? handle.Result
                : Enumerable.Empty<IResourceLocation>() as IList<IResourceLocation> ?? new List<IResourceLocation>();

            return result;
        }

        public static async UniTask<T> FindAssetByLabel<T>(string label)
        {
            var assets = await FindAllAssetsByLabel(label);
            foreach (var asset in assets)
            {
                // Only an exact type match is loaded; a location whose ResourceType is a subclass
                // of T is skipped. The first match is returned, or default if there is none.
                if (asset.ResourceType == typeof(T))
                {
                    return await LoadAssetAsync<T>(asset);
                }
            }

            return default;
        }

        public static async UniTask<T[]> FindAndLoadAllAssetsByLabel<T>(string label,
            ValidateAsset<T> validateAsset = null)
        {
            var assets = await FindAllAssetsByLabel(label);
            // The array is sized to the full location count, so skipped, failed or rejected
            // entries stay default. For example, 3 locations with one rejected give a length-3
            // array with one default slot.
            var loadedAssets = new T[assets.Count];

            for (var index = 0; index < assets.Count; index++)
            {
                var assetLocation = assets[index];
                if (ReferenceEquals(assetLocation, null))
                    continue;

                var loadedAsset = await LoadAssetAsync<T>(assetLocation);
                if (ReferenceEquals(loadedAsset, null))
                    continue;

                // With no validator, every asset that loads is kept.
                if (ReferenceEquals(validateAsset, null))
                {
                    loadedAssets[index] = loadedAsset;
                }
                else if (validateAsset(loadedAsset))
                {
                    loadedAssets[index] = loadedAsset;
                }
            }

            return loadedAssets;
        }

        public static async UniTask<T> LoadAssetAsync<T>(string address)
        {
            var handle = Addressables.LoadAssetAsync<T>(address);
            await handle;

            var result = handle.Status == AsyncOperationStatus.Succeeded
                ? handle.Result
                : default;

            return result;
        }

        public static async UniTask<T> LoadAssetAsync<T>(Guid guid)
        {
            // Format "N" yields 32 hex digits with no hyphens, and that string is the address
            // looked up.
            return await LoadAssetAsync<T>(guid.ToString("N"));
        }

        public static async UniTask<T> LoadAssetAsync<T>(IResourceLocation location)
        {
            var handle = Addressables.LoadAssetAsync<T>(location);
            await handle;

            var result = handle.Status == AsyncOperationStatus.Succeeded
                ? handle.Result
                : default;

            return result;
        }

        public static async UniTask<T> LoadAssetAsync<T>(AssetReferenceT<T> reference) where T : UnityEngine.Object
        {
            var handle = reference.LoadAssetAsync<T>();
            await handle;

            var result = handle.Status == AsyncOperationStatus.Succeeded
                ? handle.Result
                : default;

            return result;
        }

        public static async UniTask<GameObject> LoadAssetAsync(AssetReference reference)
        {
            var handle = reference.LoadAssetAsync<GameObject>();
            await handle;

            return handle.Status != AsyncOperationStatus.Succeeded ? null : handle.Result;
        }

        public static async UniTask<GameObject> InstantiateAssetAsync(this AssetReference reference, Transform parent = null)
        {
            // The reference is passed to Addressables.InstantiateAsync as the key.
            // LoadAssetAsync(AssetReference) instead loads through the reference's own method.
            var handle = Addressables.InstantiateAsync(reference, parent);
            await handle;

            return handle.Status == AsyncOperationStatus.Succeeded ? handle.Result : null;
        }

        public static async UniTask<GameObject> InstantiateAssetAsync(Guid guid, Transform parent = null)
        {
            var handle = Addressables.InstantiateAsync(guid.ToString("N"), parent);
            await handle;

            return handle.Status == AsyncOperationStatus.Succeeded ? handle.Result : null;
        }

        /// <summary>
        /// Blocks the calling thread in WaitForCompletion until the load finishes, then reads
        /// Result without checking Status, unlike the async loaders.
        /// </summary>
        public static T LoadAsset<T>(string address)
        {
            var handle = Addressables.LoadAssetAsync<T>(address);
            handle.WaitForCompletion();

            var result = handle.Result;
            return result is null ? default : result;
        }
    }
}
