/*
 * Keeps the lists a hierarchy tree view shows, rebuilt from a HierarchyTree whenever
 * UpdateElementsByFilterMode or UpdateElements runs. Each pass picks starting elements by filter
 * mode. These are the first root, the topmost elements whose pin, lock, selected, active, X-ray,
 * collision or tracking property matches, or the flexible-part map. The pass then narrows them by
 * SearchbarText, expands them to their visible descendants, adds the ancestors needed to place
 * each one, and drops anything under a collapsed ancestor. The same pass refills
 * AllElementsIncludingCollapsedElements, and the selected and ancestor-selected lists are taken
 * from it, so those lists only cover elements the current filter reaches.
 */
using CalriNia.ARES.Runtime.Systems.FlexibleParts.Scripts;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.Services.HierarchyService;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UtilityBox;

namespace CalriNia.ARES.Systems.Hierarchy
{
    [System.Serializable]
    public class TreeElementsModel
    {
        private HierarchyTree _tree = default;
        private SpaceManagerMediator _spaceManagerMediator;
        public HierarchyTree Tree { get => _tree; }
        /// <summary>
        /// Rows to display after the last filter pass: the filter results, their visible
        /// descendants and the ancestors that place them, minus anything under a collapsed
        /// ancestor.
        /// </summary>
        public List<HierarchyTreeElement> AllVisibleHierarchyElements { get; private set; } = default;
        /// <summary>
        /// Every non-hidden element in AllChildren of each filter result, collapsed or not; it is
        /// cleared and refilled in GetAllVisibleElements and read by
        /// UpdateSelectedOrAncesterSelectedElements.
        /// </summary>
        public List<HierarchyTreeElement> AllElementsIncludingCollapsedElements { get; private set; } = default;

        /// <summary>
        /// Replaced by a new list on each UpdateSelectedOrAncesterSelectedElements call, so a
        /// reference kept from before that call no longer updates.
        /// </summary>
        public List<HierarchyTreeElement> AllSelectedElements = new List<HierarchyTreeElement>();

        public List<HierarchyTreeElement> AllAncesterSelectedElements = new List<HierarchyTreeElement>();

        /// <summary>
        /// Read on every filter pass; when not empty, the filter results are replaced by elements
        /// whose names contain it, ignoring case.
        /// </summary>
        public string SearchbarText = "";

        /// <summary>
        /// Drives UpdateElements and also the hidden-element checks, which act only in Visible
        /// mode.
        /// </summary>
        public HierarchyFilterModeType FilterMode { get; set; }

        public SelectionModeType SelectionMode { get; set; }


        /// <summary>
        /// Both lists start as separate copies of all tree nodes, so everything is shown until the
        /// first filter pass, and changing one list leaves the other alone.
        /// </summary>
        public TreeElementsModel(HierarchyTree hierarchyTree, SpaceManagerMediator spaceManagerMediator)
        {
            _spaceManagerMediator = spaceManagerMediator;
            _tree = hierarchyTree;
            AllVisibleHierarchyElements = hierarchyTree.HierarchyNodes.ToList();
            AllElementsIncludingCollapsedElements = hierarchyTree.HierarchyNodes.ToList();
        }

        /// <summary>
        /// Filters the element by the current method. Pinned, Locked, Selected, Hierarchy Off etc.
        /// </summary>
        public void UpdateElementsByFilterMode(HierarchyFilterModeType filterModeType)
        {
            List<HierarchyTreeElement> filteredElements = new List<HierarchyTreeElement>();

            switch (filterModeType)
            {
                // Off and Visible both start from the first root only, so the tree needs at least
                // one root; Visible differs later because inactive elements are filtered only in
                // that mode.
                case HierarchyFilterModeType.Off:
                    filteredElements = new List<HierarchyTreeElement>() { _tree.Roots[0] };
                    FilterMode = HierarchyFilterModeType.Off;
                    break;
                case HierarchyFilterModeType.Pinned:
                    filteredElements = GetAllPinnedElementsFromTree();
                    FilterMode = HierarchyFilterModeType.Pinned;
                    break;
                case HierarchyFilterModeType.Locked:
                    filteredElements = GetAllLockedElementsFromTree();
                    FilterMode = HierarchyFilterModeType.Locked;
                    break;
                case HierarchyFilterModeType.Selected:
                    filteredElements = GetAllSelectedElementsFromTree();
                    FilterMode = HierarchyFilterModeType.Selected;
                    break;
                case HierarchyFilterModeType.Visible:
                    filteredElements = new List<HierarchyTreeElement>() { _tree.Roots[0] };
                    FilterMode = HierarchyFilterModeType.Visible;
                    break;
                case HierarchyFilterModeType.Hidden:
                    filteredElements = GetAllHiddenElementsFromTree();
                    FilterMode = HierarchyFilterModeType.Hidden;
                    break;
                case HierarchyFilterModeType.XRayed:
                    filteredElements = GetAllXRayedElementsFromTree();
                    FilterMode = HierarchyFilterModeType.XRayed;
                    break;
                case HierarchyFilterModeType.CollisionDetected:
                    filteredElements = GetAllCollisionElementsFromTree();
                    FilterMode = HierarchyFilterModeType.CollisionDetected;
                    break;
                case HierarchyFilterModeType.Flexible:
                    filteredElements = GetAllFlexibleElementsFromTree();
                    FilterMode = HierarchyFilterModeType.Flexible;
                    break;
                case HierarchyFilterModeType.Tracked:
                    filteredElements = GetAllTrackedElementsFromTree();
                    FilterMode = HierarchyFilterModeType.Tracked;
                    break;
                // An unknown mode keeps the previous FilterMode and an empty start list, so the
                // pass ends with no visible rows and empty selection lists.
                default:
                    break;
            }

            // The search looks through the descendants of the filter results, and its matches
            // replace those results as starting points.
            if (!MiscExtensions.IsNullOrEmpty(SearchbarText, false))
            {
                var elementsAfterSeachbar = UpdateElementsOnSearchbarValueChanged(SearchbarText, filteredElements);
                filteredElements.Clear();
                filteredElements = elementsAfterSeachbar;
            }

            // FilterMode was set in the switch above and the hidden-element checks called from
            // here read it, so the mode must be set before this step.
            List<HierarchyTreeElement> visibleElements = GetAllVisibleElements(filteredElements);
            List<HierarchyTreeElement> elementsWithParents = GetElementsWithAllParents(visibleElements);
            AllVisibleHierarchyElements = elementsWithParents;

            // Must come after GetAllVisibleElements, which refills the list the selection lists
            // are built from.
            UpdateSelectedOrAncesterSelectedElements();
        }

        public void UpdateElements()
        {
            // Reruns the whole pass with the current mode, picking up the current SearchbarText
            // and element properties.
            UpdateElementsByFilterMode(FilterMode);
        }

        /// <summary>
        /// Puts each element after its ancestors, leaving out depth-0 ones. It then removes
        /// duplicates, keeping the first occurrence, and drops any element that has a collapsed
        /// ancestor below depth 0.
        /// </summary>
        private List<HierarchyTreeElement> GetElementsWithAllParents(List<HierarchyTreeElement> elements)
        {
            List<HierarchyTreeElement> listOfElements = new List<HierarchyTreeElement>();
            List<HierarchyTreeElement> tempList = new List<HierarchyTreeElement>();

            foreach (var element in elements)
            {
                List<HierarchyTreeElement> parentList = element.AllParents.Where(i =>
                {
                    // Example: an element at depth 3 with ancestors at depths 2, 1 and 0
                    // contributes the depth-2 and depth-1 ancestors, in reversed AllParents order,
                    // and then itself.
                    return i.DepthInHierarchy != 0;
                }).ToList();

                parentList.Reverse();
                listOfElements.AddRange(parentList);
                listOfElements.Add(element);
            }

            tempList.AddRange(listOfElements.Distinct().ToList());

            foreach (var element in listOfElements.Distinct().ToList())
            {
                // Continuing the example, if the depth-1 ancestor is collapsed, the depth-2
                // ancestor and the depth-3 element are removed while the depth-1 ancestor stays; a
                // collapsed depth-0 element hides nothing because depth 0 is skipped.
                if (element.AllParents.Where(i => { return i.DepthInHierarchy != 0 && i.IsCollapsed; }).ToList().Count > 0)
                {
                    tempList.Remove(element);
                }
            }


            return tempList;
        }

        /// <summary>
        /// For each filter result, keeps the entries GetVisibleElements flags true, minus hidden
        /// ones in Visible mode, and in the same loop rebuilds
        /// AllElementsIncludingCollapsedElements from the result's AllChildren.
        /// </summary>
        private List<HierarchyTreeElement> GetAllVisibleElements(List<HierarchyTreeElement> filterElements)
        {
            List<HierarchyTreeElement> listOfVisibileElements = new List<HierarchyTreeElement>();

            AllElementsIncludingCollapsedElements.Clear();
            foreach (var element in filterElements)
            {
                List<HierarchyTreeElement> listOfElementsByFilterMode = element.GetVisibleElements().Where(i => i.Value).Select(j => j.Key).ToList();
                List<HierarchyTreeElement> elementsWithoutHidden = RemoveHiddenElements(listOfElementsByFilterMode);
                listOfVisibileElements.AddRange(elementsWithoutHidden);

                List<HierarchyTreeElement> allElements = element.AllChildren.Where(i => { return !IsHiddenElement(i); }).ToList();
                AllElementsIncludingCollapsedElements.AddRange(allElements);
            }

            return listOfVisibileElements;
        }

        private bool IsHiddenElement(HierarchyTreeElement element)
        {
            // In any mode but Visible nothing counts as hidden; in Visible mode an element is
            // hidden when it or any ancestor is inactive.
            if (FilterMode != HierarchyFilterModeType.Visible)
            {
                return false;
            }

            bool isInActive = element.IsInactive;
            var parentList = element.AllParents.Where(i => { return i.IsInactive; }).ToList();

            bool hasParentInActive = parentList.Count != 0;

            return isInActive || hasParentInActive;
        }

        private List<HierarchyTreeElement> RemoveHiddenElements(List<HierarchyTreeElement> elements)
        {
            // Outside Visible mode the input list itself is returned, not a copy.
            if (FilterMode != HierarchyFilterModeType.Visible)
            {
                return elements;
            }

            List<HierarchyTreeElement> elementsCopy = new List<HierarchyTreeElement>();


            foreach (var element in elements)
            {
                bool isInActive = element.IsInactive;
                var parentList = element.AllParents.Where(i => { return i.IsInactive; }).ToList();

                bool hasParentInActive = parentList.Count != 0;

                // Same test as IsHiddenElement, inverted: an element is kept only when neither it
                // nor any ancestor is inactive.
                if (!isInActive && !hasParentInActive)
                {
                    elementsCopy.Add(element);
                }

            }

            return elementsCopy;
        }

        /// <summary>
        /// Returns the children of <paramref name="allHierarchyElements"/> whose names contain <paramref name="text"/>
        /// </summary>
        /// <param name="text">Filter string</param>
        private List<HierarchyTreeElement> UpdateElementsOnSearchbarValueChanged(string text, List<HierarchyTreeElement> allHierarchyElements)
        {
            List<HierarchyTreeElement> searchResultList = new List<HierarchyTreeElement>();

            // Matches come from AllChildren of each given element; a match whose ancestor also
            // matched is dropped below, so only the topmost matches remain.
            foreach (var element in allHierarchyElements.SelectMany(i => i.AllChildren))
            {
                if (element.ModelNode.name.Contains(text, System.StringComparison.OrdinalIgnoreCase))
                {
                    searchResultList.Add(element);
                }
            }

            List<HierarchyTreeElement> result = new List<HierarchyTreeElement>();
            foreach (var item in searchResultList)
            {
                if (!IsThereParentInList(item, searchResultList))
                {
                    result.Add(item);
                }
            }

            return result;
        }

        /// <summary>
        /// Collects every node whose pin property is true, then keeps only those with no pinned
        /// ancestor, so each pinned subtree enters once through its topmost pinned element. The
        /// lock, selected, hidden, X-ray, collision and tracking collectors follow the same two
        /// steps.
        /// </summary>
        private List<HierarchyTreeElement> GetAllPinnedElementsFromTree()
        {
            List<HierarchyTreeElement> result = new List<HierarchyTreeElement>();
            List<HierarchyTreeElement> tempList = new List<HierarchyTreeElement>();

            foreach (var element in _tree.HierarchyNodes)
            {
                if (element.GetProperty<ElementPinProperty>().Value)
                {
                    tempList.Add(element);
                }
            }

            foreach (var item in tempList)
            {
                if (!IsThereParentInList(item, tempList))
                {
                    result.Add(item);
                }
            }

            return result;
        }

        private List<HierarchyTreeElement> GetAllTrackedElementsFromTree()
        {
            List<HierarchyTreeElement> result = new List<HierarchyTreeElement>();
            List<HierarchyTreeElement> tempList = new List<HierarchyTreeElement>();

            foreach (var element in _tree.HierarchyNodes)
            {
                // TryGetProperty lets nodes without a tracking property simply not match, while
                // the pin, lock, selected and active properties are read with GetProperty.
                if (element.TryGetProperty(out ElementTrackingProperty trackingProperty) && trackingProperty.Value)
                {
                    tempList.Add(element);
                }
            }

            foreach (var item in tempList)
            {
                if (!IsThereParentInList(item, tempList))
                {
                    result.Add(item);
                }
            }

            return result;
        }
        private List<HierarchyTreeElement> GetAllCollisionElementsFromTree()
        {
            List<HierarchyTreeElement> result = new List<HierarchyTreeElement>();
            List<HierarchyTreeElement> tempList = new List<HierarchyTreeElement>();

            foreach (var element in _tree.HierarchyNodes)
            {
                if (element.TryGetProperty(out ElementMeshCollisionProperty meshCollisionProperty) && meshCollisionProperty.Value)
                {
                    tempList.Add(element);
                }
            }

            foreach (var item in tempList)
            {
                if (!IsThereParentInList(item, tempList))
                {
                    result.Add(item);
                }
            }

            return result;
        }

        private List<HierarchyTreeElement> GetAllFlexibleElementsFromTree()
        {
            List<HierarchyTreeElement> result = new List<HierarchyTreeElement>();
            // Takes the keys and then the values of the shared map, without removing elements
            // whose ancestor is also present; an empty map gives an empty list.
            Dictionary<HierarchyTreeElement, HierarchyTreeElement> allFlexiblePardDictionary = FlexiblePartsHierarchyElementsHandler.OriginalToFlexibleObjectMap;

            if (allFlexiblePardDictionary.Count == 0)
            {
                return new List<HierarchyTreeElement>();
            }

            var originalFlexiblePardList = allFlexiblePardDictionary.Keys;
            var deepCopyedFlexiblePardList = allFlexiblePardDictionary.Values;

            result.AddRange(originalFlexiblePardList);
            result.AddRange(deepCopyedFlexiblePardList);


            return result;
        }

        private List<HierarchyTreeElement> GetAllLockedElementsFromTree()
        {
            List<HierarchyTreeElement> result = new List<HierarchyTreeElement>();
            List<HierarchyTreeElement> tempList = new List<HierarchyTreeElement>();

            foreach (var element in _tree.HierarchyNodes)
            {
                if (element.GetProperty<ElementLockProperty>().Value)
                {
                    tempList.Add(element);
                }
            }

            foreach (var item in tempList)
            {
                if (!IsThereParentInList(item, tempList))
                {
                    result.Add(item);
                }
            }

            return result;
        }
        private List<HierarchyTreeElement> GetAllSelectedElementsFromTree()
        {
            List<HierarchyTreeElement> result = new List<HierarchyTreeElement>();
            List<HierarchyTreeElement> tempList = new List<HierarchyTreeElement>();

            foreach (var element in _tree.HierarchyNodes)
            {
                if (element.GetProperty<ElementSelectedProperty>().Value)
                {
                    tempList.Add(element);
                }
            }

            foreach (var item in tempList)
            {
                if (!IsThereParentInList(item, tempList))
                {
                    result.Add(item);
                }
            }

            return result;
        }

        private List<HierarchyTreeElement> GetAllHiddenElementsFromTree()
        {
            List<HierarchyTreeElement> result = new List<HierarchyTreeElement>();
            List<HierarchyTreeElement> tempList = new List<HierarchyTreeElement>();

            foreach (var element in _tree.HierarchyNodes)
            {
                // Hidden here means the active property is false, whatever the current mode.
                if (!element.GetProperty<ElementActiveProperty>().Value)
                {
                    tempList.Add(element);
                }
            }

            foreach (var item in tempList)
            {
                if (!IsThereParentInList(item, tempList))
                {
                    result.Add(item);
                }
            }

            return result;
        }

        private List<HierarchyTreeElement> GetAllXRayedElementsFromTree()
        {
            List<HierarchyTreeElement> result = new List<HierarchyTreeElement>();
            List<HierarchyTreeElement> tempList = new List<HierarchyTreeElement>();

            foreach (var element in _tree.HierarchyNodes)
            {
                if (element.TryGetProperty(out ElementXRayProperty xRayProperty) && xRayProperty.Value)
                {
                    tempList.Add(element);
                }
            }

            foreach (var item in tempList)
            {
                if (!IsThereParentInList(item, tempList))
                {
                    result.Add(item);
                }
            }

            return result;
        }

        /// <summary>
        /// Updates the properties <see cref="TreeElementsModel.AllSelectedElements"/> and <see cref="TreeElementsModel.AllAncesterSelectedElements"/>
        /// </summary>
        public void UpdateSelectedOrAncesterSelectedElements()
        {
            // Scans AllElementsIncludingCollapsedElements, so elements collapsed out of view still
            // count but elements outside the current filter results do not; both lists are
            // replaced, not cleared.
            List<HierarchyTreeElement> tempSelected = new List<HierarchyTreeElement>();
            List<HierarchyTreeElement> tempAncester = new List<HierarchyTreeElement>();

            foreach (var element in AllElementsIncludingCollapsedElements)
            {
                var selectedProperty = element.GetProperty<ElementSelectedProperty>();
                var ancestorSelectedProperty = element.GetProperty<AncestorSelectedProperty>();

                if (selectedProperty.Value)
                {
                    tempSelected.Add(element);
                }
                if (ancestorSelectedProperty.Value)
                {
                    tempAncester.Add(element);
                }
            }

            AllSelectedElements = tempSelected;
            AllAncesterSelectedElements = tempAncester;
        }


        private bool IsThereParentInList(HierarchyTreeElement hierarchyElement, List<HierarchyTreeElement> allElements)
        {
            // Returns true when any ancestor of the element is in the list, and false for an
            // element without ancestors.
            var parentList = hierarchyElement.AllParents;

            if (!parentList.IsNullOrEmptyList())
            {
                foreach (var parent in parentList)
                {
                    if (allElements.Contains(parent))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

    }
}
