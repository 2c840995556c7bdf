using _Absorber.Infrastructure.Managers.Map;
using Cysharp.Threading.Tasks;
using Unity.Netcode;

namespace _Absorber.App.Components.UI.Menu.Layers
{
    public partial class TilesetsMenu
    {
        /// <summary>
        /// Follows the shared tile list: a new tile gets an entry, a changed one updates its
        /// entry's state and a removed one loses its entry.
        /// </summary>
        private void OnVisibleTilesetsChanged(NetworkListEvent<TilesetNetworkManager.NetcodeTileStatus> changeEvent)
        {
            switch (changeEvent.Type)
            {
                case NetworkListEvent<TilesetNetworkManager.NetcodeTileStatus>.EventType.Add:
                case NetworkListEvent<TilesetNetworkManager.NetcodeTileStatus>.EventType.Insert:
                    CreateEntry(changeEvent.Value).Forget();
                    break;
                case NetworkListEvent<TilesetNetworkManager.NetcodeTileStatus>.EventType.Value:
                    UpdateTilesetEntry(changeEvent.Value).Forget();
                    break;
                case NetworkListEvent<TilesetNetworkManager.NetcodeTileStatus>.EventType.Remove:
                case NetworkListEvent<TilesetNetworkManager.NetcodeTileStatus>.EventType.RemoveAt:
                    RemoveTilesetEntry(changeEvent.Value).Forget();
                    break;
            }
        }
    }
}
