// Stand-in for Unity's UnityEngine.AssetBundle (asset bundle module): no bundle format can be read here, so loading finishes with a null bundle (as Unity does for a file it cannot read).
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Every loader logs an error and gives a null bundle, and the async loaders run the matching
    /// sync loader when their request completes, so they end with a null assetBundle too. The
    /// instance queries return false, null or empty arrays.
    /// </summary>
    public class AssetBundle : Object
    {
        static readonly List<AssetBundle> s_Loaded = new List<AssetBundle>();

        public bool isStreamedSceneAssetBundle => false;

        public static AssetBundle LoadFromFile(string path) => LoadFromFile(path, 0, 0);
        public static AssetBundle LoadFromFile(string path, uint crc) => LoadFromFile(path, crc, 0);

        public static AssetBundle LoadFromFile(string path, uint crc, ulong offset)
        {
            // crc and offset are never read here, while Unity checks the crc and starts reading
            // the file at the offset.
            if (!File.Exists(path)) Debug.LogError($"Unable to open archive file: {path}");
            else Debug.LogError($"AssetBundle '{path}' could not be loaded: bundle format not supported by this player.");
            return null;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path) => LoadFromFileAsync(path, 0, 0);
        public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc) => LoadFromFileAsync(path, crc, 0);

        public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc, ulong offset)
        {
            var req = new AssetBundleCreateRequest();
            AsyncOperation.CompleteNextFrame(req, () => req.m_Bundle = LoadFromFile(path, crc, offset));
            return req;
        }

        public static AssetBundle LoadFromMemory(byte[] binary) => LoadFromMemory(binary, 0);

        public static AssetBundle LoadFromMemory(byte[] binary, uint crc)
        {
            Debug.LogError("AssetBundle could not be loaded from memory: bundle format not supported by this player.");
            return null;
        }

        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) => LoadFromMemoryAsync(binary, 0);

        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary, uint crc)
        {
            var req = new AssetBundleCreateRequest();
            AsyncOperation.CompleteNextFrame(req, () => req.m_Bundle = LoadFromMemory(binary, crc));
            return req;
        }

        /// <summary>
        /// The stream is ignored and null goes to LoadFromMemory, so these calls only log the
        /// memory error; Unity reads the bundle from the stream.
        /// </summary>
        public static AssetBundle LoadFromStream(Stream stream) => LoadFromMemory(null);
        public static AssetBundleCreateRequest LoadFromStreamAsync(Stream stream) => LoadFromMemoryAsync(null);

        /// <summary>
        /// Nothing in this stub ever adds to s_Loaded, so this always returns an empty array, while
        /// Unity lists every bundle that is loaded.
        /// </summary>
        public static IEnumerable<AssetBundle> GetAllLoadedAssetBundles() => s_Loaded.ToArray();

        /// <summary>
        /// unloadAllObjects is ignored and nothing is destroyed; the call only empties s_Loaded.
        /// </summary>
        public static void UnloadAllAssetBundles(bool unloadAllObjects) => s_Loaded.Clear();

        public bool Contains(string name) => false;
        public string[] GetAllAssetNames() => new string[0];
        public string[] GetAllScenePaths() => new string[0];
        public Object LoadAsset(string name) => null;
        public T LoadAsset<T>(string name) where T : Object => null;
        public Object LoadAsset(string name, System.Type type) => null;
        public Object[] LoadAllAssets() => new Object[0];
        public T[] LoadAllAssets<T>() where T : Object => new T[0];
        public Object[] LoadAllAssets(System.Type type) => new Object[0];

        public AssetBundleRequest LoadAssetAsync(string name) => LoadAssetAsync(name, typeof(Object));
        public AssetBundleRequest LoadAssetAsync<T>(string name) => LoadAssetAsync(name, typeof(T));

        /// <summary>
        /// name and type are ignored, and nothing here sets an asset on the request.
        /// </summary>
        public AssetBundleRequest LoadAssetAsync(string name, System.Type type)
        {
            var req = new AssetBundleRequest();
            AsyncOperation.CompleteNextFrame(req, null);
            return req;
        }

        public AssetBundleRequest LoadAllAssetsAsync() => LoadAllAssetsAsync(typeof(Object));
        public AssetBundleRequest LoadAllAssetsAsync<T>() => LoadAllAssetsAsync(typeof(T));

        public AssetBundleRequest LoadAllAssetsAsync(System.Type type)
        {
            var req = new AssetBundleRequest();
            AsyncOperation.CompleteNextFrame(req, null);
            return req;
        }

        public void Unload(bool unloadAllLoadedObjects) => s_Loaded.Remove(this);

        public AsyncOperation UnloadAsync(bool unloadAllLoadedObjects)
        {
            Unload(unloadAllLoadedObjects);
            return AsyncOperation.Completed();
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle m_Bundle;

        public AssetBundle assetBundle => m_Bundle;
    }

    public class AssetBundleRequest : ResourceRequest
    {
        public new Object asset => m_Asset;

        public Object[] allAssets => m_Asset != null ? new[] { m_Asset } : new Object[0];
    }
}
