/*
 * Keeps a map locatable's properties in step across the network. A networked variable holds the
 * serialized properties, and the server gives it a fresh value on spawn. Whenever the variable
 * changes, or the owner reports it is fully built, the value is applied to the owner's local
 * properties and the cached video stream value is refreshed. Local edits that mark the properties
 * dirty are converted to the serialized form and sent to the server, which writes the variable so
 * every peer receives them. Awake must find the parent locatable before spawn, because every spawn
 * and despawn handler goes through it.
 */
using _Absorber.Core.Devices.Messages;
using _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Core.Extensions;
using _Absorber.Core.Network.MapLocatable;
using _Absorber.Core.Network.Utils;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
using ZLogger;

namespace _Absorber.Infrastructure.Managers.Network.MapLocatable.Properties
{
  [AbsLog]
  public class MapLocatablePropertiesNetworkBridge : AbsNetworkBehaviour
  {
    private readonly NetworkVariable<MapPropertiesNetworkSerialized> _netProperties = new();

    private UniversalMapLocatable _owner;

    private void Awake()
    {
      _owner = GetComponentInParent<UniversalMapLocatable>();
    }

    public override void OnNetworkSpawn()
    {
      base.OnNetworkSpawn();

      if (IsServer)
      {
        // Only the server writes the variable here, so every peer starts from the same fresh
        // value.
        _netProperties.Value = new();
      }

      _netProperties.OnValueChanged += OnPropertiesChanged;
      _owner.LocatableProperties.OnSetDirty += OnLocalPropertiesUpdated;
      _owner.OnFullyBuilt += OnOwnerFullyBuilt;
      // The current value is applied once at spawn because OnValueChanged reports only later
      // changes; on a client this is the value received with the spawn.
      _owner.LocatableProperties.UpdateProperties(_netProperties.Value);
    }

    public override void OnNetworkDespawn()
    {
      base.OnNetworkDespawn();

      _netProperties.OnValueChanged -= OnPropertiesChanged;
      _owner.LocatableProperties.OnSetDirty -= OnLocalPropertiesUpdated;
      _owner.OnFullyBuilt -= OnOwnerFullyBuilt;
    }

    private void OnOwnerFullyBuilt()
    {
      // Passes the current value as both old and new so the properties and the cached video value
      // are applied again once the owner has finished building.
      OnPropertiesChanged(_netProperties.Value, _netProperties.Value);
    }

    private void OnPropertiesChanged(MapPropertiesNetworkSerialized prev, MapPropertiesNetworkSerialized properties)
    {
      _owner.LocatableProperties.UpdateProperties(properties);
      SyncCachedValues();
    }

    private void OnLocalPropertiesUpdated()
    {
      // Sends the whole property set rather than a delta, so the last write reaching the server
      // replaces everything.
      var serialized = (MapPropertiesNetworkSerialized)_owner.LocatableProperties.Properties;
      UpdateProperties_ServerRpc(serialized);
    }

    [Rpc(SendTo.Server, RequireOwnership = false, DeferLocal = true)]
    private void UpdateProperties_ServerRpc(MapPropertiesNetworkSerialized properties)
    {
      // Must remain first call!
      if (NetworkManager is not { IsListening: true })
      {
        Debug.LogError("Rpc methods can only be invoked after starting the NetworkManager!");
        return;
      }

      // Writing on the server raises OnValueChanged on the peers, which then apply the properties
      // through OnPropertiesChanged.
      _netProperties.Value = properties;
    }

    /// <summary>
    /// In some cases (such as TrackedObject), the networkVariable may not be initialized.
    /// servers use this method to force the value.
    /// </summary>
    /// <param name="properties"></param>
    public void LoadProperties_ServerOnly(MapPropertiesNetworkSerialized properties)
    {
      // Calls made on a client do nothing and report nothing.
      if (!IsServer)
      {
        return;
      }

      _netProperties.Value = properties;
    }

    private void SyncCachedValues()
    {
      // The cache changes only when a video stream property with a non-null URL exists; otherwise
      // the previous cached value stays.
      if (_owner.LocatableProperties.TryGetValueOfProperty(out MapLocatableVideoStreamProperty vsProp)
          && vsProp is { VideoUrl: not null })
      {
        _owner.GetOrCreateMapLocatableCachedValue<NetworkVideoStreamInformation>().LastKnownValue = new()
        {
          VideoStreamUri = vsProp.VideoUrl,
        };
      };
    }
  }
}
