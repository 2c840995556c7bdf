using Unity.Netcode;

namespace _Absorber.Infrastructure.Managers.Network.MapLocatable
{
    public partial class MapLocatableValuesNetworkManager
    {
        #region Value RPCs

        // A local change of the selected locatable's cached value goes to the server, which
        // writes the shared network variable; every peer then applies it in UpdateLocatableValue.

        [Rpc(SendTo.Server, RequireOwnership = false)]
        private void UpdateUnifiedVideoState_Rpc(UnifiedVideoState value)
        {
            _unifiedVideoState.Value = value;
        }

        [Rpc(SendTo.Server, RequireOwnership = false)]
        private void UpdatePOVScreenRotation_Rpc(PovScreenRotation value)
        {
            _selectedPovScreenRotation.Value = value;
        }

        [Rpc(SendTo.Server, RequireOwnership = false)]
        private void UpdateVideoWindowState_Rpc(VideoWindowState value)
        {
            _videoWindowState.Value = value;
        }

        [Rpc(SendTo.Server, RequireOwnership = false)]
        private void UpdateMenuShown_Rpc(ContextMenuState value)
        {
            _contextMenuOpen.Value = value;
        }

        #endregion
    }
}
