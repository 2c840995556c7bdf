using _Absorber.Infrastructure.Maps.ActiveMap;
using Unity.Collections;
using Unity.Netcode;

namespace _Absorber.Infrastructure.Managers.SaveAndLoad {
public partial class SceneSaveAndLoadManager {
    /// <summary>
    ///     Turns changes of the networked save list into the manager's events: a new file is
    ///     added, a deleted one removed, and a rewritten file (or a cleared list) updates the saves.
    /// </summary>
    private void OnSavesChanged(NetworkDictionaryEvent<FixedString4096Bytes, FixedString512Bytes> changeEvent) {
        switch (changeEvent.Type) {
            case NetworkDictionaryEvent<FixedString4096Bytes, FixedString512Bytes>.EventType.Add:
                SaveAdded?.Invoke(changeEvent.Key.ToString());
                break;
            case NetworkDictionaryEvent<FixedString4096Bytes, FixedString512Bytes>.EventType.Remove:
                SaveRemoved?.Invoke(changeEvent.Key.ToString());
                break;
            default:
                SavesUpdated?.Invoke();
                break;
        }
    }

    /// <summary>
    ///     The server's answer to a save or load request, sent to the client that asked; it ends
    ///     that client's wait for the result.
    /// </summary>
    [Rpc(SendTo.SpecifiedInParams, DeferLocal = false)]
    private void ClientOperationComplete_ClientRPC(SceneSaveResult result, RpcParams param = default) {
        _saveResult?.TrySetResult(result);
    }

    /// <summary>
    ///     Applies the map part of a loaded save on the server: the save becomes the open one and
    ///     the map takes its size, centre and zoom.
    /// </summary>
    [Rpc(SendTo.Server, RequireOwnership = false, DeferLocal = false)]
    private void LoadSceneState_ServerRPC(NetworkSceneSaveState state) {
        _lastSave = state.saveName;
        if (!ActiveMap.IsValidAndLoaded) {
            return;
        }

        ActiveMap.Current.SetDimensions(state.mapSize);
        ActiveMap.Current.SetPosition(state.mapCenter.Longitude, state.mapCenter.Latitude);
        ActiveMap.Current.SetZoomLevel(state.mapZoom);
    }
}
}
