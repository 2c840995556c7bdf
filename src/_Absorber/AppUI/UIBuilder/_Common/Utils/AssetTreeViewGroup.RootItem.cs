using UnityEngine.UIElements;

namespace _Absorber.AppUI.UIBuilder._Common.Utils
{
    public partial class AssetTreeViewGroup
    {
        /// <summary>
        /// The group's row for the tree: a group item (no toolbox entry) whose children are the
        /// group's entries in toolbox order. The id is the group identifier's hash code.
        /// </summary>
        public TreeViewItemData<AssetTreeViewItem> GetRootItem()
        {
            _items.Sort(_comparer);
            return new TreeViewItemData<AssetTreeViewItem>(_identifier.GetHashCode(),
                new AssetTreeViewItem(_identifier, null), _items);
        }
    }
}
