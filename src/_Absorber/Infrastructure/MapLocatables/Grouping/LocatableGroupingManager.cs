/*
 * Lets any peer ask for locatable groups to be created, destroyed, cleared or loaded from a save,
 * while the work itself runs on the server through RPCs. The public methods gather their inputs
 * locally, such as map center, surface altitude and instance ids, and forward them to server RPCs.
 * Those RPCs build a grouping from the blueprint through the factory, or from save state. Each
 * grouping built here has its bridge added to the tracked list and gets the kill handler, so every
 * removal path takes it back out. The async paths wait until the grouping is fully built before
 * adding members or applying save data, and they stop when the despawn token fires.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using Unity.Netcode;
using UnityEngine;
using ZLinq;
using MapLocatableManager = _Absorber.Infrastructure.Managers.MapLocatables.MapLocatableManager;
using ZLogExtensions = _Absorber.Core.Extensions.Logging.ZLogExtensions;
using ZLogger;


namespace _Absorber.Infrastructure.MapLocatables.Grouping
{
    [AbsLog("")]
    public partial class LocatableGroupingManager : _Absorber.Core.Network.AbsorberNetworkSingleton<LocatableGroupingManager>
    {
        #region FIELDS
        
        /// <summary>
        /// Blueprint handed to the factory for every new group built by CreateNewGroupInternal.
        /// </summary>
        [SerializeField] 
        MapLocatableFactoryBlueprint groupBlueprint;

        /// <summary>
        /// Filled only by the server-side build paths below, so on a client it stays empty and
        /// GetAllGroupsServerOnly returns nothing.
        /// </summary>
        readonly List<LocatableGroupingNetworkBridge> _activeBridgesServerOnly = new();
        #endregion
        
        #region METHODS
        
        public void CreateNewGroup() => 
            CreateNewGroup((NetworkLocation)Maps.ActiveMap.ActiveMap.Current.GetMapCenterLatLong());
        public void CreateNewGroup(NetworkLocation location)
        {
            // An altitude of 0 is treated as unset and replaced by the sampled surface altitude,
            // so a location that really sits at 0 is also resampled.
            if (location.Altitude == 0)
                location.Altitude = (float)LocationMapService.Instance.GetSurfaceAltitudeAtLocation(location);

 
            CreateNewGroup_ServerRpc(location);
        }
        
        
        public void CreateNewGroup(IEnumerable<UniversalMapLocatable> locatables)
        {
            // Drops locatables without a network bridge and removes duplicates, e.g. [A, A, B
            // without bridge] sends only A's guid.
            var instanceIds = locatables
                .AsValueEnumerable()
                .Where(x => x.HasNetworkBridge)
                .Select(x => x.InstanceGuid)
                .Distinct()
                .ToArray();

            // This overload ignores where the locatables are and always spawns at the map center,
            // with the altitude always resampled.
            var spawnLocation = Maps.ActiveMap.ActiveMap.Current.GetMapCenterLatLong();
            spawnLocation.Altitude = (float)LocationMapService.Instance.GetSurfaceAltitudeAtLocation(spawnLocation);

            CreateNewGroupFromLocatables_ServerRpc((NetworkLocation)spawnLocation, instanceIds);
        }
        
        /// <summary>
        /// The bridge is converted to a NetworkBehaviourReference to cross the RPC boundary.
        /// </summary>
        public void DestroyGroup(LocatableGroupingNetworkBridge bridge, bool rebuildLocatables = true) => 
            DestroyGroup_ServerRpc(bridge, rebuildLocatables);

        public void ClearAllGroups(bool rebuildLocatables = true) =>
            ClearAllGroups_ServerRpc(rebuildLocatables);

        public IEnumerable<LocatableGroupingNetworkBridge> GetAllGroupsServerOnly() => _activeBridgesServerOnly;

        
        [UsedImplicitly]
        public void DebugAddAllLocatablesToGroup()
        { 
            // Collects only the locatables tagged "toolbox".
            var toolboxes =
                MapLocatableManager.Instance
                    .GetMapLocatablesByTag("toolbox");

            CreateNewGroup(toolboxes);
        }

        public void LoadGroupFromSaveState(MapLocatableGroupSaveState groupSave) => 
            LoadGroupFromSaveState_ServerRpc(groupSave);

        #endregion
        #region RPCS

        [Rpc(SendTo.Server)]
        private void CreateNewGroup_ServerRpc( NetworkLocation spawnLocation)
        {
            CreateNewGroupInternal(spawnLocation);
        }
       
        [Rpc(SendTo.Server)]
        private void CreateNewGroupFromLocatables_ServerRpc(NetworkLocation groupCenter, long[] locatableInstanceIds) 
        {
            // An empty id array ends the request without creating a group.
            if(locatableInstanceIds.Length == 0) return;
            // Fire-and-forget; the despawn token cancels the build wait if this object despawns.
            CreateNewGroupFromLocatables_Async(groupCenter, locatableInstanceIds, despawnCancellationToken).Forget();
        }
        
        private async UniTaskVoid CreateNewGroupFromLocatables_Async(
            NetworkLocation groupCenter, 
            long[] locatableInstanceIds,
            CancellationToken token)
        {
            // Ids that don't resolve to a UniversalMapLocatable, including null lookups, are
            // dropped by OfType.
            var locatableList = locatableInstanceIds
                .Select(id => MapLocatableManager.Instance.FindMapLocatableByGuid(id))
                .OfType<UniversalMapLocatable>()
                .ToList();
            
            // If any selected locatable is already a grouping, the whole list, that grouping
            // included, goes to the first one found and no new group is built.
            if(locatableList 
                   .FirstOrDefault(x => x is LocatableGrouping) is LocatableGrouping grouping)
            {
                grouping.AddLocatableToGroup(locatableList);
                return;
            }
            
            var group = CreateNewGroupInternal(groupCenter);

            if (group == null)
            {
                Logger.Error(this, "Could not create grouping for requested group");
                return;
            }
            
            // Members can't be added until the freshly built group reports IsFullyBuilt.
            if (!group.IsFullyBuilt)
            {
                await UniTask.WaitUntil(() => group.IsFullyBuilt, cancellationToken: token);
                if (token.IsCancellationRequested) return;
            }

            // The flag is true only for the last item, e.g. with three items only i == 2 passes
            // true.
            for (int i = 0, locatableListCount = locatableList.Count; i < locatableListCount; i++)
            {
                var pendingAdd = locatableList[i];
                group.GroupingBridge.AddLocatableToGroup(pendingAdd, i == locatableList.Count - 1);
            }
        }

        private LocatableGrouping CreateNewGroupInternal(
            NetworkLocation spawnLocation)
        {
            // Builds with a fixed name and id 0L; any result that isn't a LocatableGrouping, null
            // included, is logged and yields null.
            if (MapLocatableFactory.Instance.BuildLocatable(
                    groupBlueprint, 
                    (Location)spawnLocation, 
                    "Some Group", 
                    0L)  
                is not LocatableGrouping grouping)
            {
                Logger.Error(this, "Could not build grouping from factory!");
                return null;
            }                
            
            var bridge = grouping.GroupingBridge;
            // Registration and the kill subscription go together so CleanOnKill can later undo the
            // registration.
            _activeBridgesServerOnly.Add(bridge);
            grouping.OnKill += CleanOnKill;
            return grouping;
        }

        /// <summary>
        /// Runs however the grouping dies; it untracks the bridge and clears the group with
        /// locatables rebuilt.
        /// </summary>
        private void CleanOnKill(IKillable owner)
        {
            if (owner is not LocatableGrouping grouping) return;
            _activeBridgesServerOnly.Remove(grouping.GroupingBridge);
            grouping.GroupingBridge.ClearGroup(true);
        }

        [Rpc(SendTo.Server)]
        private void DestroyGroup_ServerRpc(NetworkBehaviourReference bridgeReference, bool rebuildLocatables)
        {
            // A reference that no longer resolves is logged and ignored.
            if (!bridgeReference.TryGet(out LocatableGroupingNetworkBridge bridge))
            {
                Logger.Error(this, "User tried to destroy an invalid group");
                return;
            }
            
            //remove bridge from our active bridges list
            _activeBridgesServerOnly.Remove(bridge);
            
            //cleanup group on bridge
            bridge.ClearGroup(rebuildLocatables);
            // The owner is destroyed only after its group has been cleared.
            MapLocatableManager.Instance.DestroyMapLocatable(bridge.Owner); 
        }
        
        
        
        [Rpc(SendTo.Server)]
        private void ClearAllGroups_ServerRpc(bool rebuildLocatables)
        {
            // Iterates a copy because the loop removes from the list, which would break
            // enumeration of the original.
            foreach (var bridge in _activeBridgesServerOnly.ToList())
            {
                //remove bridge from our active bridges list
                _activeBridgesServerOnly.Remove(bridge);
                
                //cleanup group on bridge
                bridge.ClearGroup(rebuildLocatables); 
                MapLocatableManager.Instance.DestroyMapLocatable(bridge.Owner);
            }
        }
        
        [Rpc(SendTo.Server)]
        private void LoadGroupFromSaveState_ServerRpc(MapLocatableGroupSaveState groupState)
        {
            LoadGroupFromSaveState_ServerOnlyAsync(groupState, despawnCancellationToken).Forget();
        }

        internal async UniTask LoadGroupFromSaveState_ServerOnlyAsync(MapLocatableGroupSaveState groupState, CancellationToken token)
        {
            // The save manager rebuilds the owner locatable from its stored state.
            var groupingAsGenericLocatable =
                await Managers.SaveAndLoad.SceneSaveAndLoadManager.Instance
                    .BuildMapLocatableFromSaveState_ServerOnly(groupState.ownerState);

            if (groupingAsGenericLocatable is not LocatableGrouping grouping)
            {
                Logger.Error(this, $"Could not build group from save state! Check that the save isn't corrupt");
                return;
            }

            // Registered before the cancellation check, so a grouping that was built still gets
            // cleanup on kill.
            _activeBridgesServerOnly.Add(grouping.GroupingBridge);
            grouping.OnKill += CleanOnKill;


            if (token.IsCancellationRequested) return;
            
            if (!groupingAsGenericLocatable.IsFullyBuilt)
            {
                await UniTask.WaitUntil(() => grouping.IsFullyBuilt, cancellationToken: token);
                if (token.IsCancellationRequested) return;
            }
            
            // Save data is applied only once the grouping is fully built.
            grouping.GroupingBridge.LoadGroupFromSave(groupState);

        }
        
        #endregion
    }
}
