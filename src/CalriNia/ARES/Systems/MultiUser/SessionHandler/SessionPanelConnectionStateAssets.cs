/*
 * Scriptable asset that maps connection states to icon materials and localized labels, edited as a
 * list of entries. Each public dictionary is built from that list on first access and then cached,
 * so later list changes are not reflected. A repeated state keeps the values of its last entry. A
 * state without an entry is absent, which callers see as a failed lookup.
 */
using System;
using System.Collections.Generic;
using CalriNia.Services.MultiUser;
using UnityEngine;
using UnityEngine.Localization;

namespace CalriNia.ARES.Systems.MultiUser.SessionHandler
{
    [CreateAssetMenu(menuName = "CalriNia/ARES/Systems/Multi-User/Session Panel Connection Assets Profile", fileName = "ConnectionAssetsProfile", order = 10)]
    public class SessionPanelConnectionStateAssets : ScriptableObject
    {
        /// <summary>
        /// Must be non-null when a dictionary is first read, since the builders iterate it without
        /// a check.
        /// </summary>
        [SerializeField] private List<ConnectionStateAsset> _connectionStateAssets;

        private Dictionary<ConnectionState, Material>        _connectionIconMaterial;
        private Dictionary<ConnectionState, LocalizedString> _connectionLocaID;
        
        /// <summary>
        /// Every read after the first returns the same cached instance, so changes made through it
        /// affect later lookups.
        /// </summary>
        public Dictionary<ConnectionState, Material> ConnectionIconMaterial => GetStateIconMaterial();
        public Dictionary<ConnectionState, LocalizedString> ConnectionLocaID => GetStateLocaID();

        [Serializable]
        private class ConnectionStateAsset
        {
            [SerializeField] private ConnectionState _connectionState;
            [SerializeField] private Material connectionStateIconMaterial;
            [SerializeField] private LocalizedString _connectionStateString;
            
            public ConnectionState ConnectionState                   => _connectionState;
            public Material        ConnectionStateIconMaterial       => connectionStateIconMaterial;
            public LocalizedString ConnectionStateString             => _connectionStateString;
        }

        private Dictionary<ConnectionState, LocalizedString> GetStateLocaID()
        {
            if (_connectionLocaID == null)
            {
                _connectionLocaID = new();
                foreach (ConnectionStateAsset asset in _connectionStateAssets)
                {
                    // Uses indexer assignment instead of Add, so a duplicate state overwrites
                    // rather than throws.
                    _connectionLocaID[asset.ConnectionState] = asset.ConnectionStateString;
                }
            }

            return _connectionLocaID;
        }
        
        private Dictionary<ConnectionState, Material> GetStateIconMaterial()
        {
            if (_connectionIconMaterial == null)
            {
                _connectionIconMaterial = new Dictionary<ConnectionState, Material>();
                foreach (ConnectionStateAsset asset in _connectionStateAssets)
                {
                    _connectionIconMaterial[asset.ConnectionState] = asset.ConnectionStateIconMaterial;
                }
            }

            return _connectionIconMaterial;
        }
    }
}
