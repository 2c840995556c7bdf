/*
 * Tracks features for one requester, mapping a string key to an ActiveFeatureId and that id to its
 * ActiveFeature. Adds and removes are mirrored into a shared NetworkList of features and a batched
 * id-to-geometry list. Either network reference may be null, as after Dispose, in which case only
 * the local dictionaries change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.ActiveFeatures;
using _Absorber.Core.Maps.Features;
using Cysharp.Threading.Tasks;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
using ZLogger;

namespace _Absorber.Infrastructure.Managers.Network.Maps.Layers.Utils
{
    [AbsLog]
    public class RequesterFeatureDatabase : IDisposable
    {
        /// <summary>
        /// Key to id; the keys also drive Clear.
        /// </summary>
        private readonly Dictionary<FixedString64Bytes, ActiveFeatureId> _idLookup = new();
        /// <summary>
        /// Id to feature value, used to find the exact entry to remove from the network list.
        /// </summary>
        private readonly Dictionary<ActiveFeatureId, ActiveFeature> _netcodeLookup = new();

        private NetworkList<ActiveFeature> _featureNetworkList;
        private NetworkBatchedList<ActiveFeatureId, ActiveFeatureGeometry> _featureGeoList;

        public IActiveLayerRequester Owner { get; }

        public RequesterFeatureDatabase(IActiveLayerRequester owner, NetworkList<ActiveFeature> netListRef, NetworkBatchedList<ActiveFeatureId, ActiveFeatureGeometry> featureGeoList)
        {
            Owner = owner;
            _featureNetworkList = netListRef;
            _featureGeoList = featureGeoList;
        }

        public bool TryGetValue(FixedString64Bytes key, out ActiveFeatureId value)
        {
            return _idLookup.TryGetValue(key, out value);
        }

        /// <summary>
        /// Network entries are removed only when both lookups hit; the key mapping is removed
        /// regardless, and the result says whether the key existed.
        /// </summary>
        public bool Remove(FixedString64Bytes key, out ActiveFeatureId id)
        {
            if (_idLookup.TryGetValue(key, out id) && _netcodeLookup.TryGetValue(id, out var value))
            {
                _featureNetworkList?.Remove(value);
                _featureGeoList?.Remove(id);
                _netcodeLookup.Remove(id);
            }

            return _idLookup.Remove(key, out id);
        }

        /// <summary>
        /// A repeated key is repointed to the new id; a repeated id makes the final Dictionary.Add
        /// throw.
        /// </summary>
        public void Add(FixedString64Bytes key, ActiveFeature value)
        {
            _featureNetworkList?.Add(value);
            _featureGeoList?.Add(value.Id, value.Geometry);

            _idLookup[key] = value.Id;
            _netcodeLookup.Add(value.Id, value);
        }

        /// <summary>
        /// Returns false with no geometry list, an unknown id or an unchanged geometry; otherwise
        /// updates both the cached feature and the batched list.
        /// </summary>
        public bool UpdateGeometry(ActiveFeatureId id, ActiveFeatureGeometry newGeom)
        {
            if (_featureGeoList == null)
            {
                return false;
            }

            if (_featureGeoList.Contains(id) == false || _featureGeoList[id].Equals(newGeom))
            {
                return false;
            }

            var netFeature = _netcodeLookup[id];
            // NetworkList requires a struct, so this is a copy and must be written back.
            netFeature.Geometry = newGeom;
            _netcodeLookup[id] = netFeature;

            _featureGeoList[id] = newGeom;
            return true;
        }

        public bool Contains(ActiveFeatureId id)
        {
            return _featureGeoList?.Contains(id) ?? false;
        }

        public HashSet<FixedString64Bytes> GetFeatureNameSet()
        {
            return _idLookup.Keys.ToHashSet();
        }

        public void Clear()
        {
            // Iterates a snapshot set so Remove can change the dictionary during the loop.
            foreach (var value in GetFeatureNameSet())
            {
                Remove(value, out var _);
            }
        }

        /// <summary>
        /// Drops only the network references; the dictionaries stay filled.
        /// </summary>
        public void Dispose()
        {
            _featureNetworkList = null;
            _featureGeoList = null;
        }
    }
}
