/*
 * Callbacks for the hierarchy tree lifecycle: one receives the roots when a tree is added, the
 * other runs before a tree is removed.
 */
using System.Collections.Generic;
using CalriNia.Services.HierarchyService;

namespace CalriNia.VeldeLin.Definitions.HierarchyService
{
    public interface IHierarchyTreeListener
    {
        void OnHierarchyTreeAdded(List<HierarchyTreeElement> roots, HierarchyTree tree);
        void OnBeforeHierarchyTreeRemoved(HierarchyTree tree);
    }
}
