// Stand-in for Unity Addressables' UnityEngine.AddressableAssets.Initialization.AddressablesRuntimeProperties (asset loading package): cached values of {property} placeholders in load paths.
using System.Collections.Generic;

namespace UnityEngine.AddressableAssets.Initialization
{
    public static class AddressablesRuntimeProperties
    {
        private static readonly Dictionary<string, string> CachedValues = new Dictionary<string, string>();

        public static void SetPropertyValue(string name, string value) => CachedValues[name] = value;

        public static void ClearCachedPropertyValues() => CachedValues.Clear();
    }
}
