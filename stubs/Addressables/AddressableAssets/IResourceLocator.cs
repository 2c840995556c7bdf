// Stand-in for Unity Addressables' UnityEngine.AddressableAssets.ResourceLocators.IResourceLocator (asset loading package): a catalog that maps keys to locations.
using System;
using System.Collections.Generic;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace UnityEngine.AddressableAssets.ResourceLocators
{
    public interface IResourceLocator
    {
        string LocatorId { get; }
        IEnumerable<object> Keys { get; }
        bool Locate(object key, Type type, out IList<IResourceLocation> locations);
    }
}
