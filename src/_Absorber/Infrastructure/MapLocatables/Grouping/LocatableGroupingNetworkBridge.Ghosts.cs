/*
 * Mirrors the replicated ghost-state list into _activeGhosts, a map from instance guid to a live
 * LocatableGroupingGhost, creating, updating or disposing ghosts as entries come and go.
 */
using _Absorber.Core.Network.Primatives;
using Unity.Netcode;

namespace _Absorber.Infrastructure.MapLocatables.Grouping
{
    public partial class LocatableGroupingNetworkBridge
    {
        /// <summary>
        /// Keeps one ghost per entry of the synced ghost list, on the server and on every client:
        /// added entries get a ghost, changed entries update theirs, removed entries dispose theirs.
        /// </summary>
        private void OnGhostListChanged(NetworkListEvent<MapLocatableGhostState> change)
        {
            switch (change.Type)
            {
                case NetworkListEvent<MapLocatableGhostState>.EventType.Add:
                case NetworkListEvent<MapLocatableGhostState>.EventType.Insert:
                case NetworkListEvent<MapLocatableGhostState>.EventType.Value:
                    // Add, Insert and Value all upsert by instanceGuid, so a second entry with the
                    // same guid updates the existing ghost instead of creating another.
                    if (_activeGhosts.TryGetValue(change.Value.instanceGuid, out var ghost))
                        ghost.UpdateGhostData(change.Value);
                    else
                        _activeGhosts[change.Value.instanceGuid] =
                            new LocatableGroupingGhost(change.Value, owner, (float)LocalDistanceScaleFactor);
                    break;
                case NetworkListEvent<MapLocatableGhostState>.EventType.Remove:
                case NetworkListEvent<MapLocatableGhostState>.EventType.RemoveAt:
                    // An unknown guid is ignored; a found ghost is taken out of the map before it
                    // is disposed.
                    if (_activeGhosts.Remove(change.Value.instanceGuid, out var removed))
                        removed.Dispose();
                    break;
                case NetworkListEvent<MapLocatableGhostState>.EventType.Clear:
                case NetworkListEvent<MapLocatableGhostState>.EventType.Full:
                    // Every old ghost is disposed before the map is cleared and rebuilt from
                    // _ghostStates, so no ghost is left undisposed. After a Clear, the rebuild
                    // covers whatever the list holds at that point.
                    foreach (var oldGhost in _activeGhosts.Values)
                        oldGhost.Dispose();
                    _activeGhosts.Clear();
                    foreach (var state in _ghostStates)
                        _activeGhosts[state.instanceGuid] = new LocatableGroupingGhost(state, owner, (float)LocalDistanceScaleFactor);
                    break;
            }
        }
    }
}
