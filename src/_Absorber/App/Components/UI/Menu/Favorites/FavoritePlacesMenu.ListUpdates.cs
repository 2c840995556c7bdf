using _Absorber.Core.Network.Primatives;
using Unity.Netcode;

namespace _Absorber.App.Components.UI.Menu.Favorites
{
    public partial class FavoritePlacesMenu
    {
        /// <summary>
        /// Keeps the cards in step with the shared favourites: an added place gets a card, a
        /// removed one loses it and a changed one has its card rebuilt.
        /// </summary>
        private void OnSharedLocationUpdated(NetworkListEvent<NamedLocation> changeEvent)
        {
            switch (changeEvent.Type)
            {
                case NetworkListEvent<NamedLocation>.EventType.Add:
                case NetworkListEvent<NamedLocation>.EventType.Insert:
                    CreateCard(changeEvent.Value);
                    break;
                case NetworkListEvent<NamedLocation>.EventType.Remove:
                case NetworkListEvent<NamedLocation>.EventType.RemoveAt:
                    RemoveCard(changeEvent.Value);
                    break;
                case NetworkListEvent<NamedLocation>.EventType.Value:
                    RemoveCard(changeEvent.PreviousValue);
                    CreateCard(changeEvent.Value);
                    break;
            }
        }
    }
}
