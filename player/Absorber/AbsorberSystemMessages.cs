using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Infrastructure.Managers.SystemMessage;
using Unity.Netcode;

namespace Absorber.Player
{
    /// <summary>
    /// AbsorberMain's shared UI events (the toggles and one-off events every peer raises: tilesets loading, the comms
    /// failure, ...) and the server's relay of the simulator's system messages (simulation state, munition detonations) with
    /// the heartbeat it sends the simulator.
    /// </summary>
    internal static class AbsorberSystemMessages
    {
        public static void Populate()
        {
            AbsorberScenes.SceneObject("AbsorberUINetworkEventRPC", typeof(NetworkObject), typeof(AbsorberUINetworkEventRPC));
            AbsorberScenes.SceneObject("MunitionDetonationMessagingSystem", typeof(NetworkObject), typeof(MunitionDetonationMessagingSystem));
            AbsorberScenes.SceneObject("SystemMessageManager", typeof(SystemMessageManager));
        }
    }
}
