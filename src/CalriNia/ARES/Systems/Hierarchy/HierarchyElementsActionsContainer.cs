/*
 * Holds the callbacks that a hierarchy list row invokes for user actions on an element. These
 * include collapse, selection, activation, jumping to the parent, merge removal, lock and pin
 * toggles, deletion and realignment, and space-level realignment by QR or by hand.
 */
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using CalriNia.Services.HierarchyService;
using System;

namespace CalriNia.ARES.Systems.Hierarchy
{
    public class HierarchyElementsActionsContainer : CalriNiaScrollableListActionsContainer
    {
        public Action<HierarchyTreeElement> ToggleCollapsedStatus;
        public Action<HierarchyTreeElement> ToggleSelection;
        public Action<HierarchyTreeElement> ToggleActiveState;
        public Action<HierarchyTreeElement> JumpToParent;
        public Action<HierarchyTreeElement> RemoveFromMerge;
        /// <summary>
        /// The bool carries the requested new state, for example true to lock and false to unlock.
        /// </summary>
        public Action<HierarchyTreeElement, bool> LockUnlock;
        public Action<HierarchyTreeElement, bool> PinUnpin;
        public Action<HierarchyTreeElement> DeleteObject;
        public Action<HierarchyTreeElement> RealignObject;
        public Action RealignSpaceByQr;
        public Action RealignSpaceManually;
    }
}
