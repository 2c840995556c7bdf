using _Absorber.Infrastructure.Managers.Map;
using Unity.Netcode;

namespace _Absorber.App.Utility
{
    public partial class VisibleTilesetVisualizer
    {
        /// <summary>
        /// A tile entering the shared window gets a preview pin; a changed entry recolours its pin.
        /// Pins are kept when their tile leaves the window.
        /// </summary>
        private void OnTilesUpdated(NetworkListEvent<TilesetNetworkManager.NetcodeTileStatus> changeEvent)
        {
            switch (changeEvent.Type)
            {
                case NetworkListEvent<TilesetNetworkManager.NetcodeTileStatus>.EventType.Add:
                case NetworkListEvent<TilesetNetworkManager.NetcodeTileStatus>.EventType.Insert:
                    CreatePreviewPin(changeEvent.Value).Forget();
                    break;
                case NetworkListEvent<TilesetNetworkManager.NetcodeTileStatus>.EventType.Value:
                    OnTilesetStatusUpdated(changeEvent.Value);
                    break;
            }
        }
    }
}
