/*
 * Holds one batched networked value for each LocationMapServiceSync. When a value changes, the
 * manager passes it to that instance's PerformSync, which applies it only on non-owners.
 */
using Sirenix.Serialization;
using Unity.Netcode;
using UnityEngine;
using _Absorber.Core.Network;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Utility.Enum.Location;

namespace _Absorber.Infrastructure.Managers.Network.MapLocatable
{
    public class LocationMapServiceSyncManager : AbsorberBatchedVariableSingleton<LocationMapServiceSyncManager,
        LocationMapServiceSync, LocationMapServiceSync.MapLocatableNetworkData>
    {
        protected override void OnValueChangeEvent(LocationMapServiceSync target, LocationMapServiceSync.MapLocatableNetworkData data, bool isAdd = false)
        {
            target.PerformSync(data);
        }
    }
}
