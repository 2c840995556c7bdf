// Stand-in for an entry of a Unity Addressables content catalog (asset loading package): an asset the host registered, with its address, GUID and labels.
using System;
using System.Collections.Generic;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace UnityEngine.AddressableAssets
{
    internal sealed class AddressableEntry : IResourceLocation
    {
        public AddressableEntry(string address, string guid, Object asset, IEnumerable<string> labels)
        {
            PrimaryKey = address;
            InternalId = guid;
            Asset = asset;
            Labels = new HashSet<string>(labels ?? Array.Empty<string>());
        }

        public string PrimaryKey { get; }
        public string InternalId { get; }
        public Type ResourceType => Asset != null ? Asset.GetType() : typeof(Object);
        public IList<IResourceLocation> Dependencies { get; } = new List<IResourceLocation>();
        public Object Asset { get; }
        public HashSet<string> Labels { get; }

        /// <summary>A destroyed asset (the engine was reset) is no longer found.</summary>
        public bool Matches(string key) => (key == PrimaryKey || key == InternalId || Labels.Contains(key)) && !((object)Asset != null && Asset == null);
    }
}
