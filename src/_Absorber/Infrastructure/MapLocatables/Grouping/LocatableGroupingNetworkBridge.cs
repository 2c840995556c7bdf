/*
 * Keeps a group of map locatables folded into one owner locatable and synchronised over the
 * network. Each grouped item is stored as a pair at the same index: its full save state in
 * _masterStates and a compact pose relative to the owner in _ghostStates. Public methods send
 * requests to the server. The server edits both lists together and then recenters the owner on the
 * group's average position. Every peer turns ghost states into LocatableGroupingGhost instances
 * held in _activeGhosts, keyed by instance guid, and disposes them when the object despawns.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Network.Utils;
using _Absorber.Core.Singleton;
using _Absorber.Core.Utility.MathUtils;
using _Absorber.Infrastructure.Managers.MapLocatables;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using _Absorber.Infrastructure.Managers.SaveAndLoad;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Unity.Mathematics;
using Unity.Netcode;
using UnityEngine;
using double3 = Unity.Mathematics.double3;
using float2 = Unity.Mathematics.float2;
using float3 = Unity.Mathematics.float3;
using DMath = Unity.Mathematics.math;

namespace _Absorber.Infrastructure.MapLocatables.Grouping
{
    [AbsLog("")]
    public partial class LocatableGroupingNetworkBridge : AbsNetworkBehaviour
    {
        private const double LocalDistanceScaleFactor = 1.0f;

        /// <summary>
        /// The locatable the group is attached to. Its map coordinates and render rotation define
        /// the local frame for every ghost pose.
        /// </summary>
        [SerializeField] private UniversalMapLocatable owner;
        /// <summary>
        /// Pose of each grouped item relative to the owner. Index i always belongs to the same item
        /// as index i of _masterStates.
        /// </summary>
        private readonly NetworkList<MapLocatableGhostState> _ghostStates = new();
        /// <summary>
        /// Ghosts built on this peer from _ghostStates, keyed by instance guid. They are rebuilt on
        /// spawn and disposed on despawn.
        /// </summary>
        private readonly Dictionary<long, LocatableGroupingGhost> _activeGhosts = new();
        /// <summary>
        /// Full save state of each grouped item, index-aligned with _ghostStates. Location and
        /// rotation here can be stale until GetSaveStateForGhost refreshes them from the ghost
        /// pose.
        /// </summary>
        private readonly NetworkVariable<List<MapLocatableSaveState>> _masterStates = new(new List<MapLocatableSaveState>());

        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<LocatableGroupingNetworkBridge>());


        /// <summary>
        /// Read-only view of the master states, so binders can list the group without changing it.
        /// </summary>
        public IList BindingSource => _masterStates.Value.AsReadOnly();
        
        public UniversalMapLocatable Owner => owner;

        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();

            //Initialize on the server side
            if (IsServer)
            {
                // The server starts every spawn with an empty group. Content only arrives through
                // the add, load and merge RPCs.
                _ghostStates.Clear();
                _masterStates.Value = new List<MapLocatableSaveState>();
            }

            // The handler is subscribed before the loop below, so entries that are already
            // synchronised get ghosts here and later changes go through the handler.
            _ghostStates.OnListChanged += OnGhostListChanged;
            
            for (int i = 0; i < _ghostStates.Count; i++)
            {
                var ghostState = _ghostStates[i];
                _activeGhosts[ghostState.instanceGuid] = new LocatableGroupingGhost(ghostState, owner, (float)LocalDistanceScaleFactor);
            }
        }

        public override void OnNetworkDespawn()
        {
            base.OnNetworkDespawn();
            _ghostStates.OnListChanged -= OnGhostListChanged;

            // Each ghost is disposed before the dictionary is emptied, so none outlive the network
            // object.
            foreach (var ghost in _activeGhosts.Values)
            {
                ghost.Dispose();
            }

            _activeGhosts.Clear();
        }
        
        #region Public API
        
        public void AddLocatableToGroup(UniversalMapLocatable locatable, bool recenter = true)
        {
            // The save state and owner-relative ghost pose are computed on the caller, then sent
            // to the server together as one pair.
            var state = locatable.GetSaveState();
            var ghostState = CreateGhostState(state);

            AddLocatableToGroup_ServerRpc(state, ghostState, recenter);
        }

        public void RemoveLocatableFromGroup(long locatableId, bool rebuildLocatable = true)
        {
            RemoveLocatableFromGroup_ServerRpc(locatableId, rebuildLocatable);
        }

        public void LoadGroupFromSave(MapLocatableGroupSaveState saveState)
        {
            LoadGroupFromSave_ServerRpc(saveState);
        }
        
        public void ClearGroup(bool rebuildLocatables = true)
        {
            ClearGroup_ServerRpc(rebuildLocatables);
        }
        
        public MapLocatableGroupSaveState GetGroupSaveState(bool loadGuids = true)
        {
            // Copies the network list into a plain array so the save state does not share the live
            // synchronised collection.
            var ghostStates = new MapLocatableGhostState[_ghostStates.Count];
            for (int i = 0; i < _ghostStates.Count; i++)
            {
                ghostStates[i] = _ghostStates[i];
            }

            var masterStates = _masterStates.Value.ToArray();
            // With loadGuids false, each pair gets a new random guid. Master and ghost at the same
            // index share it, so a saved copy can be loaded beside the original without guid
            // clashes.
            if (!loadGuids)
            {
                for (int i = 0; i < masterStates.Length; i++)
                {
                    var guid = ConversionHelper.GetRandomLongGuid();
                    var masterState = masterStates[i];
                    masterState.instanceGuid = guid;

                    var ghostState = ghostStates[i];
                    ghostState.instanceGuid = guid;
                    ghostStates[i] = ghostState;
                    masterStates[i] = masterState;
                }
            }
            
            return new MapLocatableGroupSaveState()
            {
                ownerState = owner.GetSaveState(),
                masterStates = masterStates,
                ghostStates = ghostStates,
            };
        }

        public void MergeGroups(LocatableGroupingNetworkBridge otherBridge)
        {
            // Merging a group into itself would read and clear the same lists, so it is ignored
            // before any RPC is sent.
            if (otherBridge == this)
            {
                return;
            }
            MergeGroups_ServerRpc(otherBridge);
        }

        #endregion
        
        [Rpc(SendTo.Server, RequireOwnership = false)]
        private void MergeGroups_ServerRpc(NetworkBehaviourReference otherBridgeRef)
        {
            // The reference can fail to resolve if the other bridge is no longer spawned. In that
            // case nothing changes.
            if (!otherBridgeRef.TryGet(out LocatableGroupingNetworkBridge otherBridge))
            {
                return;
            }
            
            var otherMasterStates = otherBridge._masterStates.Value;
            for (int i = 0; i < otherMasterStates.Count; i++)
            {
                // This relies on the other bridge keeping its two lists index-aligned.
                var ghostState = otherBridge._ghostStates[i];
                var masterState = otherMasterStates[i];
                
                //We need to get an updated world transform for this locatable
                otherBridge.GetSaveStateForGhost(ghostState, ref masterState);
                
                //Now recreate the ghost with the local space
                ghostState = CreateGhostState(masterState);
                
                // The world state is taken from the other group's ghost and then re-expressed
                // against this owner, so each item keeps its world placement while changing
                // parent.
                _masterStates.Value.Add(masterState);
                _ghostStates.Add(ghostState);
            }
            
            //Let's recenter our group now that it's whole again.
            RecenterLocatableGroup_ServerOnly();
            
            //And now get rid of the old group
            otherBridge.ClearGroup(false);
            // The other group is emptied without rebuilding its items, because they now live in
            // this group. Only then is its owner locatable removed.
            MonoBehaviourSingleton<MapLocatableManager>.Instance.DestroyMapLocatable(otherBridge.owner);
        }

        [Rpc(SendTo.Server, DeferLocal = false, RequireOwnership = false)]
        private void AddLocatableToGroup_ServerRpc(MapLocatableSaveState state, MapLocatableGhostState ghostState, bool recenter = true)
        {
            // The caller's save state is only trusted if the guid still names a live locatable on
            // the server.
            var locatable = MonoBehaviourSingleton<MapLocatableManager>.Instance
                .FindMapLocatableByGuid(state.instanceGuid);

            if (locatable == null)
            {
                Logger.Warning(this, $"Attempted to add an invalid locatable to the group: {state}");
                return;
            }
            
            // The standalone locatable is destroyed before its state joins the group, so it does
            // not exist both on its own and as a grouped item.
            MonoBehaviourSingleton<MapLocatableManager>.Instance.DestroyMapLocatable(locatable);
            
            AddLocatableToGroup_Internal(state, ghostState, recenter);
        }

        //Called within a serverRpc
        private void AddLocatableToGroup_Internal(MapLocatableSaveState state, MapLocatableGhostState ghostState, bool recenter = true)
        {
            // The master and ghost are appended together, which keeps the index pairing that
            // removal, merge and save depend on.
            _masterStates.Value.Add(state);
            _ghostStates.Add(ghostState);
            
            if (recenter)
            {
                RecenterLocatableGroup_ServerOnly();
            }
        }

        [Rpc(SendTo.Server, DeferLocal = false, RequireOwnership = false)]
        private void RemoveLocatableFromGroup_ServerRpc(long locatableId, bool rebuildGroupedLocatable, bool recenter = true)
        {
            MapLocatableSaveState saveState;
            try
            {
                // First throws when no entry matches. The catch turns that into a warning and an
                // early return, so an unknown id changes nothing.
                saveState = _masterStates.Value.First(x => x.instanceGuid == locatableId);
            }
            catch
            {
                Logger.Warning(this, $"Could not find locatable with id {locatableId} in this group");
                return;
            }
            var index = _masterStates.Value.IndexOf(saveState);
            
            // The stored master state can be out of date after recentering. Its location and
            // rotation are rebuilt from the ghost pose before the entry is removed or rebuilt.
            GetSaveStateForGhost(_ghostStates[index], ref saveState);

            _masterStates.Value.RemoveAt(index);
            _ghostStates.RemoveAt(index);
            
            if (rebuildGroupedLocatable)
            {
                // The rebuild runs asynchronously and is not awaited. The entry is already gone
                // from both lists.
                SceneSaveAndLoadManager.Instance.BuildMapLocatableFromSaveState_ServerOnly(saveState).Forget();
            }

            if (recenter)
            {
                RecenterLocatableGroup_ServerOnly();
            }
        }
        
        [Rpc(SendTo.Server, DeferLocal = false, RequireOwnership = false)]
        private void ClearGroup_ServerRpc(bool rebuildLocatables)
        {
            // The guids are copied into a list first, so the loop does not enumerate the
            // dictionary while removals are under way.
            var guids = _activeGhosts.Keys.ToList();

            foreach (var guid in guids)
            {
                // Recentering is skipped for each removal. Once every entry is gone, recentering
                // would have nothing to average anyway.
                RemoveLocatableFromGroup_ServerRpc(guid, rebuildLocatables, false);
            }
        }

        [Rpc(SendTo.Server, DeferLocal = false, RequireOwnership = false)]
        private void LoadGroupFromSave_ServerRpc(MapLocatableGroupSaveState saveState)
        {
            if (_ghostStates.Count != 0)
            {
                // The existing contents are dropped without rebuilding them, so loading replaces
                // the group instead of appending to it.
                ClearGroup_ServerRpc(false);
            }
            
            var masterCount = saveState.masterStates?.Length ?? 0;
            var ghostCount = saveState.ghostStates?.Length ?? 0;
            // The smallest of the declared size and the two array lengths is used. For example,
            // GroupSize 5 with 4 master states and 5 ghost states loads 4 items and logs a
            // warning.
            var groupSize = Math.Min(saveState.GroupSize, Math.Min(masterCount, ghostCount));
            if (groupSize != saveState.GroupSize)
            {
                Logger.Warning(this, $"Group save state size {saveState.GroupSize} does not match its contents ({masterCount} master states, {ghostCount} ghost states)");
            }
            
            for (int i = 0; i < groupSize; i++)
            {
                AddLocatableToGroup_Internal(saveState.masterStates[i], saveState.ghostStates[i], false);
            }

            // All loaded items are added first and the group is recentered once at the end.
            RecenterLocatableGroup_ServerOnly();
        }
        
        private MapLocatableGhostState CreateGhostState(MapLocatableSaveState state)
        {
            // Offset from the owner's map location to the item's location, as a vector.
            float3 posOffset = ConversionHelper.GetDistanceBetweenLocationsAsVector3(owner.MapCoords.ToNetworkLocation(), state.locatableInfo, LocalDistanceScaleFactor);
            var ownerSpaceMtx = Matrix4x4.TRS(Vector3.zero, owner.RenderContainer.transform.localRotation, Vector3.one);
            // Multiplying by the inverse of the owner's render rotation turns the world-aligned
            // offset and rotation into the owner's local frame. GetSaveStateForGhost applies the
            // reverse.
            var localMtx = ownerSpaceMtx.inverse * Matrix4x4.TRS(posOffset, state.localRenderRot, Vector3.one);

            return new MapLocatableGhostState()
            {
                BlueprintGuid = state.blueprintGuid,
                instanceGuid = state.instanceGuid,
                localRotation = localMtx.rotation,
                localPosition = localMtx.GetPosition(),
            };
        }

        private void GetSaveStateForGhost(MapLocatableGhostState ghostState, ref MapLocatableSaveState originalState)
        {
            
            var ownerSpaceMtx = Matrix4x4.TRS(Vector3.zero, owner.RenderContainer.transform.localRotation, Vector3.one);
            var localMtx = Matrix4x4.TRS(ghostState.localPosition, ghostState.localRotation, Vector3.one);
            // Rotating by the owner's render rotation brings the ghost pose back into
            // world-aligned axes. That offset is then turned into map coordinates around the
            // owner.
            var ogMtx = ownerSpaceMtx * localMtx;
            
            Vector3 ogPos = ogMtx.GetPosition();
            var coords = ConversionHelper.GetLocationFromOriginAndBearing(owner.MapCoords, ogPos, LocalDistanceScaleFactor);
            
            Quaternion ogRot = ogMtx.rotation;

            originalState.locatableInfo = coords;
            originalState.localRenderRot = ogRot;
        }

        private void RecenterLocatableGroup_ServerOnly()
        {
            // An empty group has no average position, and dividing by a size of zero is avoided.
            if (_ghostStates.Count <= 0)
            {
                return;
            }

            double3 avgOffset = double3.zero;
            int size = _ghostStates.Count;
            for (int i = 0; i < size; i++)
            {
                var ghostState =_ghostStates[i];
                avgOffset += (float3)ghostState.localPosition;
            }

            //This is our average position
            Vector3 avgPos = (float3)(avgOffset / size);

            var orientedAvgPos = (float3)(owner.RenderContainer.transform.rotation * avgPos);
            // The bearing is measured clockwise from +z toward +x. For the oriented offset (3,0,1)
            // it is atan2(3,1), about 71.6 degrees, and the horizontal distance is the square root
            // of 10, about 3.16.
            var bearing = DMath.degrees(DMath.atan2(orientedAvgPos.x, orientedAvgPos.z));
            var distance = DMath.distance(float2.zero, new float2(orientedAvgPos.x, orientedAvgPos.z));

            var newLoc = ConversionHelper.GetLocationFromOriginAndBearing(owner.MapCoords.ToNetworkLocation(), (double)bearing, distance);
            // The horizontal move goes through bearing and distance. The vertical part of the
            // average is added straight to the altitude.
            newLoc.Altitude += avgPos.y;
            
            MonoBehaviourSingleton<LocationMapService>.Instance.UpdateLocation(owner, newLoc);
            
            for (int i = 0; i < _ghostStates.Count; i++)
            {
                var ghostState = _ghostStates[i];
                // Every ghost is shifted by the same average the owner moved by, so world
                // placement is kept. In the example above, the ghosts end up at (-1,0,-1) and
                // (1,0,1).
                ghostState.localPosition -= avgPos;
                _ghostStates[i] = ghostState;
            }
        }
        
        private static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Statics survive between play sessions when domain reload is skipped. A logger that
            // has already been created is replaced with a fresh lazy one.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<LocatableGroupingNetworkBridge>());
            }
        }
    }
}
