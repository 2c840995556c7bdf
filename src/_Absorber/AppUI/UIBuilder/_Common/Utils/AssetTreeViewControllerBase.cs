/*
 * Fills a UI Toolkit TreeView with toolbox entries grouped by group identifier. OnSerialize must
 * run first to find the TreeView. Bind then sets the row callbacks and starts an async load that
 * waits for ContentManager and loads every group's entries in parallel. It sorts the groups by
 * identifier and sets them as the tree's root items. Unbind cancels a running load and clears the
 * callbacks, and subclasses create and fill the rows through MakeItem and BindItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using _Absorber.AppUI.Utility;
using _Absorber.Infrastructure.AbsorberApp.ToolBox;
using _Absorber.Infrastructure.AbsorberApp.ToolBox.ToolBoxEntry;
using _Absorber.Infrastructure.AbsorberApp.ToolBox.ToolBoxProvider;
using _Absorber.Infrastructure.Groups;
using _Absorber.Infrastructure.Managers.Addressable;
using Cysharp.Threading.Tasks;
using Ulink.Runtime;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.UIBuilder._Common.Utils
{
    public partial class AssetTreeViewGroup
    {
        private readonly GroupIdentifier _identifier;
        private readonly List<TreeViewItemData<AssetTreeViewItem>> _items;

        public GroupIdentifier Identifier => _identifier;
        private readonly TreeComparer _comparer = new();

        public AssetTreeViewGroup(GroupIdentifier groupIdentifier)
        {
            _identifier = groupIdentifier;
            _items = new List<TreeViewItemData<AssetTreeViewItem>>();
        }

        public void AddAsset(ToolBoxEntrySO item)
        {
            // An entry without a blueprint gets a new random GUID on every add, and the tree item
            // id is the hash code of the identifier, not an index.
            BlueprintIdentifier ent = item.GetBlueprint()?.BlueprintIdentifier ?? new BlueprintIdentifier(Guid.NewGuid());
            _items.Add(new TreeViewItemData<AssetTreeViewItem>(ent.GetHashCode(),
                       new AssetTreeViewItem(_identifier, item)));
        }

        public void AddAssetRange(IEnumerable<ToolBoxEntrySO> items)
        {
            foreach (ToolBoxEntrySO item in items)
                AddAsset(item);
        }
            
        /// <summary>
        /// Shared by every TreeComparer for the case where both items are non-null.
        /// </summary>
        private static readonly ToolBoxEntryComparer Comparer = new();

        private class TreeComparer : IComparer<TreeViewItemData<AssetTreeViewItem>>
        {
            /// <summary>
            /// A null toolboxItem on the left sorts first, and otherwise a null on the right sorts
            /// after; only two non-null items reach ToolBoxEntryComparer.
            /// </summary>
            public int Compare(TreeViewItemData<AssetTreeViewItem> x, TreeViewItemData<AssetTreeViewItem> y)
            {
                if (x.data.toolboxItem == null)
                    return -1;

                if (y.data.toolboxItem == null)
                    return 1;

                return Comparer.Compare(x.data.toolboxItem, y.data.toolboxItem);
            }
        }
    }

    public abstract class AssetTreeViewControllerBase : IUlinkController
    {
        #region Properties

        public bool IsLoaded { get; private set; }
        public bool RuntimeOnly { get; }

        #endregion

        #region Fields

        protected TreeView View;
        /// <summary>
        /// Its token goes to BuildGroups and from there to every group and item load.
        /// </summary>
        private CancellationTokenSource _cts = new CancellationTokenSource();

        #endregion
        
        #region Functions

        public virtual void OnSerialize(VisualElement element)
        {
            // Throws MissingVisualElement when the element holds no TreeView, so the later methods
            // use View without null checks.
            View = element.Q<TreeView>() ?? throw new MissingVisualElement(typeof(TreeView));
        }

        public virtual void Bind()
        {
            // The callbacks are in place before BuildGroups can call SetRootItems and Rebuild.
            View.makeItem     = MakeItem;
            View.bindItem     = BindItemInternal;
            // The load runs fire-and-forget, so Bind returns before any items exist.
            BuildGroups(_cts.Token).Forget();
        }

        public virtual void Unbind()
        {
            // Cancels any load still running; a fresh token source is created so binding again
            // after Unbind starts a new load.
            _cts.Cancel();
            _cts = new CancellationTokenSource();
            
            IsLoaded = false;
            View.makeItem = null;
            View.bindItem = null;
        }

        private async UniTaskVoid BuildGroups(CancellationToken token)
        {
            try
            {
                await UniTask.WaitUntil(()=> ContentManager.IsInitialized, cancellationToken: token);
                if (token.IsCancellationRequested) return;
                
                // Starts one BuildGroup per ToolBoxBlueprints entry and awaits them all. The
                // results follow the dictionary's enumeration order, which is why they are sorted
                // next.
                var results = await UniTask.WhenAll(ContentManager.ToolBoxBlueprints.Select((kvp) =>
                                                                                                 BuildGroup(kvp.Key,
                                                                                                      kvp.Value,
                                                                                                      token)))
                                           .AttachExternalCancellation(token);
                if (token.IsCancellationRequested) return;

                List<AssetTreeViewGroup> sorted = results.ToList();
                // Sorting by GroupIdentifierComparer makes the tree order independent of the order
                // of the dictionary.
                sorted.Sort(_comparer);

                
                var items = sorted.Select(result => result.GetRootItem()).ToList();
                View.SetRootItems(items);
                View.Rebuild();
            }
            finally
            {
                // Runs on success, cancellation and exceptions alike, so IsLoaded becomes true
                // however the load ends.
                IsLoaded = true;
            }
        }

            
        /// <summary>
        /// Static, so all controllers share it. It compares only the groups' identifiers.
        /// </summary>
        private static readonly TreeGroupComparer _comparer = new();

        private class TreeGroupComparer : IComparer<AssetTreeViewGroup>
        {
            private static readonly GroupIdentifierComparer Comparer = new();

            public int Compare(AssetTreeViewGroup x, AssetTreeViewGroup y) => Comparer.Compare(x.Identifier, y.Identifier);
        }

        /// <summary>
        /// Loads one group's entries concurrently into a single AssetTreeViewGroup. Each entry is
        /// added as its own load completes, so the group's item order follows completion order, not
        /// the order of the set.
        /// </summary>
        private async UniTask<AssetTreeViewGroup> BuildGroup(GroupIdentifier identifier, HashSet<ToolBoxEntryIdentifier> identifiers, CancellationToken token)
        {
            AssetTreeViewGroup treeGroup = new AssetTreeViewGroup(identifier);

            await UniTask.WhenAll(identifiers.Select((id) => BuildItem(treeGroup, id, token))).AttachExternalCancellation(token);
            return treeGroup;
        }

        private static async UniTask BuildItem(AssetTreeViewGroup treeGroup, ToolBoxEntryIdentifier id, CancellationToken token)
        {
            ToolBoxEntrySO item = await ToolBoxEntryProvider.GetToolBoxEntry(id).AttachExternalCancellation(token);
            // An entry the provider returns as null is skipped, and an entry that arrives after
            // cancellation is not added.
            if (token.IsCancellationRequested || item == null) return;

            treeGroup.AddAsset(item);
        }

        private void BindItemInternal(VisualElement visualElement, int index)
        {
            // The TreeView supplies a row index; the item data stored under that index is what the
            // subclass's BindItem receives.
            AssetTreeViewItem item = View.GetItemDataForIndex<AssetTreeViewItem>(index);
            BindItem(visualElement, item);
        }
        
        /// <summary>
        /// Fills a row made by MakeItem with the given item's data.
        /// </summary>
        protected abstract void BindItem(VisualElement visualElement, AssetTreeViewItem item);
        protected abstract VisualElement MakeItem();

        #endregion
    }
}
