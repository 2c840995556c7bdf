/*
 * Holds one asset tree row as an immutable, value-compared pair of a group identifier and a
 * toolbox entry.
 */
using _Absorber.Infrastructure.AbsorberApp.ToolBox.ToolBoxEntry;
using _Absorber.Infrastructure.Groups;

namespace _Absorber.AppUI.UIBuilder._Common.Utils
{
    public readonly record struct AssetTreeViewItem(GroupIdentifier groupId, ToolBoxEntrySO toolboxItem);
}
