using _Absorber.Infrastructure.Managers.Map;
using Unity.Netcode;

namespace _Absorber.AppUI.Controllers.TreeLayerBindings.TilesetBindings
{
    public partial class TilesetLayerBinding
    {
        /// <summary>
        /// Keeps the rows in step with the manager's visible tileset list, index for index: a new
        /// tileset gets a row at its index, a removed one loses its row, a changed status updates
        /// its row, and a cleared list removes every row.
        /// </summary>
        private void OnTilesetListUpdated(NetworkListEvent<TilesetNetworkManager.NetcodeTileStatus> changeEvent)
        {
            switch (changeEvent.Type)
            {
                case NetworkListEvent<TilesetNetworkManager.NetcodeTileStatus>.EventType.Add:
                case NetworkListEvent<TilesetNetworkManager.NetcodeTileStatus>.EventType.Insert:
                {
                    var binding = new TilesetLayerItemBinding(View, TreeTraversalTarget, changeEvent.Value);
                    _backingList.Insert(changeEvent.Index, binding);
                    AddTileset(binding, changeEvent.Index);
                    break;
                }
                case NetworkListEvent<TilesetNetworkManager.NetcodeTileStatus>.EventType.Remove:
                case NetworkListEvent<TilesetNetworkManager.NetcodeTileStatus>.EventType.RemoveAt:
                {
                    if (changeEvent.Index < 0 || changeEvent.Index >= _backingList.Count) return;
                    var binding = _backingList[changeEvent.Index];
                    _backingList.RemoveAt(changeEvent.Index);
                    RemoveChild(binding);
                    binding.Dispose();
                    break;
                }
                case NetworkListEvent<TilesetNetworkManager.NetcodeTileStatus>.EventType.Value:
                    if (changeEvent.Index < 0 || changeEvent.Index >= _backingList.Count) return;
                    _backingList[changeEvent.Index].UpdateTileStatus(changeEvent.Value);
                    break;
                case NetworkListEvent<TilesetNetworkManager.NetcodeTileStatus>.EventType.Clear:
                    foreach (var binding in _backingList)
                    {
                        RemoveChild(binding);
                        binding.Dispose();
                    }
                    _backingList.Clear();
                    break;
            }
        }
    }
}
