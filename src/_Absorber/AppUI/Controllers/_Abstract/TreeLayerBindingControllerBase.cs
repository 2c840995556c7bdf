/*
 * Drives a UI Toolkit TreeView from root layer bindings that a subclass supplies. OnSerialize must
 * run first to store the root element. Bind then finds the TreeView, rebuilds the roots, registers
 * one root item per binding, installs the row callbacks, initializes every root and rebuilds the
 * view. When a row binds, its traversal path is resolved from the root named first in that path,
 * and the resolved binding is kept in userData so UnbindItem can reach it.
 */
using System.Collections.Generic;
using UnityEngine.UIElements;
using Ulink.Runtime;
using _Absorber.AppUI.Utility;
using _Absorber.AppUI.Utility.Element;

namespace _Absorber.AppUI.Controllers._Abstract
{
    public abstract class TreeLayerBindingControllerBase : IUlinkController
    {
        protected TreeView View;
        private VisualElement _root;
        
        private readonly Dictionary<TreeGuid, TreeLayerBindingBase> _treeRoots = new();
        private readonly List<TreeViewItemData<TreeTraversalTarget>> _rootItems = new();

        public bool RuntimeOnly => false;
        
        
        public void OnSerialize(VisualElement element)
        {
            _root = element;
        }
        protected abstract List<TreeLayerBindingBase> BuildBaseLayer();

        public void Bind()
        {
            View = _root.Q<TreeView>();
            if (View == null)
                throw new MissingVisualElement("No Tree View");
            
            BuildTreeRoots();
            View.SetRootItems(_rootItems);
            View.makeItem = MakeItem;
            View.bindItem = BindItem;
            View.unbindItem = UnbindItem;

            foreach (var rootBinding in _treeRoots.Values)
            {
                rootBinding.Initialize();
            }
            
            View.Rebuild();
        }

        public void Unbind()
        {
            View.makeItem = null;
            View.bindItem = null;
            View.unbindItem = null;
            View.SetRootItems<TreeTraversalTarget>(new List<TreeViewItemData<TreeTraversalTarget>>());
            ClearRoots();
        }
        
        private static VisualElement MakeItem() =>
            new VisualElement().ApplyTreeMakeItemHack();

        private void BindItem(VisualElement item, int index)
        {
            var itemData = View.GetItemDataForIndex<TreeTraversalTarget>(index);

            // The first path entry selects the root, and FindBindingInChildren walks the rest of
            // the path from depth 0. A null result leaves userData null, so UnbindItem skips that
            // row.
            var nextGuid = itemData.traversalQueue[0];

            if (_treeRoots.TryGetValue(nextGuid, out var guid))
            {
                var child = guid.FindBindingInChildren(itemData, 0);
                child?.Bind(item);
                item.userData = child;
            }
            else
                throw new MissingVisualElement("Could not find child!"); 
        }
        
        private void UnbindItem(VisualElement item, int index)
        {
            // Disposed bindings are skipped, so a row unbinding after ClearRoots does not call
            // into a disposed binding.
            if (item.userData is TreeLayerBindingBase { IsDisposed: false } binding)
                binding.Unbind(item);
            
            item.userData = null;
        }

        private void BuildTreeRoots()
        {
            ClearRoots();
            
            var rootStructure = BuildBaseLayer();

            foreach (var binding in rootStructure)
            {
                // Dictionary.Add throws if two bindings share a BindingId.
                _treeRoots.Add(binding.BindingId, binding);
                
                // Each root item uses the binding's guid as its tree id and carries a one-step
                // path holding only that binding's id, with no children passed.
                var data = new TreeTraversalTarget(new[] { binding.BindingId });

                _rootItems.Add(new TreeViewItemData<TreeTraversalTarget>(binding.BindingId.guid, data, null));
            }
        }

        private void ClearRoots()
        {
            foreach (var root in _treeRoots)
            {
                root.Value.Dispose();
            }
            _treeRoots.Clear();
            _rootItems.Clear();
        }
    }   
}
