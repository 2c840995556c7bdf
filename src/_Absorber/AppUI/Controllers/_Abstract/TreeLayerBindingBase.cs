/*
 * Builds a hierarchy of bindings that mirrors the items of a UI Toolkit TreeView. Each binding
 * gets a process-wide unique TreeGuid and a TreeTraversalTarget holding the ids from the root down
 * to itself, which is stored as its tree item's data; FindBindingInChildren walks that path to
 * locate a binding. Children are added to both the internal list and the TreeView, and view
 * rebuilds are deferred and merged into one per frame.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using _Absorber.AppUI.Utility;
using Cysharp.Threading.Tasks;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Controllers._Abstract
{
    /// <summary>
    /// Ids come from a shared counter incremented atomically, so the first constructed value is 1.
    /// A default(TreeGuid) still holds 0, and -1 is skipped if the counter reaches it.
    /// </summary>
    public readonly record struct TreeGuid(int guid)
    {
        static int _guidCounter;
        public TreeGuid() : this(0)
        {
            guid = Interlocked.Increment(ref _guidCounter);

            if (guid == -1)
                guid = Interlocked.Increment(ref _guidCounter);
        }
    }
    
    public readonly record struct TreeTraversalTarget(TreeGuid[] traversalQueue)
    {
        public int Depth => traversalQueue.Length - 1;
        
        /// <summary>
        /// Copies the path and appends the child id, leaving the parent's array unchanged; [R, A]
        /// with child B gives [R, A, B], Depth 2.
        /// </summary>
        public TreeTraversalTarget BuildChildTarget(TreeGuid childGuid)
        {
            var newArray = new TreeGuid[traversalQueue.Length + 1];
            
            for (var i = 0; i < traversalQueue.Length; i++)
            {
                newArray[i] = traversalQueue[i];
            }

            newArray[^1] = childGuid;

            return new TreeTraversalTarget(newArray);
        }
    }

    public abstract class TreeLayerBindingBase : IDisposable
    {
        /// <summary>
        /// Initialized before the constructor body runs, so both constructors can already use the
        /// id.
        /// </summary>
        public TreeGuid BindingId { get; } = new();
        public bool IsDisposed { get; private set; }
        
        protected readonly TreeView View;
        protected readonly TreeTraversalTarget TreeTraversalTarget;
        
        private readonly TreeViewItemData<TreeTraversalTarget> _currentItem;

        private readonly List<TreeLayerBindingBase> _childList = new();
        private bool _refreshing;
        private bool _isInit;
        
        public abstract void Bind(VisualElement target);
        public abstract void Unbind(VisualElement target);

        protected TreeLayerBindingBase(TreeView view, TreeTraversalTarget parentTarget)
        {
            View = view;
            TreeTraversalTarget = parentTarget.BuildChildTarget(BindingId);
            _currentItem = new TreeViewItemData<TreeTraversalTarget>(BindingId.guid, TreeTraversalTarget);
        }
        
        protected TreeLayerBindingBase(TreeView view)
        {
            View = view;
            TreeTraversalTarget = new TreeTraversalTarget{traversalQueue = new[]{BindingId}};
            _currentItem = new TreeViewItemData<TreeTraversalTarget>(BindingId.guid, TreeTraversalTarget);
        }

        public void Initialize()
        {
            IsDisposed = false;
            InitializeInternal();
            
            foreach (var child in _childList)
            {
                child.Initialize();
            }

            _isInit = true;
        }

        /// <summary>
        /// Matches the traversal entry at index depth against this binding's id and, on a match,
        /// recurses into the children with depth + 1 until the path ends. Starting from the root
        /// with depth 0, for [R, C2, G] the root matches R, C1 fails at index 1, C2 matches, and G
        /// at index 2 is returned.
        /// </summary>
        public TreeLayerBindingBase FindBindingInChildren(in TreeTraversalTarget traversal, int depth)
        {
            if (TreeTraversalTarget.Depth < depth)
            {
                return null;
            }

            if (traversal.traversalQueue[depth] != BindingId)
            {
                return null;
            }

            if (traversal.Depth == depth)
            {
                return this;
            }
            
            foreach (var child in _childList)
            {
                var result = child.FindBindingInChildren(in traversal, depth + 1);
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }

        public void RefreshLayerBindingInView()
        {
            var index = View.viewController.GetIndexForId(BindingId.guid);
            View.RefreshItem(index);
        }

        protected virtual void InitializeInternal()
        {
        }

        protected void AddChild(TreeLayerBindingBase child, int childIndex = -1, bool rebuildTree = true)
        {
            _childList.Add(child);

            // A child added before the parent is initialized is initialized later by the parent's
            // own Initialize loop.
            if (_isInit)
            {
                child.Initialize();
            }

            // The rebuild is left to RefreshView, so callers can add many children with
            // rebuildTree false or let consecutive calls merge into one rebuild.
            View.AddItem(child._currentItem, BindingId.guid, childIndex, false);
            
            if (rebuildTree)
                RefreshView().Forget();
        }

        protected void RemoveChild(TreeLayerBindingBase child, bool rebuildTree = true)
        {
            View.TryRemoveItem(child.BindingId.guid, false);
            _childList.Remove(child);
            child.Dispose();

            if (rebuildTree)
                RefreshView().Forget();
        }
        
        bool _isRefreshing;
        /// <summary>
        /// Waits for the next PostLateUpdate; further calls made while waiting return at once, so
        /// many additions in one frame cause a single Rebuild.
        /// </summary>
        private async UniTaskVoid RefreshView()
        {
            if (_isRefreshing)
            {
                return;
            }
            
            _isRefreshing = true;
            await UniTask.Yield(PlayerLoopTiming.PostLateUpdate);
            
            if (IsDisposed)
            {
                return;
            }

            View.Rebuild();
            _isRefreshing = false;
        }

        public virtual void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }
            
            // Children are disposed and removed from the view, but a later Initialize resets
            // IsDisposed and reuses this binding.
            IsDisposed = true;
            foreach (var child in _childList)
            {
                child.Dispose();
                View.TryRemoveItem(child.BindingId.guid, false);
            }
            
            _childList.Clear();
        }
    }
}
