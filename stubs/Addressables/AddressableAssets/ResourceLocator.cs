// Stand-in for Unity Addressables' resource locator (asset loading package): looks keys up among the registered entries.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.AddressableAssets.ResourceLocators;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace UnityEngine.AddressableAssets
{
    internal sealed class ResourceLocator : IResourceLocator
    {
        /// <summary>
        /// Keeps the registered list itself, so every locator sees all entries, later ones too,
        /// unlike Unity's per-catalog locators.
        /// </summary>
        private readonly List<AddressableEntry> _entries;

        public ResourceLocator(string id, List<AddressableEntry> entries)
        {
            LocatorId = id;
            _entries = entries;
        }

        public string LocatorId { get; }

        public IEnumerable<object> Keys => _entries.SelectMany(e => new object[] { e.PrimaryKey, e.InternalId }.Concat(e.Labels)).Where(k => k != null).Distinct();

        public bool Locate(object key, Type type, out IList<IResourceLocation> locations)
        {
            var text = Addressables.KeyText(key);
            locations = _entries.Where(e => text != null && e.Matches(text) && (type == null || type.IsAssignableFrom(e.ResourceType)))
                .Cast<IResourceLocation>().ToList();
            return locations.Count > 0;
        }
    }
}
