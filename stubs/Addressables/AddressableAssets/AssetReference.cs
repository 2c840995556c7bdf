// Stand-in for Unity Addressables' UnityEngine.AddressableAssets.AssetReference (asset loading package): a serialisable reference to an addressable asset by GUID.
using System;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    [Serializable]
    public class AssetReference
    {
        [SerializeField] private string m_AssetGUID = string.Empty;

        public AssetReference()
        {
        }

        public AssetReference(string guid)
        {
            m_AssetGUID = guid ?? string.Empty;
        }

        public string AssetGUID => m_AssetGUID;

        public virtual object RuntimeKey => m_AssetGUID;

        public AsyncOperationHandle OperationHandle { get; private set; }

        /// <summary>
        /// Any non-empty string passes here; Unity also requires the key to parse as a GUID.
        /// </summary>
        public virtual bool RuntimeKeyIsValid() => !string.IsNullOrEmpty(m_AssetGUID);

        public AsyncOperationHandle<TObject> LoadAssetAsync<TObject>()
        {
            var handle = Addressables.LoadAssetAsync<TObject>(RuntimeKey);
            OperationHandle = handle;
            return handle;
        }

        public AsyncOperationHandle<GameObject> InstantiateAsync(Transform parent = null, bool instantiateInWorldSpace = false) =>
            Addressables.InstantiateAsync(RuntimeKey, parent, instantiateInWorldSpace);

        public AsyncOperationHandle<GameObject> InstantiateAsync(Vector3 position, Quaternion rotation, Transform parent = null) =>
            Addressables.InstantiateAsync(RuntimeKey, position, rotation, parent);

        public void ReleaseAsset()
        {
            if (OperationHandle.IsValid()) Addressables.Release(OperationHandle);
            OperationHandle = default;
        }

        public override string ToString() => "[" + m_AssetGUID + "]";
    }
}
