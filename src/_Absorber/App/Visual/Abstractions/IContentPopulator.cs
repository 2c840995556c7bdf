using Cysharp.Threading.Tasks;
using _Absorber.Infrastructure.Utility.ContentPopulator;

namespace _Absorber.App.Visual.Abstractions
{
    /// <summary>
    /// A content list that menus fill: groups and items are added and removed by name (or by
    /// the group's identifier), their toggle and interactable states are set by name, and the
    /// view is refreshed after changes.
    /// </summary>
    public interface IContentPopulator
    {
        ContentItem AddGroup(ContentGroupCreationArguments creationArguments, bool shown = false);
        bool AddItem(ContentItemCreationArguments creationArguments, out ContentItem result);
        bool TryAddToGroup(string groupName, ContentItemCreationArguments creationArguments, out ContentItem result);
        bool TryAddToGroup(ContentItemIdentifier groupId, ContentItemCreationArguments creationArguments, out ContentItem result);
        bool RemoveFromGroup(string groupName, string itemName);
        bool Remove(string itemName);

        /// <summary>
        /// Sets the toggle of every entry at the top level; called without a state it switches
        /// them on.
        /// </summary>
        void SetAllItemsToggleState(string itemName, bool state = true);
        void SetItemToggleState(string itemName, bool state);
        void SetChildItemToggleState(string groupName, string itemName, bool state);
        void SetItemInteractableState(string itemName, bool state);
        void SetChildItemInteractableState(string groupName, string itemName, bool state);

        UniTask Refresh();
        void UpdateRelativeIndexes();
    }
}
