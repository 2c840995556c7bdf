// Stand-in for Unity Addressables' UnityEngine.AddressableAssets.AssetReferenceT<T> (asset loading package): an asset reference restricted to one asset type.
using System;

namespace UnityEngine.AddressableAssets
{
    [Serializable]
    public class AssetReferenceT<TObject> : AssetReference where TObject : Object
    {
        public AssetReferenceT(string guid) : base(guid)
        {
        }
    }
}
