using Unity.Netcode;

namespace _Absorber.Infrastructure.Managers.Map
{
    public partial class TilesetNetworkManager
    {
        /// <summary>
        /// Mirrors the synced tile window into the binding list and passes each change on to the
        /// UI (OnTileListUpdated); a changed entry also counts as a tile update.
        /// </summary>
        private void OnVisibleTileChanged(NetworkListEvent<NetcodeTileStatus> changeEvent)
        {
            switch (changeEvent.Type)
            {
                case NetworkListEvent<NetcodeTileStatus>.EventType.Add:
                case NetworkListEvent<NetcodeTileStatus>.EventType.Insert:
                    if (!_bindingBacking.Contains(changeEvent.Value))
                        _bindingBacking.Add(changeEvent.Value);
                    break;
                case NetworkListEvent<NetcodeTileStatus>.EventType.Remove:
                case NetworkListEvent<NetcodeTileStatus>.EventType.RemoveAt:
                    _bindingBacking.Remove(changeEvent.Value);
                    break;
                case NetworkListEvent<NetcodeTileStatus>.EventType.Value:
                    var index = _bindingBacking.IndexOf(changeEvent.Value);
                    if (index >= 0) _bindingBacking[index] = changeEvent.Value;
                    else _bindingBacking.Add(changeEvent.Value);
                    break;
                case NetworkListEvent<NetcodeTileStatus>.EventType.Clear:
                case NetworkListEvent<NetcodeTileStatus>.EventType.Full:
                    _bindingBacking.Clear();
                    foreach (var status in VisibleTileNames)
                        _bindingBacking.Add(status);
                    break;
            }

            OnTileListUpdated?.Invoke(changeEvent);

            if (changeEvent.Type == NetworkListEvent<NetcodeTileStatus>.EventType.Value)
                RaiseTileUpdated(changeEvent.Value);
        }

        /// <summary>
        /// The server tells every client about a tile's load state that is not (yet) in the synced
        /// window entry, e.g. a load in progress.
        /// </summary>
        [Rpc(SendTo.ClientsAndHost)]
        private void UpdateTileState_ClientRpc(NetcodeTileStatus status)
        {
            RaiseTileUpdated(status);
        }

        private void RaiseTileUpdated(NetcodeTileStatus status)
        {
            OnTileUpdated?.Invoke(status);
            TileUpdatedEvent?.Invoke((status, VisibleTileNames.IndexOf(status)));
        }
    }
}
