using _Absorber.Infrastructure.Managers.Network.FavoritePlaces;
using _Absorber.Infrastructure.Managers.Network.MapLocatable;
using _Absorber.Infrastructure.MapLocatables.Grouping;
using Unity.Netcode;
using UnityEngine;

namespace Absorber.Player
{
    /// <summary>
    /// AbsorberMain's network objects that the desktop UI's jobs rest on: the tracked-object manager every "go to" and map
    /// move asks to drop its follow target (with its track indicator prefab, whose child follows the surface), and the
    /// session's shared favourite places; the grouping manager's group blueprint.
    /// </summary>
    public static class AbsorberUIClientMain
    {
        public static void Populate()
        {
            var indicator = Engine.CreatePrefab("TrackIndicator");
            AbsorberScenes.Child(indicator, "Marker");
            var tracked = new GameObject("TrackedObjectNetworkManager");
            tracked.SetActive(false);
            tracked.AddComponent<NetworkObject>();
            AbsorberScenes.Set(tracked.AddComponent<TrackedObjectNetworkManager>(), "_trackIndicator", indicator);
            tracked.SetActive(true);
            AbsorberScenes.SceneObject("FavoritePlacesManager", typeof(NetworkObject), typeof(FavoritePlacesManager));
            // The group blueprint the grouping manager builds groups on.
            AbsorberScenes.Set(Object.FindObjectOfType<LocatableGroupingManager>(), "groupBlueprint", AbsorberContent.Group);
        }
    }
}
