/*
 * Keeps three sets of hierarchy elements describing the current selection: every selected element
 * whether or not it is active, the selected elements that are active, and the active selected
 * elements with no selected ancestor. UpdateSelectedObjects rebuilds all three from the static
 * element and ancestor property collections, so the sets reflect those collections only as of the
 * last rebuild. Callers read the sets through properties that hand out copies, so changing a
 * returned set never alters this state.
 */
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.Services.HierarchyService;

namespace CalriNia.ARES.Systems.ObjectInteraction.Selection
{
    public class HierarchyState
    {
        /// <summary>
        /// Each read allocates a new set copied from the private one, so callers cannot change the
        /// stored selection through it.
        /// </summary>
        public HashSet<HierarchyTreeElement> CurrentlySelectedAndActive
        {
            get { return new HashSet<HierarchyTreeElement>(_currentlySelectedAndActive); }
        }

        public HashSet<HierarchyTreeElement> CurrentlySelectedIncludeInactive
        {
            get { return new HashSet<HierarchyTreeElement>(_currentlySelectedIncludeInactive); }
        }

        /// <summary>
        /// Holds only elements that are themselves selected, active, not under an inactive ancestor
        /// and without any selected ancestor. These are the top-most roots of the active selection.
        /// </summary>
        public HashSet<HierarchyTreeElement> CurrentlyHighestSelectedAndActive
        {
            get { return new HashSet<HierarchyTreeElement>(_currentlyHighestSelectedAndActive); }
        }

        private readonly HashSet<HierarchyTreeElement> _currentlySelectedAndActive = new HashSet<HierarchyTreeElement>();
        
        private readonly HashSet<HierarchyTreeElement> _currentlySelectedIncludeInactive = new HashSet<HierarchyTreeElement>();
        
        private readonly HashSet<HierarchyTreeElement> _currentlyHighestSelectedAndActive = new HashSet<HierarchyTreeElement>();
        
        public void Clear()
        {
            _currentlySelectedAndActive.Clear();
            _currentlySelectedIncludeInactive.Clear();
            _currentlyHighestSelectedAndActive.Clear();
        }
        
        public void AddSelectedIncludesInactive(HierarchyTreeElement elem)
        {
            _currentlySelectedIncludeInactive.Add(elem);
        }
        
        public void AddSelectedAndActive(HierarchyTreeElement elem)
        {
            _currentlySelectedAndActive.Add(elem);
        }

        public void AddHighestSelectedAndActive(HierarchyTreeElement elem)
        {
            _currentlyHighestSelectedAndActive.Add(elem);
        }

        public bool IsInSelectedIncludesInactive(HierarchyTreeElement elem)
        {
            return _currentlySelectedIncludeInactive.Contains(elem);
        }

        public bool IsInSelectedAndActive(HierarchyTreeElement elem)
        {
            return _currentlySelectedAndActive.Contains(elem);
        }

        public void UpdateSelectedObjects(PropertyMultipleEventArgs args)
        {
            // Events for other properties are ignored. A null args skips this filter and forces a
            // full rebuild.
            if (args != null && 
                args.PropertyType != typeof(ElementSelectedProperty) && 
                args.PropertyType != typeof(ElementActiveProperty))
            {
                return;
            }
            
            // The rebuild starts from empty, so anything no longer selected drops out of all three
            // sets.
            Clear();

            // Example: if active parent P is selected and its active child C counts as selected
            // only through P, this loop puts P in all three sets. The ancestor loop below then
            // adds C to the two selected sets but never to the highest set.
            foreach (var el in ElementSelectedProperty.AllSelectedElements)
            {
                AddSelectedIncludesInactive(el);

                if (ElementActiveProperty.AllActiveElements.Contains(el) &&
                    !AncestorActiveProperty.AllInactiveElements.Contains(el))
                {
                    AddSelectedAndActive(el);

                    if (!AncestorSelectedProperty.AllSelectedElements.Contains(el))
                    {
                        AddHighestSelectedAndActive(el);
                    }
                }
            }

            // Elements selected only through an ancestor count as selected. They join the active
            // set under the same rule as above.
            foreach (var el in AncestorSelectedProperty.AllSelectedElements)
            {
                if (!IsInSelectedIncludesInactive(el))
                {
                    AddSelectedIncludesInactive(el);
                }
                
                if (ElementActiveProperty.AllActiveElements.Contains(el) &&
                    !AncestorActiveProperty.AllInactiveElements.Contains(el) &&
                    !IsInSelectedAndActive(el))
                {
                    AddSelectedAndActive(el);
                }
            }
        }
    }
}
