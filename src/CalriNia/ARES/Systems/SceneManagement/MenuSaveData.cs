/*
 * Defines the saved state of menus. MenuNameItem and MenuTransformItem are the child items, and
 * SaveMenuDataItem pairs a menu's name with its transform. SaveMenuDataCollection keeps at most
 * one entry per menu name, because adding under an existing name replaces the old entry.
 * SaveMenuItem separately wraps a dictionary from main-menu ids to transforms as a single value.
 */
using System;
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.Transforms;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class MenuNameItem : StringItem
    {
        [NonSerialized]
        public new const MenuItemIds ItemType = MenuItemIds.MainMenuName;

        protected override ValueType Type => MenuItemIds.MainMenuName;

        public override string Name
        {
            get => Value;
            set => Value = value;
        }

        public MenuNameItem(string name) : base(name)
        {
        }
    }

    public class MenuTransformItem : TransformInfoItem
    {
        [NonSerialized]
        public new const MenuItemIds ItemType = MenuItemIds.TransformInfo;

        protected override ValueType Type => MenuItemIds.TransformInfo;

        public new TransformInfo Transform
        {
            get => Value;
            set => Value = value;
        }

        public MenuTransformItem(TransformInfo root) : base(root)
        {
        }
    }

    public class SaveMenuDataCollection : BaseSerializableItem
    {
        [NonSerialized]
        public new const AresSpaceItemId ItemType = AresSpaceItemId.MenuCollection;

        public override bool IsItemCollection => true;
        protected override ValueType Type => AresSpaceItemId.MenuCollection;

        /// <summary>
        /// SavedMenus and SceneItems both expose the same underlying list, so changes through
        /// either one are seen by the other.
        /// </summary>
        public List<SaveMenuDataItem> SavedMenus => _savedMenus;
        public List<SaveMenuDataItem> SceneItems => _savedMenus;

        private readonly List<SaveMenuDataItem> _savedMenus = new List<SaveMenuDataItem>();

        public SaveMenuDataCollection()
        {
        }

        public SaveMenuDataCollection(TransformInfo changedTransform, string openMenu)
        {
            AddTransformData(changedTransform, openMenu);
        }

        /// <summary>
        /// Looks for an entry whose MainMenuName child item equals menuName. It removes that entry
        /// and appends a fresh one, so an updated menu moves to the end of the list. For example,
        /// with entries A, B, C, updating A gives B, C, A.
        /// </summary>
        public void AddTransformData(TransformInfo itemTransform, string menuName)
        {
            foreach (SaveMenuDataItem menuData in _savedMenus)
            {
                if (menuData.TryGetItemById(MenuItemIds.MainMenuName, out BaseSerializableItem result)
                    && ((MenuNameItem) result).Name == menuName)
                {
                    // The method returns right after modifying the list. Continuing the foreach
                    // over a modified List throws InvalidOperationException.
                    _savedMenus.Remove(menuData);
                    _savedMenus.Add(new SaveMenuDataItem(itemTransform, menuName));

                    return;
                }
            }

            _savedMenus.Add(new SaveMenuDataItem(itemTransform, menuName));
        }

        /// <summary>
        /// ConvertAll returns a new list, so changing the result does not change the collection;
        /// the items themselves are shared.
        /// </summary>
        public override List<BaseSerializableItem> GetSceneItems()
        {
            return SceneItems.ConvertAll(elem => elem as BaseSerializableItem);
        }
    }

    public class SaveMenuDataItem : BaseSerializableItem
    {
        public TransformInfo TransformInfo { get; set; }
        public string MenuIdString { get; set; }

        public SaveMenuDataItem()
        {
        }

        /// <summary>
        /// Stores the transform and menu name both as properties and as child items. The child
        /// items are what AddTransformData searches through TryGetItemById.
        /// </summary>
        public SaveMenuDataItem(TransformInfo transformInfo, string menuIdString)
        {
            TransformInfo = transformInfo;
            MenuIdString   = menuIdString;

            AddItem(new MenuTransformItem(TransformInfo));
            AddItem(new MenuNameItem(MenuIdString));
        }
    }

    public class SaveMenuItem : AtomicItem<Dictionary<MainMenuItemId, TransformInfo>>
    {
        public override Dictionary<MainMenuItemId, TransformInfo> Value
        {
            get => ItemValue;
            set => ItemValue = value;
        }
        public SaveMenuItem(Dictionary<MainMenuItemId, TransformInfo> value) : base(value)
        {
        }
    }
}
