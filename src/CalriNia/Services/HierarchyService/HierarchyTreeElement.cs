/*
 * Represents one node of a hierarchy tree, tied to a Unity Transform and to the HierarchyTree that
 * owns it. A node keeps its parent and children both as Transforms and as elements. It also keeps
 * flat lists of ancestors and descendants, which FillAllParents and FillAllChildren fill;
 * AllModelParents and GetVisibleElements read those lists, so they must be filled first. The
 * node's type is chosen by SetElementType while constructing. Typed properties are stored in a
 * dictionary keyed by their runtime type. Selection, lock, pin and the other states are looked up
 * in static collections of the property classes rather than stored on the node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using UnityEngine;

namespace CalriNia.Services.HierarchyService
{
    public class HierarchyTreeElement
    {
        public Guid HierarchyTreeElementIdentifier { get; private set; }
        public int HierarchyTreeElementIndex { get; private set; }

        /// <summary>
        /// Uses Unity's null check, so a destroyed or unset Transform gives "UNDEFINED" instead of
        /// throwing.
        /// </summary>
        public string ModelName => ModelNode != null ? ModelNode.name : "UNDEFINED";

        public event EventHandler<CollapseEventArgs> CollapsedEvent;
        
        private bool _isCollapsed;

        private void OnCollapsed()
        {
            CollapsedEvent?.Invoke(this, new CollapseEventArgs(_isCollapsed, this));
        }

        public HierarchyTree HierarchyTree { get; private set; }
        public Transform ModelNode { get; private set; }
        public Transform ParentModelNode { get; set; }
        public List<Transform> ModelChildren { get; private set; }
        public int ChildCount => ModelChildren.Count;
        /// <summary>
        /// Compares references against the tree's Roots list; a missing tree or Roots list gives
        /// false.
        /// </summary>
        public bool IsModelRoot => HierarchyTree?.Roots?.Any(x => x == this) == true;
        public bool IsRoot()
        {
            // True only for the six fixed group and space types; Model, None and any other type
            // give false.
            switch (HierarchyTreeElementType)
            {
                case HierarchyTreeElementType.AnnotationRoot:
                case HierarchyTreeElementType.MeasurementRoot:
                case HierarchyTreeElementType.HandCaptureRoot:
                case HierarchyTreeElementType.SpaceObjects:
                case HierarchyTreeElementType.SpaceTools:
                case HierarchyTreeElementType.SpaceRoot:
                    return true;
            }

            return false;
        }
        public HierarchyTreeElementType HierarchyTreeElementType { get; internal set; }
        public List<HierarchyTreeElement> HierarchyTreeChildren { get; } = new();
        public bool IsCollapsed
        {
            // The setter raises CollapsedEvent only on an actual change, so setting the same value
            // twice fires once.
            get => _isCollapsed;
            set
            {
                if (_isCollapsed == value)
                    return;

                _isCollapsed = value;
                OnCollapsed();
            }
        }
        public HierarchyTreeElement ParentHierarchyTreeNode { get; set; }
        public List<HierarchyTreeElement> AllChildren { get; set; } = new();
        public List<HierarchyTreeElement> AllParents { get; set; } = new();
        /// <summary>
        /// Built anew on each read from AllParents, keeping only ancestors whose tree is a
        /// SpaceModel tree. It is empty until FillAllParents has run.
        /// </summary>
        public List<HierarchyTreeElement> AllModelParents => AllParents.Where(i => i.HierarchyTree.HierarchyTreeType == HierarchyTreeType.SpaceModel).ToList();
        public int DepthInHierarchy { get; private set; }

        public Dictionary<HierarchyTreeElement, bool> VisibleState { get; set; }

        //States
        public bool IsInactive => !ElementActiveProperty.AllActiveElements.Contains(this);
        public bool IsAncestorInactive => AncestorActiveProperty.AllInactiveElements.Contains(this);
        public bool IsSelected => ElementSelectedProperty.AllSelectedElements.Contains(this);
        public bool IsAncestorSelected => AncestorSelectedProperty.AllSelectedElements.Contains(this);
        public bool IsElementLocked => ElementLockProperty.AllLockElements.Contains(this);
        public bool IsElementPinned => ElementPinProperty.AllPinnedElements.Contains(this);
        public bool IsElementXRayed => ElementXRayProperty.AllXRayModeOnElements.Contains(this);
        public bool IsElementMeshCollisionOn => ElementMeshCollisionProperty.AllMeshCollisionOnElements.Contains(this);
        public bool IsElementModelTrackingOn => ElementTrackingProperty.AllTrackedElements.Contains(this);
        /// <summary>
        /// Reads the parent's stored depth instead of walking up, so parents must be updated before
        /// children. For example, root 0, child 1, grandchild 2.
        /// </summary>
        public void UpdateDepth()
        {
            var parentNode = ParentHierarchyTreeNode;
            if (parentNode == null)
            {
                DepthInHierarchy = 0;
                return;
            }

            DepthInHierarchy = 1 + parentNode.DepthInHierarchy;
        }

        public readonly Dictionary<Type, IHierarchyElementProperty> Properties = new();

        public HierarchyTreeElement(
            Transform modelNode,
            Transform parentNode,
            HierarchyTree tree,
            HierarchyTreeElementType elementType = HierarchyTreeElementType.None)
        {
            // ModelNode, ParentModelNode and HierarchyTree are assigned before SetElementType,
            // which reads all three through the tree type and ModelName.
            ModelNode = modelNode;
            ParentModelNode = parentNode;
            ModelChildren = new List<Transform>();

            HierarchyTree = tree;

            SetElementType(elementType);

            if (parentNode == null)
            {
                ParentHierarchyTreeNode = null;
                return;
            }

            // The parent element is looked up in the tree by the parent's Transform, so the result
            // depends on what the tree holds for that Transform at construction time.
            ParentHierarchyTreeNode = HierarchyTree.GetHierarchyNode(ParentModelNode);
        }

        internal void SetupHierarchyTreeElementIdentification(
            int index,
            Guid guid)
        {
            HierarchyTreeElementIndex = index;
            HierarchyTreeElementIdentifier = guid;
        }

        /// <summary>
        /// An explicit type wins; SpaceModel trees (imported models) get Model, the type their readers (stack, compare, hierarchy
        /// delete) check; other non-space trees keep the current value; in the space tree a parentless node is SpaceRoot.
        /// </summary>
        private void SetElementType(HierarchyTreeElementType elementType)
        {
            if (elementType != HierarchyTreeElementType.None)
            {
                HierarchyTreeElementType = elementType;
                return;
            }

            if (HierarchyTree.HierarchyTreeType == HierarchyTreeType.SpaceModel)
            {
                HierarchyTreeElementType = HierarchyTreeElementType.Model;
                return;
            }

            if (HierarchyTree.HierarchyTreeType != HierarchyTreeType.CalriNiaSpace)
            {
                return;
            }

            if (ParentModelNode == null)
            {
                HierarchyTreeElementType = HierarchyTreeElementType.SpaceRoot;
                return;
            }

            // Only these five names are covered; any other name for a parented node in the space
            // tree makes the switch expression throw.
            HierarchyTreeElementType = ModelName switch
            {
                "Space Tools" => HierarchyTreeElementType.SpaceTools,
                "Space Objects" => HierarchyTreeElementType.SpaceObjects,
                "Measurements" => HierarchyTreeElementType.MeasurementRoot,
                "Annotations" => HierarchyTreeElementType.AnnotationRoot,
                "Hand Captures" => HierarchyTreeElementType.HandCaptureRoot
            };
        }

        public void AddProperty(IHierarchyElementProperty property)
        {
            var propertyType = property.GetType();
            // Keyed by runtime type, so adding a second property of the same type throws
            // ArgumentException. Lookups must also use that exact type, not a base type or
            // interface.
            Properties.Add(propertyType, property);
        }

        public TReturn GetProperty<TReturn>() where TReturn : IHierarchyElementProperty
        {
            var propertyType = typeof(TReturn);

            try
            {
                // Returns default when nothing is stored under exactly typeof(TReturn).
                Properties.TryGetValue(propertyType, out var returnProperty);
                if (returnProperty != null)
                    return (TReturn)returnProperty;
            }
            catch (KeyNotFoundException e)
            {
                Debug.LogWarning("HierarchyTreeElement: " + e.Message + ".");
                return default;
            }
            return default;
        }

        public bool TryGetProperty<TReturn>(out TReturn elementProperty) where TReturn : IHierarchyElementProperty
        {
            var propertyType = typeof(TReturn);

            var isSuccess = Properties.TryGetValue(propertyType, out var returnProperty);
            elementProperty = (TReturn)returnProperty;

            return isSuccess;
        }
        
        public Dictionary<HierarchyTreeElement, bool> GetVisibleElements()
        {
            // AllChildren includes this element itself, which is always visible. A descendant is
            // visible only if this element is expanded and no entry in its AllParents is
            // collapsed. With A > B > C and B collapsed, calling on A gives A and B true and C
            // false.
            var allChildren = AllChildren;
            var resultDictionary = new Dictionary<HierarchyTreeElement, bool>();
            foreach (var item in allChildren)
            {
                if (item == this)
                {
                    resultDictionary.Add(item, true);
                    continue;
                }

                // AllParents reaches past this element up to the tree root, so a collapsed
                // ancestor above this element also hides every descendant.
                var itemParentIsCollapsedList = item.AllParents
                    .Select(i => i.IsCollapsed)
                    .Where(j => j == true)
                    .ToList();
                
                if (_isCollapsed == false && itemParentIsCollapsedList.Count == 0)
                {
                    resultDictionary.Add(item, true);
                    continue;
                }

                resultDictionary.Add(item, false);
            }

            return resultDictionary;
        }

        public void FillAllParents()
        {
            FillAllParents(this);
        }
        
        private void FillAllParents(HierarchyTreeElement hierarchyElement)
        {
            if (hierarchyElement.ParentHierarchyTreeNode != null)
            {
                // Ancestors are appended nearest first, ending at the top node. Nothing is cleared
                // beforehand, so a second call appends the chain again.
                AllParents.Add(hierarchyElement.ParentHierarchyTreeNode);
                FillAllParents(hierarchyElement.ParentHierarchyTreeNode);
            }
        }

        public void FillAllChildren()
        {
            // The list starts with this element; descendants follow in depth-first order. Repeated
            // calls append again.
            AllChildren.Add(this);
            FillAllChildren(this);
        }

        private void FillAllChildren(HierarchyTreeElement hierarchyElement)
        {
            // The guard checks ModelChildren through ChildCount, but the loop walks
            // HierarchyTreeChildren, so descendants are added only when ModelChildren is
            // non-empty.
            if (hierarchyElement.ChildCount > 0)
            {
                foreach (var child in hierarchyElement.HierarchyTreeChildren)
                {
                    AllChildren.Add(child);
                    FillAllChildren(child);
                }
            }
        }

        public void Destroy()
        {
            // The keys are copied first because entries are removed from Properties inside the
            // loop.
            var propertyTypes = Properties.Keys.ToList();

            for (var i = 0; i < propertyTypes.Count; i++)
            {
                var propertyType = propertyTypes[i];
                if (propertyType == null)
                    continue;

                Properties.TryGetValue(propertyType, out var properties);
                if (properties != null)
                {
                    properties.Destroy();
                    Properties.Remove(propertyType);
                }
            }

            Properties.Clear();

            HierarchyTree = null;
            ModelNode = null;
            ParentModelNode = null;
            ModelChildren = null;
            ParentHierarchyTreeNode = null;
            // After this call ModelName returns "UNDEFINED" and ChildCount throws, because
            // ModelChildren is null.
            HierarchyTreeChildren.Clear();
        }

        public bool HasId(string modelId)
        {
            return GetImportIdFromTop() == modelId;
        }

        public string GetImportIdFromTop()
        {
            // Walks up from ModelNode itself and returns the nearest AresModel's ImportId. Without
            // one, the result is the literal string "Null", which HasId compares like any other
            // id.
            for (var parent = ModelNode; parent != null; parent = parent.parent)
            {
                var aresModel = parent.GetComponent<AresModel>();
                if (aresModel != null)
                {
                    return aresModel.ImportId.ToString();
                }
            }

            return "Null";
        }

        public override string ToString()
        {
            var elementType = HierarchyTreeElementType.ToString();
            // Uses Unity's bool conversion, so a destroyed Transform prints an empty name.
            var nodeName = ModelNode ? ModelNode.name : "";

            return $"{elementType}, name:{nodeName}, tree:{HierarchyTree}, d:{DepthInHierarchy}";
        }
    }

    public static class HierarchyTreeElementExtensions
    {
        public static Transform[] ToTransforms(this IEnumerable<HierarchyTreeElement> hierarchyTreeElements)
        {
            // ModelNode is already a Transform, so .transform returns the same object. An element
            // whose ModelNode is null throws here.
            return hierarchyTreeElements.Select(curItem => curItem.ModelNode.transform).ToArray();
        }
    }
}
