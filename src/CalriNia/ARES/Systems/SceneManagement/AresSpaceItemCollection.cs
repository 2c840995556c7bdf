/*
 * Holds the saved state of one space, and a container gathering such spaces. A space item is a
 * keyed set of child items (name, transform, models, measurements, menus) looked up by
 * AresSpaceItemId through the base class. The constructor fills name, models and transform from a
 * SpaceItemDescription. Models, measurements and menus are later added by methods that create
 * their collection on first use. The Has… methods check without throwing, while the Get… methods
 * cast directly and expect the collection to exist.
 */
using System;
using System.Collections.Generic;
using CalriNia.ARES.Systems.ContentCreation.Measurement;
using CalriNia.ARES.Systems.MultimediaTool;
using CalriNia.VeldeLin.Definitions.Transforms;
using UnityEngine;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class AresSpaceItem : BaseSerializableItem
    {
        public SpaceItemDescription ItemDescription;
        public AresSpaceItem()
        {
        }

        /// <summary>
        /// Name is added only when non-empty, but the model collection and transform item are added
        /// in every case, even for an empty model list.
        /// </summary>
        public AresSpaceItem(SpaceItemDescription itemDescr)
        {
            ItemDescription = itemDescr;

            var nameValue = ItemDescription.Name;
            if (!string.IsNullOrEmpty(nameValue))
            {
                UpdateSpaceName(nameValue);
            }

            var models = ItemDescription.ModelData;
            AddItem(new ModelDataCollection(models));

            var dataItemToAdd = ItemDescription.SpaceTransform;
            AddItem(new SpaceTransformItem(dataItemToAdd));
        }

        private void UpdateSpaceName(string name)
        {
            Name = name;
            AddItem(new SpaceNameItem(Name));
        }

        /// <summary>
        /// A missing transform item counts as valid; only a zero local scale or an inactive
        /// transform makes the space invalid.
        /// </summary>
        public bool IsValid()
        {
            var spaceTransformItem = GetItemById(AresSpaceItemId.TransformInfo) as SpaceTransformItem;

            if (spaceTransformItem != null && spaceTransformItem.Transform.LocalScale == Vector3.zero)
                return false;

            if (spaceTransformItem != null && spaceTransformItem.Transform.IsActive == false)
                return false;

            return true;
        }

        /// <summary>
        /// Each step returns false instead of throwing: no item under the id, another item type
        /// under it, a null list, or an empty one.
        /// </summary>
        public bool HasModelItems()
        {
            if (!TryGetItemById(AresSpaceItemId.ModelCollection, out var item))
                return false;
            if (!(item is ModelDataCollection modelDataCollection))
                return false;
            var sceneItems = modelDataCollection.SceneItems;
            if (sceneItems == null)
                return false;
            return sceneItems.Count > 0;
        }

        public bool HasMeasurementItems()
        {
            if (!TryGetItemById(AresSpaceItemId.MeasurementCollection, out var item))
                return false;
            if (!(item is MeasurementItemCollection itemCollection))
                return false;
            var sceneItems = itemCollection.SceneItems;
            if (sceneItems == null)
                return false;
            return sceneItems.Count > 0;
        }

        /// <summary>
        /// Returns null when no menu collection exists; the hard cast throws if another item type
        /// is stored under that id.
        /// </summary>
        private SaveMenuDataCollection GetMenuCollection()
        {
            if (!TryGetItemById(AresSpaceItemId.MenuCollection, out var item))
                return null;
            return (SaveMenuDataCollection)item;
        }

        /// <summary>
        /// With no menu collection the caller gets a new empty list; otherwise it gets the
        /// collection's SceneItems as returned, with no copy made here.
        /// </summary>
        public List<SaveMenuDataItem> GetMenuItems()
        {
            var resultItems = new List<SaveMenuDataItem>();

            var menuCollection = GetMenuCollection();
            if (menuCollection == null)
                return resultItems;

            resultItems = menuCollection.SceneItems;
            return resultItems;
        }

        public bool HasMenuItems()
        {
            var menuCollection = GetMenuCollection();
            if (menuCollection == null)
                return false;
            var sceneItems = menuCollection.SceneItems;
            if (sceneItems == null)
                return false;
            return sceneItems.Count > 0;
        }

        /// <summary>
        /// Casts without checking, so it relies on the model collection being present; the
        /// description constructor always adds one, the parameterless one does not.
        /// </summary>
        public ModelDataCollection GetModelCollection()
        {
            return (ModelDataCollection)GetItemById(AresSpaceItemId.ModelCollection);
        }

        public List<ModelDataItem> GetModelItems()
        {
            return GetModelCollection().SceneItems;
        }

        /// <summary>
        /// Same direct cast; when built in this code, the measurement collection appears only with
        /// the first AddMeasurement, so HasMeasurementItems is the checked alternative.
        /// </summary>
        public List<DistanceItem> GetMeasurementItems()
        {
            return ((MeasurementItemCollection)GetItemById(AresSpaceItemId.MeasurementCollection)).SceneItems;
        }

        private SpaceTransformItem GetTransformItem()
        {
            return (SpaceTransformItem)GetItemById(AresSpaceItemId.TransformInfo);
        }

        public TransformInfo GetTransformCollection()
        {
            return GetTransformItem().Value;
        }

        /// <summary>
        /// The first menu creates the collection seeded with its transform and id; later calls
        /// append to that collection.
        /// </summary>
        private void AddMenu(TransformInfo menuTransformInfo, string menuId)
        {
            if (TryGetItemById(AresSpaceItemId.MenuCollection, out var menuItem))
            {
                ((SaveMenuDataCollection)menuItem).AddTransformData(menuTransformInfo, menuId);
                return;
            }

            var dataItemToAdd = new SaveMenuDataCollection(menuTransformInfo, menuId);
            AddItem(dataItemToAdd);
        }

        public void AddModel(ModelDataItem newModel)
        {
            if (TryGetItemById(AresSpaceItemId.ModelCollection, out var modelCollection))
            {
                ((ModelDataCollection)modelCollection).AddDataItem(newModel);
                return;
            }

            var newCollection = new ModelDataCollection();
            newCollection.AddDataItem(newModel);
            AddItem(newCollection);
        }

        public void RemoveModel(Transform model)
        {
            if(TryGetItemById(AresSpaceItemId.ModelCollection, out var modelItem))
            {
                ((ModelDataCollection)modelItem).RemoveModel(model);
            }
        }

        /// <summary>
        /// The collection's AddItem removes any entry with the same Id first, so re-adding a
        /// measurement replaces it rather than duplicating it.
        /// </summary>
        public void AddMeasurement(DistanceItem measurementItem)
        {
            if (TryGetItemById(AresSpaceItemId.MeasurementCollection, out var item))
            {
                ((MeasurementItemCollection)item).AddItem(measurementItem);
                return;
            }

            var dataItemToAdd = new MeasurementItemCollection();
            dataItemToAdd.AddItem(measurementItem);
            AddItem(dataItemToAdd);
        }

        public void RemoveMeasurement(Guid id)
        {
            if (TryGetItemById(AresSpaceItemId.MeasurementCollection, out var item))
            {
                ((MeasurementItemCollection)item).RemoveItem(id);
            }
        }


        /// <summary>
        /// Replace, not merge: dropping the whole menu collection first makes the stored menus
        /// exactly the given list; an empty list leaves no menu collection, so HasMenuItems returns
        /// false and GetMenuItems an empty list.
        /// </summary>
        public void UpdateMenus(List<MenuData> menuTransforms)
        {
            RemoveMenuCollection();

            menuTransforms.ForEach(trans => AddMenu(trans.Transform, trans.MenuId.ToString()));
        }

        /// <summary>
        /// Works on the base class's ItemMap directly; the ContainsKey check makes this a no-op
        /// when no menus were saved.
        /// </summary>
        private void RemoveMenuCollection()
        {
            if (ItemMap.ContainsKey(AresSpaceItemId.MenuCollection))
                ItemMap.Remove(AresSpaceItemId.MenuCollection);
        }

        /// <summary>
        /// Clears every child item, including name, transform, models, measurements and menus, so
        /// the Has… methods return false and the direct Get… casts no longer find their
        /// collections.
        /// </summary>
        public void Reset()
        {
            ItemMap.Clear();
        }
    }

    public class AresSpaceItemCollection : BaseSerializableItem
    {
        [NonSerialized] public const AresSpaceItemId ItemType = AresSpaceItemId.AresSpaceContainer;

        protected override ValueType Type => AresSpaceItemId.AresSpaceContainer;

        public override bool IsItemCollection => true;

        /// <summary>
        /// Spaces and SceneItems expose the same backing list, so changes through either are seen
        /// by both.
        /// </summary>
        public List<AresSpaceItem> Spaces => _aresSpaces;

        public List<AresSpaceItem> SceneItems => _aresSpaces;

        private readonly List<AresSpaceItem> _aresSpaces = new List<AresSpaceItem>();

        public AresSpaceItemCollection()
        {
        }

        /// <summary>
        /// ConvertAll builds a new list upcast to the base type; adding to or removing from it
        /// leaves the stored spaces unchanged.
        /// </summary>
        public override List<BaseSerializableItem> GetSceneItems()
        {
            return SceneItems.ConvertAll<BaseSerializableItem>(elem => elem);
        }

        public void AddSpace(AresSpaceItem aresSpace)
        {
            _aresSpaces.Add(aresSpace);
        }
    }
}
