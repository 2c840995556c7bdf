/*
 * Builds a menu out of pooled prefab instances. Top-level entries and groups are kept in one
 * name-keyed dictionary, which is sorted by the comparer when one is set, and the
 * inspector-defined static entries are seeded into it in Awake. CreateContentItem takes an
 * instance from DataPopulatorPools, parents it under the container and wires its toggle handling;
 * removals and failed additions hand the GameObject back to the pools. Each node's RelativeIndex
 * is the running sum of the Size of the nodes before it. Refresh waits one frame and then applies
 * those indexes as transform sibling order, cancelling any refresh still pending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using _Absorber.Core.Comparer;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.Utility.ContentPopulator;
using _Absorber.Infrastructure.Visual.Abstractions;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Sirenix.OdinInspector;
using UnityEngine;
using ContentItem = _Absorber.App.Visual.Abstractions.ContentItem;
using IContentPopulator = _Absorber.App.Visual.Abstractions.IContentPopulator;

namespace _Absorber.App.Components.UI.Menu.Populator
{
    /// <summary>
    /// The negative order runs this Awake before the Awake of default-order scripts, so _baseNodes
    /// exists before their setup code can call into it.
    /// </summary>
    [DefaultExecutionOrder(-100)]
    [AbsLog]
    public class DataPopulator : SerializedMonoBehaviour, IContentPopulator
    {
        [field: SerializeField]
        public bool MultiSelect { get; set; }

        /// <summary>
        /// Sets the key order of _baseNodes and is also passed to every created ContentItem. When
        /// it is null, Awake falls back to an unsorted Dictionary.
        /// </summary>
        [SerializeField]
        private IComparer<string> _comparer = new AlphabeticalComparer();

        [SerializeField]
        public StaticContentItem[] _staticItems;

        [SerializeField]
        protected Transform container;
        
        /// <summary>
        /// Holds only top-level nodes; group children live in each node's ChildItems. Every lookup
        /// by name in this class searches this map alone.
        /// </summary>
        protected IDictionary<string, ContentItem> _baseNodes;
        
        
        private Transform Container => container;

        private bool _refreshQueued;
        private DataPopulatorPools _pools;
        /// <summary>
        /// Owns the token of the refresh in flight, so that a newer Refresh can cancel it.
        /// </summary>
        private CancellationTokenSource _refreshSource;

        private void Awake()
        {
            _pools = new DataPopulatorPools();
            HashSet<string> staticItemNames = new ();
            foreach (var item in _staticItems)
            {
                staticItemNames.Add(item.Name);
            }
            
            // When static items exist, the comparer is wrapped with their names before it orders
            // the keys. A null comparer gives a plain Dictionary with no sorting.
            _baseNodes = _comparer == null
                ? new Dictionary<string, ContentItem>() 
                : new SortedDictionary<string, ContentItem>(staticItemNames.Count > 0 
                    ? new ExcluderComparer(_comparer, staticItemNames)
                    : _comparer);

            // Static items get the current node count as their index and no comparer argument; a
            // duplicate name is logged and skipped by TryAddToBaseNodes.
            foreach (var item in _staticItems)
                TryAddToBaseNodes(item.Name, new ContentItem(item.Name,
                    item.ItemBehavior,
                    null,
                    _baseNodes.Count,
                    item.Identifier));
        }
    
        /// <summary>
        /// Builds a group and its children in one pass. It returns null when the name is taken, the
        /// prefab is missing, or insertion fails.
        /// </summary>
        public virtual ContentItem AddGroup(ContentGroupCreationArguments creationArguments, bool shown)
        {
            if (HasEntry(creationArguments.Name))
            {
                Logger.Warning(this, $"Tried adding group {creationArguments.Name} into content, but group already exists. Skipping creation of item");
                return null;
            }
            
            var group = CreateContentItem(creationArguments, _baseNodes.Count);
            if (group == null)
                return null;
            
            // Text falls back to the group name when no text is given.
            group.ItemBehavior.SetText(creationArguments.Text ?? creationArguments.Name);
            
            if (creationArguments.Image != null)
                group.ItemBehavior.SetImage(creationArguments.Image);
            
            // Children are indexed from 0 in creation order. The counter also advances past
            // children that fail to create, so those indexes are skipped.
            var counter = 0;
            foreach (var item in creationArguments.Items)
            {
                var child = CreateContentItem(item, counter++);
                if (child != null)
                    group.Add(child);
            }

            // A rejected group's own instance goes back to the pool before null is returned.
            if (!TryAddToBaseNodes(group.Name, group))
            {
                _pools.ReturnContentItem(group.ItemBehavior.GameObject);
                return null;
            }
            // These handlers are added after the toggle handler that CreateContentItem already
            // registered for pressable items, so pressing the group also shows or hides its
            // children.
            if (creationArguments.Pressable)
            {
                group.ItemBehavior.RegisterInteraction(creationArguments.OnPressed);
                group.ItemBehavior.RegisterInteraction(state => ChangeGroupState(group, state));
            }


            if (shown)
                group.Show();
            else
                group.Hide();

            // Sets the group's index and shifts every later node's index by the group's resulting
            // size. Its own Show or Hide changes nothing more: Show returns early because the Show
            // above already set IsOn, so the children keep the sibling positions that Show gave
            // them from the index the group had before this call, and Hide repeats the Hide above
            // with the same result. IsToggled below matches shown.
            ChangeGroupState(group, shown);
            group.ItemBehavior.IsToggled = shown;

            return group;
        }

        /// <summary>
        /// The HasEntry check lets a taken name return false without reaching the warning inside
        /// AddGroup.
        /// </summary>
        public bool TryAddGroup(ContentGroupCreationArguments creationArguments, out ContentItem item, bool shown = false)
        {
            if (HasEntry(creationArguments.Name))
            {
                item = null;
                return false;
            }

            item = AddGroup(creationArguments, shown);
            return item != null;
        }

        public bool TryAddToGroup(string groupName, ContentItemCreationArguments creationArguments, out ContentItem result)
        {
            if (!_baseNodes.TryGetValue(groupName, out var group))
            {
                Logger.Warning(this, $"Tried adding {creationArguments} into group {groupName}, but no such group exists");
                result = null;
                return false;
            }
        
            return AddToGroup(group, creationArguments, out result);
        }

        /// <summary>
        /// Searches the top-level nodes one by one and takes the first whose Identifier matches.
        /// </summary>
        public bool TryAddToGroup(ContentItemIdentifier groupId, ContentItemCreationArguments creationArguments, out ContentItem result)
        {
            var group = _baseNodes.Values.FirstOrDefault(x => x.Identifier == groupId);
            if (group == null)
            {
                Logger.Warning(this, $"Tried adding {creationArguments} into group {groupId}, but no such group exists");
                result = null;
                return false;
            }
        
            return AddToGroup(group, creationArguments, out result);
        }

        /// <summary>
        /// The new child is indexed by the group's current child count, so adding to a group with 3
        /// children gives index 3.
        /// </summary>
        private bool AddToGroup(ContentItem group, ContentItemCreationArguments creationArguments, out ContentItem result)
        {
            var child = CreateContentItem(creationArguments, group.ChildItems.Count);
            if (child == null)
            {
                result = null;
                return false;
            }
        
            group.Add(child);
            result = child;
        
            // A shown group's Size changes, so ChangeGroupState shifts the later nodes and
            // schedules the refresh that positions the new child. A hidden group is left as is.
            if (group.IsOn)
                ChangeGroupState(group, group.IsOn);
            return true;
        }
        
        
        /// <summary>
        /// Finds top-level nodes only; a child name returns null.
        /// </summary>
        public ContentItem GetItem(string itemName)
        {
            if (!_baseNodes.TryGetValue(itemName, out var item))
                return null;
            
            return item;
        }


        /// <summary>
        /// Takes the next top-level index. On a duplicate name the instance is pooled again and
        /// result is null.
        /// </summary>
        public virtual bool AddItem(ContentItemCreationArguments creationArguments, out ContentItem result)
        {
            var item = CreateContentItem(creationArguments, _baseNodes.Count);
            if (item == null)
            {
                result = null;
                return false;
            }

            result = item;

            if (!TryAddToBaseNodes(item.Name, item))
            {
                result = null;
                _pools.ReturnContentItem(item.ItemBehavior.GameObject);
                return false;
            }

            Refresh().Forget();
            return true;
        }

        /// <summary>
        /// Returns true whenever the group exists, even if the item was not in it; only a missing
        /// group gives false.
        /// </summary>
        public bool RemoveFromGroup(string groupName, string itemName)
        {
            if (!_baseNodes.TryGetValue(groupName, out var group))
                return false;

            if (group.ChildItems.TryGetValue(itemName, out var item))
            {
                _pools.ReturnContentItem(item.ItemBehavior.GameObject);
                group.Remove(itemName);
            }

            if (group.IsOn)
                ChangeGroupState(group, group.IsOn);
            return true;
        }

        /// <summary>
        /// Pools the children and then the node itself before dropping the key. The remaining nodes
        /// get new indexes in the refresh that follows.
        /// </summary>
        public virtual bool Remove(string itemName)
        {
            if (!_baseNodes.TryGetValue(itemName, out var item))
                return false;

            foreach (var child in item.ChildItems.Values)
            {
                _pools.ReturnContentItem(child.ItemBehavior.GameObject);
            }
            item.ChildItems.Clear();
            _pools.ReturnContentItem(item.ItemBehavior.GameObject);
            
            _baseNodes.Remove(itemName);
            Refresh().Forget();
            return true;
        }

        /// <summary>
        /// False both for unknown names and for names that exist only as children.
        /// </summary>
        public bool IsShown(string itemName)
        {
            return _baseNodes.TryGetValue(itemName, out var item) && item.IsOn;
        }

        public bool HasEntry(string itemName)
        {
            return _baseNodes.ContainsKey(itemName);
        }

        public List<string> GetItemsInGroup(string groupName)
        {
            if (_baseNodes.TryGetValue(groupName, out var group))
                return group.ChildItems.Values.Select(x => x.Name).ToList();

            return null;
        }

        /// <summary>
        /// Does nothing for an unknown name. For a known one, the base SetTogglesState sets the
        /// toggle of every non-null top-level node, not just this one.
        /// </summary>
        public void SetAllItemsToggleState(string itemName, bool state)
        {
            if (_baseNodes.TryGetValue(itemName, out var node))
                SetTogglesState(node, state);
        }

        public void SetItemToggleState(string itemName, bool state)
        {
            if (_baseNodes.TryGetValue(itemName, out var node))
                node.ItemBehavior.IsToggled = state;
        }

        public void SetChildItemToggleState(string groupName, string itemName, bool state)
        {
            if (_baseNodes.TryGetValue(groupName, out var node) && node.ChildItems.TryGetValue(itemName, out var nodeChild))
                nodeChild.ItemBehavior.IsToggled = state;
        }

        public void SetChildItemInteractableState(string groupName, string itemName, bool state)
        {
            if (!_baseNodes.TryGetValue(groupName, out var node))
                return;
            
            if (!node.ChildItems.TryGetValue(itemName, out var nodeChild))
                return;
            
            if (state)
                nodeChild.ItemBehavior.Enable();
            else
                nodeChild.ItemBehavior.Disable();
        }

        public void SetItemInteractableState(string itemName, bool state)
        {
            if (!_baseNodes.TryGetValue(itemName, out var node))
                return;
            
            if (state)
                node.ItemBehavior.Enable();
            else
                node.ItemBehavior.Disable();
        }

        /// <summary>
        /// Cancelling the previous source first means that only the latest call reaches
        /// RefreshView's reordering.
        /// </summary>
        public virtual async UniTask Refresh()
        {
            _refreshSource?.Cancel();
            _refreshSource = new CancellationTokenSource();

            // Cancels the token when this component is destroyed, so a refresh waiting for the
            // next frame stops instead of touching destroyed objects.
            _refreshSource.RegisterRaiseCancelOnDestroy(this);
            await RefreshView(_refreshSource.Token).SuppressCancellationThrow();
        }

        public virtual void MoveUp()
        {
        }

        public virtual void MoveDown()
        {
        }

        /// <summary>
        /// Snapshots the nodes and gives each one the running total of the earlier Sizes; with
        /// Sizes 3 and 1 the nodes get indexes 0 and 3.
        /// </summary>
        public void UpdateRelativeIndexes()
        {
            var counter = 0;
            foreach (var item in _baseNodes.Values.ToList())
            {
                item.RelativeIndex = counter;
                item.UpdateChildIndexes();
                counter += item.Size;
            }

            Refresh().Forget();
        }

        /// <summary>
        /// The item argument is not read; the loop applies the state to all top-level nodes and
        /// skips null values.
        /// </summary>
        protected virtual void SetTogglesState(ContentItem item, bool state)
        {
            foreach (var node in _baseNodes.Values)
            {
                if (node == null)
                    continue;
                node.ItemBehavior.IsToggled = state;
            }
        }

        protected virtual async UniTaskVoid ScrollToIndex(int itemIndex)
        {
        }

        /// <summary>
        /// Passing false keeps the instance's local layout values instead of preserving its world
        /// position, and the local position and rotation are then zeroed.
        /// </summary>
        protected virtual void AddInstanceToGrid(Transform itemTransform)
        {
            itemTransform.SetParent(Container, false);
            itemTransform.SetLocalPositionAndRotation(Vector3.zero, Quaternion.identity);
        }
        
        /// <summary>
        /// Returns every child and node instance to the pools and empties the map. No Refresh is
        /// scheduled, and the pools still hold the deactivated instances.
        /// </summary>
        public virtual void Clear()
        {
            foreach (var item in _baseNodes.Values)
            {
                foreach (var child in item.ChildItems.Values)
                {
                    _pools.ReturnContentItem(child.ItemBehavior.GameObject);
                }
                _pools.ReturnContentItem(item.ItemBehavior.GameObject);
            }
            
            _baseNodes.Clear();
        }

        /// <summary>
        /// Destroys only instances sitting unused in the pools; instances still in the menu stay
        /// alive.
        /// </summary>
        public void DestroyPools()
        {
            _pools.ClearPools();
        }

        protected virtual async UniTask RefreshView(CancellationToken token)
        {
            //since changes may happen in Unity's Update cycle, we need to wait for the next frame to ensure view is refreshed
            await UniTask.NextFrame(token).SuppressCancellationThrow();
            if (token.IsCancellationRequested)
                return;
            
            // Walks the nodes in dictionary order. If a group has Size 3 and two children, it gets
            // sibling 0, its children get 1 and 2, and the next node gets 3.
            var counter = 0;
            foreach (var item in _baseNodes.Values)
            {
                // Each step checks the token, so a newer Refresh can stop this pass part-way and
                // leave the rest to the new one.
                if (token.IsCancellationRequested)
                    return;

                item.RelativeIndex = counter;
                    
                item.ItemBehavior.GameObject.transform.SetSiblingIndex(counter);
                
                if (item.ChildItems.Count > 0)
                {
                    foreach (var (child, i) in item.ChildItems.Values.Select((child, i) => (child, i)))
                    {
                        if (token.IsCancellationRequested)
                            return;
                        
                        // Children sit right after their group, so the offset starts at 1.
                        child.RelativeIndex = counter + i + 1;
                            
                        child.ItemBehavior.GameObject.transform.SetSiblingIndex(child.RelativeIndex);
                    }
                }

                counter += item.Size;
            }
        }

        /// <summary>
        /// Rejects duplicate keys with a warning instead of overwriting the existing node.
        /// </summary>
        protected virtual bool TryAddToBaseNodes(string itemName, ContentItem item)
        {
            if (!_baseNodes.TryAdd(itemName, item))
            {
                Logger.Warning(this, $"Tried adding {itemName} into content, but name already exists as key. Skipping creation of item");
                return false;
            }

            return true;
        }

        /// <summary>
        /// The default index of -1 stands for "append at the top level" and becomes the current
        /// node count.
        /// </summary>
        private ContentItem CreateContentItem(IContentItemCreationArguments creationArguments, int relativeIndex = -1)
        {
            if (creationArguments.Prefab == null)
                return null;
            
            var behaviour = _pools.GetContentItem(creationArguments);

            // Only instances that implement IContentItemBehavior can be used; any other instance
            // gets a warning and null.
            if (behaviour is not IContentItemBehavior buttonBehavior)
            {
                Logger.Warning(this, $"Tried to instantiate {creationArguments.Prefab} but it was not of type {typeof(IContentItemBehavior)}");
                return null;
            }

            buttonBehavior.InitializeBehavior(creationArguments);
        
            // A null name is stored as "Error", and the GameObject gets the same name.
            var item = new ContentItem(creationArguments.Name ?? "Error",
                buttonBehavior,
                null,
                relativeIndex == -1 ? _baseNodes.Count : relativeIndex,
                creationArguments.Identifier,
                _comparer);

            AddInstanceToGrid(item.ItemBehavior.GameObject.transform);
            item.ItemBehavior.GameObject.name = creationArguments.Name ?? "Error";

            if (creationArguments.Pressable)
            {
                buttonBehavior.RegisterInteraction(state =>
                {
                    // With single selection, every top-level toggle is cleared first, so the
                    // pressed item ends up the only one that is on.
                    if (!MultiSelect)
                        SetTogglesState(item, false);
                    
                    buttonBehavior.IsToggled = state;
                });
            }

            // A per-item comparer from the arguments replaces the populator's comparer.
            if (creationArguments.Comparer != null)
                item.Comparer = creationArguments.Comparer;

            return item;
        }

        /// <summary>
        /// Recomputes the indexes after a group's Size changes. If the nodes before it have Sizes 1
        /// and 2, the group gets index 3; if the group then has Size 4, the next node gets 7.
        /// </summary>
        private void ChangeGroupState(ContentItem group, bool shown)
        {
            var counter = 0;
            var nodesList = _baseNodes.Values.ToList();
            int i;

            // Sums the Sizes of the nodes before the group. If the group is not in the map, the
            // loop runs to the end and the group gets the total.
            for (i = 0; i < nodesList.Count; i++)
            {
                var node = nodesList[i];
                
                if (node == group)
                    break;

                counter += node.Size;
            }

            group.RelativeIndex = counter;

            if (shown)
                group.Show();
            else
                group.Hide();

            // Show or Hide has already run, so the group's new Size moves every later node.
            counter += group.Size;
            i++;
        
            for (; i < nodesList.Count; i++)
            {
                var node = nodesList[i];
                
                node.RelativeIndex = counter;
                
                counter += node.Size;
            }

            // The refresh is fire-and-forget and its cancellation is swallowed, so a newer state
            // change can replace it.
            Refresh().SuppressCancellationThrow().Forget();
        }

        private bool ValidateContainerReference(GameObject reference)
        {
            return reference != null;
        }

        /// <summary>
        /// The logger is created on first use, not when the class loads.
        /// </summary>
        static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;
        static Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new(() => ZLog.GetLogger<DataPopulator>());

        /// <summary>
        /// Runs before any scene loads. A logger left over from an earlier play session, when
        /// statics are not reset, is replaced so the next use fetches a fresh one.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if(_loggerLazy.IsValueCreated)
                _loggerLazy = new(() => ZLog.GetLogger<DataPopulator>());
        }
    }
}
