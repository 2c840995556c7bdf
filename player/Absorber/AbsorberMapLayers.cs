using _Absorber.Infrastructure.Managers.Network.Maps.Layers;
using _Absorber.Infrastructure.Maps.Services.Tiles.Elevation;
using _Absorber.Infrastructure.Maps.Services.Tiles.Texture;
using Unity.Netcode;
using UnityEngine;

namespace Absorber.Player
{
    /// <summary>
    /// AbsorberMain's map layers: the shared layer state (network objects, which wake first: the layer managers listen to
    /// them from OnEnable) and the imagery and elevation layer managers, which put the services ServicesLoader registered
    /// onto the world map.
    /// </summary>
    public static class AbsorberMapLayers
    {
        public static void Populate()
        {
            AbsorberScenes.SceneObject("MapLayerState", typeof(NetworkObject), typeof(TextureServicesNetworkManager), typeof(ElevationServicesNetworkManager));
            AbsorberScenes.SceneObject("MapLayers", typeof(TextureServiceManager), typeof(ElevationServiceManager));
        }
    }
}
