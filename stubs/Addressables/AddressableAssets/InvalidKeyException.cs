// Stand-in for Unity Addressables' UnityEngine.AddressableAssets.InvalidKeyException (asset loading package): no asset is known under a key.
using System;

namespace UnityEngine.AddressableAssets
{
    public class InvalidKeyException : Exception
    {
        public InvalidKeyException(object key, Type type)
            : base($"No Location found for Key={key}, Type={type}")
        {
            Key = key;
            Type = type;
        }

        public object Key { get; }
        public Type Type { get; }
    }
}
