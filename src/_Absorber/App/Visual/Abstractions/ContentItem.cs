/*
 * Models a tree of list entries, each tied to a Unity GameObject, and keeps the children's sibling
 * order in the scene hierarchy in step with the tree. A parent places each child at its own
 * RelativeIndex plus the child's RelativeIndex, through Show, or through Add and Remove while it
 * is on, and deactivates the children in Hide. Children are keyed by Name in a plain Dictionary,
 * or in a SortedDictionary when a comparer is given. The logger is a lazy static that is replaced
 * at subsystem registration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.Visual.Abstractions;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
using ZLogger;

namespace _Absorber.App.Visual.Abstractions
{
    /// <summary>
    /// Base class for groupings & single items on a list based content.
    /// </summary>
    [AbsLog]
    public class ContentItem
    {
        #region Static Fields

        static private int count = 0;

        #endregion Static Fields

        #region Private Fields

        /// <summary>
        /// Created on first use, and swapped for a fresh Lazy by OnRuntimeInitializeOnLoadMethod.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<ContentItem>());

        /// <summary>
        /// If true, a child item can change relative index. If false, He stays at his relative index
        /// - unless when it gets deleted. He then "fills the void"
        /// </summary>
        private bool _mutableChildOrder = true;

        #endregion Private Fields

        #region Public Constructors

        public ContentItem(string name, IContentItemBehavior behavior, List<ContentItem> childItems, int relativeIndex, _Absorber.Infrastructure.Utility.ContentPopulator.ContentItemIdentifier identifier, IComparer<string>? comparer = null)
        {
            Name = name;
            ItemBehavior = behavior;
            RelativeIndex = relativeIndex;
            // The item takes its own sibling position before any children are added.
            ItemBehavior.GameObject.transform.SetSiblingIndex(RelativeIndex);
            ItemBehavior.GameObject.name = Name;
            Identifier = identifier;
            Comparer = comparer;
            // With a comparer, the sorted key order is the order UpdateChildIndexes uses to number
            // the children.
            if (Comparer == null)
                ChildItems = new Dictionary<string, ContentItem>();
            else
                ChildItems = new SortedDictionary<string, ContentItem>(comparer);

            // A null list leaves the item without children. Otherwise each child goes through Add,
            // so a child whose name is already present has its GameObject destroyed. The new item
            // is off, so its children stay inactive.
            if (childItems == null) return;

            foreach (var childItem in childItems)
                Add(childItem);
        }

        #endregion Public Constructors

        #region Public Properties

        public IComparer<string>? Comparer { get; set; }

        public _Absorber.Infrastructure.Utility.ContentPopulator.ContentItemIdentifier Identifier { get; }

        /// <summary>
        /// Holds the child games objects at the size at which they are saved on this item when off.
        /// </summary>
        public IDictionary<string, ContentItem> ChildItems { get; }

        public IContentItemBehavior ItemBehavior { get; set; }

        public bool IsOn { get; private set; }

        public string Name { get; }

        /// <summary>
        /// Relative position offset in this group from the parent object.
        /// 0 <= baseContainer, 1 <= firstChild... N <= lastChild
        /// </summary>
        public int RelativeIndex { get; set; }

        /// <summary>
        /// Relative size just whose content is visible without the children it self.
        /// </summary>
        public int Size => IsOn ? 1 + ChildItems.Count : 1;

        #endregion Public Properties

        #region Private Properties

        private static ILogger Logger => _loggerLazy.Value;

        #endregion Private Properties

        #region Public Methods

        /// <summary>
        /// Only the direct children's GameObjects are deactivated. Their own IsOn flags and their
        /// children are not touched. With mutable order, each child is also moved to the end of the
        /// sibling list.
        /// </summary>
        public void Hide()
        {
            foreach (var item in ChildItems)
            {
                item.Value.ItemBehavior.GameObject.SetActive(false);
                if (_mutableChildOrder)
                    item.Value.ItemBehavior.GameObject.transform.SetAsLastSibling();
            }
            IsOn = false;
        }

        /// <summary>
        /// Returns early when already on. Each child is placed at the parent's index plus its own:
        /// a parent at 4 with a child at RelativeIndex 2 puts that child at sibling index 6. The
        /// children's own Show is not called here.
        /// </summary>
        public void Show()
        {
            if (IsOn) return;

            foreach (var item in ChildItems)
            {
                if (_mutableChildOrder)
                    item.Value.ItemBehavior.GameObject.transform.SetSiblingIndex(RelativeIndex + item.Value.RelativeIndex);
                item.Value.ItemBehavior.GameObject.SetActive(true);
            }
            IsOn = true;
        }

        public void SetMutableChildOrder(bool value)
        {
            _mutableChildOrder = value;
        }

        /// <summary>
        /// A new child's RelativeIndex is the new child count, so the first child gets 1 and index
        /// 0 stays with the parent. With a SortedDictionary this can differ from the sorted
        /// position until UpdateChildIndexes runs. For a duplicate name, the existing child is kept
        /// and the passed item's GameObject is destroyed.
        /// </summary>
        public void Add(ContentItem item)
        {
            if (ChildItems.TryAdd(item.Name, item))
            {
                item.RelativeIndex = ChildItems.Count;
                item.ItemBehavior.GameObject.SetActive(false);
            }
            else
            {
                Logger.ZLogWarning($"Tried adding {item.Name} to group {Name} again");
                UnityEngine.Object.Destroy(item.ItemBehavior.GameObject);
            }
            // While the parent is on, the item is shown and placed in the group. Otherwise it is
            // kept inactive.
            if (IsOn)
                SetItemInGroup(item);
            else
                item.ItemBehavior.GameObject.SetActive(false);
        }

        /// <summary>
        /// The removed child's GameObject is neither destroyed nor deactivated. Only while the
        /// parent is on are the remaining children renumbered and repositioned. When it is off,
        /// their indexes stay as they were.
        /// </summary>
        public bool Remove(string itemName)
        {
            if (ChildItems.Remove(itemName))
            {
                if (IsOn)
                {
                    UpdateChildIndexes();

                    foreach (var item in ChildItems.Values)
                        SetItemInGroup(item);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Finds the first child whose Identifier is equal by ==, then removes the key at the same
        /// enumeration position. Keys and Values of both dictionary types enumerate in matching
        /// order. Unlike the name overload, this one does not renumber or reposition the remaining
        /// children.
        /// </summary>
        public bool Remove(_Absorber.Infrastructure.Utility.ContentPopulator.ContentItemIdentifier itemId)
        {
            int childItemIndex = -1;
            for (int i = 0; i < ChildItems.Count; i++)
            {
                if (itemId == ChildItems.Values.ElementAt(i).Identifier)
                {
                    childItemIndex = i;
                    break;
                }
            }

            if (childItemIndex == -1)
            {
                return false;
            }
            else
            {
                var keyForRemoval = ChildItems.Keys.ElementAt(childItemIndex);
                if (keyForRemoval is null) return false;
                return ChildItems.Remove(keyForRemoval);
            }
        }

        /// <summary>
        /// Numbers the children from 1 in enumeration order: three children get 1, 2 and 3, with 0
        /// left for the parent itself.
        /// </summary>
        public void UpdateChildIndexes()
        {
            var index = 1;
            foreach (var item in ChildItems.Values)
            {
                item.RelativeIndex = index;
                index++;
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// The child's Show runs first so its own children are placed. The child is then set at the
        /// parent's index plus its RelativeIndex and activated.
        /// </summary>
        private void SetItemInGroup(ContentItem item)
        {
            item.Show();
            item.ItemBehavior.GameObject.transform.SetSiblingIndex(RelativeIndex + item.RelativeIndex);
            item.ItemBehavior.GameObject.SetActive(true);
        }

        #endregion Private Methods

        /// <summary>
        /// SubsystemRegistration runs at the start of play, before scenes load. A logger created in
        /// an earlier play session, with static state carried over, is discarded so a new one is
        /// made.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<ContentItem>());
        }
    }
}
