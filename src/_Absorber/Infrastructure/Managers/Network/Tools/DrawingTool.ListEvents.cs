using _Absorber.Infrastructure.Managers.Network.MapLocatable;
using Unity.Netcode;

namespace _Absorber.Infrastructure.Managers.Network.Tools
{
    public abstract partial class DrawingTool
    {
        /// <summary>
        /// The server keeps one entry per drawing client. Each peer picks out the entries of its
        /// own client id: an added entry becomes the drawing it paints into, a removed one
        /// (or a cleared list) ends it.
        /// </summary>
        private void ClientDrawingList_OnListChanged(NetworkListEvent<NetworkDrawingContainer> changeEvent)
        {
            if (NetworkManager == null) return;

            switch (changeEvent.Type)
            {
                case NetworkListEvent<NetworkDrawingContainer>.EventType.Add:
                case NetworkListEvent<NetworkDrawingContainer>.EventType.Insert:
                case NetworkListEvent<NetworkDrawingContainer>.EventType.Value:
                    if (changeEvent.Value.clientId != NetworkManager.LocalClientId) return;
                    if (changeEvent.Value.networkObject.TryGet(out NetworkObject networkObject))
                    {
                        _currentDrawnObject = networkObject.GetComponentInChildren<DrawnObject>();
                    }
                    break;
                case NetworkListEvent<NetworkDrawingContainer>.EventType.Remove:
                case NetworkListEvent<NetworkDrawingContainer>.EventType.RemoveAt:
                    if (changeEvent.Value.clientId != NetworkManager.LocalClientId) return;
                    _currentDrawnObject = null;
                    break;
                case NetworkListEvent<NetworkDrawingContainer>.EventType.Clear:
                    _currentDrawnObject = null;
                    break;
            }
        }
    }
}
