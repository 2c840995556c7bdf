// Stand-in for Unity Addressables' UnityEngine.ResourceManagement.ResourceLocations.IResourceLocation (asset loading package): where one asset is found.
using System;
using System.Collections.Generic;

namespace UnityEngine.ResourceManagement.ResourceLocations
{
    public interface IResourceLocation
    {
        string PrimaryKey { get; }
        string InternalId { get; }
        Type ResourceType { get; }
        IList<IResourceLocation> Dependencies { get; }
    }
}
