using _Absorber.App.Follow;
using _Absorber.Core.Network.Utils;
using UnityEngine;

namespace Absorber.Player
{
    /// <summary>
    /// The player prefab's view camera (006's follow): the user's view, registered under the client that owns the player
    /// object, which renders only while another user follows it.
    /// </summary>
    public static class AbsorberUserView
    {
        public static void AddToPlayer(GameObject playerPrefab)
        {
            var camera = AbsorberScenes.Child(playerPrefab, "ViewCamera").AddComponent<Camera>();
            camera.enabled = false;
            var handler = playerPrefab.AddComponent<UserViewHandler>();
            AbsorberScenes.Set(handler, "userViewCamera", camera);
            AbsorberScenes.Set(handler, "networkObject", playerPrefab.AddComponent<AbsNetworkBehaviour>());
        }
    }
}
