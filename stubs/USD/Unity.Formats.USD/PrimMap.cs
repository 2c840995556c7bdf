// Stand-in for Unity USD's Unity.Formats.USD.PrimMap (USD importer package): which GameObject was made for which prim path.
using System.Collections.Generic;
using pxr;
using UnityEngine;

namespace Unity.Formats.USD
{
    public class PrimMap
    {
        private readonly Dictionary<SdfPath, GameObject> _map = new Dictionary<SdfPath, GameObject>();

        public GameObject this[SdfPath path]
        {
            get => _map.TryGetValue(path, out var go) ? go : null;
            set => _map[path] = value;
        }

        public void Clear() => _map.Clear();
    }
}
