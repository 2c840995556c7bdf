using System.Linq;
using _Absorber.Core.Network.Primatives;
using Unity.Netcode;

namespace _Absorber.AppUI.Controllers.TreeLayerBindings.FavoritesBindings;

public partial class FavoritesLayerBinding
{
    /// <summary>
    /// Follows the shared favourites list: added places get a row, removed places lose theirs, a
    /// changed place updates its row, and a cleared list empties the folder.
    /// </summary>
    private void OnFavoritesUpdated(NetworkListEvent<NamedLocation> changeEvent)
    {
        switch (changeEvent.Type)
        {
            case NetworkListEvent<NamedLocation>.EventType.Add:
            case NetworkListEvent<NamedLocation>.EventType.Insert:
                AddFavorite(changeEvent.Value);
                break;
            case NetworkListEvent<NamedLocation>.EventType.Remove:
            case NetworkListEvent<NamedLocation>.EventType.RemoveAt:
                RemoveFavorite(changeEvent.Value);
                break;
            case NetworkListEvent<NamedLocation>.EventType.Value:
                UpdateFavorite(changeEvent.Value);
                break;
            case NetworkListEvent<NamedLocation>.EventType.Clear:
                foreach (var location in _childLookup.Keys.ToList())
                {
                    RemoveFavorite(location);
                }
                break;
        }
    }
}
