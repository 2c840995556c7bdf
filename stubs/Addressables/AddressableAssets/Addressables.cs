// Stand-in for Unity Addressables' UnityEngine.AddressableAssets.Addressables (asset loading package): loads and instantiates assets the host registered under an address, GUID or label; operations finish at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using UnityEngine.AddressableAssets.ResourceLocators;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;
using UnityEngine.ResourceManagement.ResourceProviders;

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        private static readonly List<AddressableEntry> Entries = new List<AddressableEntry>();
        private static readonly List<IResourceLocator> Locators = new List<IResourceLocator>();
        private static readonly HashSet<GameObject> Instances = new HashSet<GameObject>();

        /// <summary>Makes <paramref name="asset"/> loadable under its address, GUID and labels (the host's part: content it builds in code).</summary>
        public static void RegisterAsset(string address, Object asset, string guid = null, params string[] labels)
        {
            Entries.Add(new AddressableEntry(address, guid ?? address, asset, labels));
        }

        /// <summary>Puts the registered asset at <paramref name="address"/> into a bundle: its location then depends on the bundle's location, as a built catalog lists it.</summary>
        public static void AddToBundle(string bundle, string address)
        {
            foreach (var entry in Entries.Where(e => e.PrimaryKey == address))
                entry.Dependencies.Add(new AddressableEntry(bundle, bundle, null, null));
        }

        public static IEnumerable<IResourceLocator> ResourceLocators => Locators;

        internal static string KeyText(object key) => key switch
        {
            null => null,
            string s => s,
            AssetReference reference => reference.RuntimeKey as string,
            IResourceLocation location => location.InternalId ?? location.PrimaryKey,
            _ => key.ToString()
        };

        private static IEnumerable<AddressableEntry> Find(object key, Type type)
        {
            if (key is AddressableEntry entry) return new[] { entry };
            var text = KeyText(key);
            return Entries.Where(e => text != null && e.Matches(text) && (type == null || type == typeof(object) || type.IsAssignableFrom(e.ResourceType) || (typeof(Component).IsAssignableFrom(type) && e.Asset is GameObject)));
        }

        private static bool TryGetAsset<T>(AddressableEntry entry, out T asset)
        {
            if (entry.Asset is T direct)
            {
                asset = direct;
                return true;
            }
            if (entry.Asset is GameObject go && typeof(Component).IsAssignableFrom(typeof(T)) && go.GetComponent(typeof(T)) is T component)
            {
                asset = component;
                return true;
            }
            asset = default;
            return false;
        }

        public static AsyncOperationHandle<IResourceLocator> InitializeAsync()
        {
            if (Locators.Count == 0) Locators.Add(new ResourceLocator("AddressablesMainContentCatalog", Entries));
            return new AsyncOperationHandle<IResourceLocator>(AsyncOperation<IResourceLocator>.Succeeded(Locators[0]));
        }

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            foreach (var entry in Find(key, typeof(TObject)))
                if (TryGetAsset<TObject>(entry, out var asset))
                    return new AsyncOperationHandle<TObject>(AsyncOperation<TObject>.Succeeded(asset));
            return new AsyncOperationHandle<TObject>(AsyncOperation<TObject>.Failed(new InvalidKeyException(key, typeof(TObject))));
        }

        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(object key, Action<TObject> callback)
        {
            var results = new List<TObject>();
            foreach (var entry in Find(key, typeof(TObject)))
            {
                if (!TryGetAsset<TObject>(entry, out var asset)) continue;
                results.Add(asset);
                callback?.Invoke(asset);
            }
            if (results.Count == 0)
                return new AsyncOperationHandle<IList<TObject>>(AsyncOperation<IList<TObject>>.Failed(new InvalidKeyException(key, typeof(TObject))));
            return new AsyncOperationHandle<IList<TObject>>(AsyncOperation<IList<TObject>>.Succeeded(results));
        }

        public static AsyncOperationHandle<IList<IResourceLocation>> LoadResourceLocationsAsync(object key, Type type = null)
        {
            IList<IResourceLocation> locations = Find(key, type).Cast<IResourceLocation>().ToList();
            return new AsyncOperationHandle<IList<IResourceLocation>>(AsyncOperation<IList<IResourceLocation>>.Succeeded(locations));
        }

        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent = null, bool instantiateInWorldSpace = false, bool trackHandle = true) =>
            InstantiateAsync(key, new InstantiationParameters(parent, instantiateInWorldSpace), trackHandle);

        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Vector3 position, Quaternion rotation, Transform parent = null, bool trackHandle = true) =>
            InstantiateAsync(key, new InstantiationParameters(position, rotation, parent), trackHandle);

        /// <summary>
        /// trackHandle is ignored: every instance is recorded, so ReleaseInstance(GameObject)
        /// accepts it, whereas Unity tracks an instance only when trackHandle is true.
        /// </summary>
        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, InstantiationParameters instantiateParameters, bool trackHandle = true)
        {
            var prefab = Find(key, typeof(GameObject)).Select(e => e.Asset as GameObject).FirstOrDefault(g => g != null);
            if (prefab == null)
                return new AsyncOperationHandle<GameObject>(AsyncOperation<GameObject>.Failed(new InvalidKeyException(key, typeof(GameObject))));
            var instance = instantiateParameters.Instantiate(prefab);
            Instances.Add(instance);
            return new AsyncOperationHandle<GameObject>(AsyncOperation<GameObject>.Succeeded(instance));
        }

        /// <summary>Frees an operation; for an instantiation it also destroys the instance.</summary>
        public static void Release(AsyncOperationHandle handle)
        {
            if (!handle.IsValid()) return;
            if (handle.Result is GameObject go && Instances.Remove(go)) Object.Destroy(go);
            handle.Operation.Released = true;
        }

        public static void Release<TObject>(AsyncOperationHandle<TObject> handle) => Release((AsyncOperationHandle)handle);

        public static bool ReleaseInstance(GameObject instance)
        {
            if (instance == null || !Instances.Remove(instance)) return false;
            Object.Destroy(instance);
            return true;
        }

        public static bool ReleaseInstance(AsyncOperationHandle handle)
        {
            if (!handle.IsValid()) return false;
            var released = handle.Result is GameObject go && ReleaseInstance(go);
            handle.Operation.Released = true;
            return released;
        }

        /// <summary>Reads a catalog file (a local path or an http URL); it succeeds when the catalog is readable JSON. Its content stays the registered entries.</summary>
        public static AsyncOperationHandle<IResourceLocator> LoadContentCatalogAsync(string catalogPath, string providerSuffix = null)
        {
            // providerSuffix is ignored here; Unity appends it to the provider ids of the loaded
            // catalog so they stay apart from providers already loaded.
            try
            {
                string text;
                if (Uri.TryCreate(catalogPath, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                {
                    using var client = new HttpClient();
                    text = client.GetStringAsync(uri).GetAwaiter().GetResult();
                }
                else
                {
                    text = File.ReadAllText(uri != null && uri.IsFile ? uri.LocalPath : catalogPath);
                }
                Newtonsoft.Json.Linq.JToken.Parse(text);
                var locator = new ResourceLocator(catalogPath, Entries);
                Locators.Add(locator);
                return new AsyncOperationHandle<IResourceLocator>(AsyncOperation<IResourceLocator>.Succeeded(locator));
            }
            catch (Exception e) when (e is IOException || e is HttpRequestException || e is UnauthorizedAccessException || e is Newtonsoft.Json.JsonException || e is UriFormatException)
            {
                return new AsyncOperationHandle<IResourceLocator>(AsyncOperation<IResourceLocator>.Failed(e));
            }
        }

        public static void ClearResourceLocators() => Locators.Clear();
    }
}
