using _Absorber.App.Markers.LocationMarker;
using Unity.Netcode;

namespace Absorber.Player
{
    /// <summary>AbsorberMain's location marker manager (006): the server keeps the marker layers in the cache folder's
    /// LocationsData.json and shares the markers with text.</summary>
    internal static class AbsorberLocationMarkers
    {
        public static void AddToMain() => AbsorberScenes.SceneObject("LocationMarkerManager", typeof(NetworkObject), typeof(LocationMarkerManager));
    }
}
