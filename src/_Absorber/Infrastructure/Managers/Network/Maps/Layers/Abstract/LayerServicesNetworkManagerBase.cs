/*
 * Keeps a server-authoritative, replicated list of named on/off layers, one per TDefinition
 * service found in the service locator. On spawn, once the network manager is spawned and services
 * have loaded, the server fills the list in service priority order with each entry's default
 * state. Clients ask for a change through a server RPC, and only the server writes the list, which
 * Netcode replicates. Every list change, and any manual resync, is passed on through LayerUpdated.
 * When ServiceIsUnique is true, switching one layer on switches every other layer off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network;
using _Absorber.Core.Services.Abstract;
using _Absorber.Infrastructure.Services.Provider;
using Cysharp.Threading.Tasks;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
using ZLogger;

namespace _Absorber.Infrastructure.Managers.Network.Maps.Layers.Abstract
{
    [AbsLog]
    [GenerateSerializationForGenericParameter(0)]
    [GenerateSerializationForGenericParameter(1)]
    public abstract class LayerServicesNetworkManagerBase<TManager, TStruct, TDefinition> : AbsorberNetworkSingleton<TManager>
        where TManager : _Absorber.Core.Network.Utils.SerializedNetworkBehaviour
        where TStruct : unmanaged, INetworkLayerData, IEquatable<TStruct>
        where TDefinition : _Absorber.Core.Services.Definition.ServiceDefinition
    {
        /// <summary>
        /// Replicated layer state. Lookups by IndexOf rely on TStruct equality ignoring State;
        /// NetworkTextureLayerData compares only Name.
        /// </summary>
        [NonSerialized] private NetworkList<TStruct> _layerData = new();

        #region Events

        /// <summary>
        /// Raised for every replicated change of the list and for each entry replayed by
        /// ResyncLayerValues.
        /// </summary>
        public event Action<NetworkListEvent<TStruct>> LayerUpdated;

        #endregion

        #region Virtuals

        protected virtual bool ServiceOnByDefault => true;
        protected virtual int DefaultServiceIndex => 0;

        /// <summary>
        /// When true, setup turns on at most the entry at DefaultServiceIndex, and turning any
        /// layer on turns the rest off.
        /// </summary>
        protected virtual bool ServiceIsUnique => true;

        #endregion

        #region SERVER AUTHORITATIVE METHODS

        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();
            // Not awaited, so spawn finishes first and the server-side list setup happens on a
            // later await.
            AwakeAsync().Forget();
            _layerData.OnListChanged += OnInternalServicesUpdated;
        }

        public override void OnNetworkDespawn()
        {
            _layerData.OnListChanged -= OnInternalServicesUpdated;
            base.OnNetworkDespawn();
        }

        /// <summary>
        /// Both waits must finish before the server reads the service locator; on clients nothing
        /// else happens here and the list arrives through replication.
        /// </summary>
        private async UniTaskVoid AwakeAsync()
        {
            // wait until the network is spawned
            await UniTask.WaitUntil(() => AbsorberNetworkManager.Instance.IsSpawned);

            //wait until services are registered
            await ServicesLoader.AwaitServicesLoaded();

            //if we are server, register the services
            if (IsServer)
            {
                SetupLayers_ServerOnly();
                foreach (var layer in _layerData)
                {
                    SetLayerState_ServerOnly(layer);
                }
            }
        }

        /// <summary>
        /// Only a local call (fromNetwork false) sends a request; with fromNetwork true nothing
        /// happens.
        /// </summary>
        public void ToggleService(string layerName, bool state, bool fromNetwork)
        {
            ToggleLayer(layerName, state, fromNetwork);
        }

        /// <summary>
        /// Returns a copied snapshot, so callers may iterate it while the network list changes.
        /// </summary>
        public IEnumerable<(string, bool)> GetLayers()
        {
            List<(string, bool)> layerList = new List<(string, bool)>();
            foreach (var layer in _layerData)
            {
                layerList.Add((layer.Name.Value, layer.State));
            }

            return layerList;
        }

        /// <summary>
        /// Linear scan by name; an unknown name returns false, the same as a layer that is off.
        /// </summary>
        public bool GetLayerState(string layerName)
        {
            for (var index = 0; index < _layerData.Count; index++)
            {
                var existingData = _layerData[index];
                if (existingData.Name.Equals(layerName))
                {
                    return existingData.State;
                }
            }

            return false;
        }

        /// <summary>
        /// Replays each entry as a Value event whose previous and current values are equal, so
        /// listeners can rebuild from current state; an empty list raises nothing.
        /// </summary>
        public void ResyncLayerValues()
        {
            for (var index = 0; index < _layerData.Count; index++)
            {
                var layerValue = _layerData[index];
                var netListEvent = new NetworkListEvent<TStruct>
                {
                    PreviousValue = layerValue,
                    Value = layerValue,
                    Index = index,
                    Type = NetworkListEvent<TStruct>.EventType.Value
                };

                LayerUpdated?.Invoke(netListEvent);
            }
        }

        #endregion

        #region Helper functions

        private void ToggleLayer(string layerName, bool state, bool fromNetwork)
        {
            var networkLayerName = new FixedString64Bytes();
            // Names longer than the fixed string's capacity are cut short rather than rejected.
            networkLayerName.CopyFromTruncated(layerName);

            if (!fromNetwork)
            {
                Logger.ZLogDebug($"Sending Layer {layerName} : {state} to server");
                //CLIENT:
                //Create a new layer data instance then send it to the server
                var newData = new TStruct { Name = networkLayerName };
                newData.State = state;

                SetLayerState_ServerRPC(newData);
            }
        }

        private void OnInternalServicesUpdated(NetworkListEvent<TStruct> changeEvent)
        {
            LayerUpdated?.Invoke(changeEvent);
        }

        #endregion

        #region RPCs

        [Rpc(SendTo.Server, RequireOwnership = false, DeferLocal = true)]
        private void SetLayerState_ServerRPC(TStruct layer)
        {
            SetLayerState_ServerOnly(layer);
        }

        #endregion

        /// <summary>
        /// Order matters: skip a request that changes nothing, find the entry by a name-only probe,
        /// write it, then enforce uniqueness. Example with A on and B off: asking for B on sets B
        /// on and then A off; asking for B off changes only B and leaves every layer off.
        /// </summary>
        private void SetLayerState_ServerOnly(TStruct layerData)
        {
            // An unknown name asked to be off also stops here, because GetLayerState returns false
            // for it.
            if (GetLayerState(layerData.Name.Value) == layerData.State)
            {
                return;
            }

            // The probe carries a default State; it is found only because equality ignores State.
            var result = _layerData.IndexOf(new TStruct { Name = layerData.Name });
            if (result < 0)
            {
                return;
            }

            // Forcing the update keeps a write that differs only in State from being treated as
            // unchanged under name-only equality.
            _layerData.Set(result, layerData, true);

            if (ServiceIsUnique == false)
            {
                return;
            }


            if (layerData.State == true)
            {
                for (var index = 0; index < _layerData.Count; index++)
                {
                    var existingData = _layerData[index];
                    if (existingData.Name.Equals(layerData.Name) == false)
                    {
                        existingData.State = false;
                        // Entries already off are rewritten too, each producing its own list
                        // event.
                        _layerData.Set(index, existingData, true);
                    }
                }
            }
        }

        /// <summary>
        /// Services come sorted by Priority; ii also counts null entries, so DefaultServiceIndex is
        /// a position in that sorted list, skipped slots included. Example: unique, on by default,
        /// index 0 puts the first service on and the rest off; with ServiceIsUnique false all start
        /// on.
        /// </summary>
        private void SetupLayers_ServerOnly()
        {
            //Convert our services to layer data
            var existingServices = ServiceLocator.GetByType<TDefinition>(orderBy: service => { return service.Priority; }).ToList();
            var defaultServiceIndex = DefaultServiceIndex;
            for (int ii = 0; ii < existingServices.Count; ii++)
            {
                var service = existingServices[ii];
                if (service is null)
                {
                    continue;
                }

                var defaultServiceActive = !ServiceIsUnique || ii == defaultServiceIndex;
                var defaultState = ServiceOnByDefault && defaultServiceActive;
                var newData = new TStruct { Name = service.Definition.ServiceName };
                newData.State = defaultState;
                _layerData.Add(newData);
            }
        }

        #region Logger

        /// <summary>
        /// Static fields are per closed generic type, so each TManager gets its own logger, created
        /// on first use.
        /// </summary>
        private static Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new(() => ZLog.GetLogger<TManager>());
        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

        #endregion
    }
}

namespace _Absorber.Infrastructure.Managers.Network.Maps.Layers
{
    /// <summary>
    /// Network layer entry copied by memcpy; every Equals overload compares the name only.
    /// </summary>
    public struct NetworkTextureLayerData : Abstract.INetworkLayerData, INetworkSerializeByMemcpy, IEquatable<Abstract.INetworkLayerData>, IEquatable<string>, IEquatable<NetworkTextureLayerData>
    {
        public FixedString64Bytes Name { get; init; }

        public bool State { get; set; }

        public bool Equals(Abstract.INetworkLayerData other)
        {
            return Name.Equals(other.Name);
        }

        public bool Equals(string other)
        {
            // Compares the name's string form with ordinary string equality.
            return Name.ToString().Equals(other);
        }

        public bool Equals(NetworkTextureLayerData other)
        {
            return Name.Equals(other.Name);
        }
    }
}
