/*
 * Keeps a local list of hierarchy elements treated as locked: every locked element together with
 * its subtree. It mirrors their model transforms into the manipulation service's LockObjects. A
 * locked element's model node is moved under the app world transform; unlocking moves it back
 * under its tree parent's model node, keeping world pose both ways. Lock changes arrive from the
 * GUI, from remote sync and from undo/redo. On non-host users each change is logged as an undoable
 * action, built from before/after snapshots of ElementLockProperty's shared lock and unlock sets.
 * Destroying the space tree reparents the locked elements back and drops them from the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.Systems.MultiUser.HierarchySync;
using CalriNia.ARES.Systems.ObjectInteraction.Manipulation;
using CalriNia.ARES.Systems.UserActionsHistory;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.VeldeLin.Definitions.UserActionsHistoryService;
using CalriNia.Services.HierarchyService;
using CalriNia.Services.MultiUser;
using Sirenix.Utilities;
using UnityEngine;

namespace CalriNia.ARES.Systems.Hierarchy
{
    /// <summary>
    /// All services are reached through the SpaceManagerMediator on every access, so it must
    /// provide them whenever a method here runs.
    /// </summary>
    public class LockElementManager
    {
        private SpaceManagerMediator _spaceManagerMediator;
        /// <summary>
        /// The last lock/unlock snapshot taken on a client, used as the "before" side of the next
        /// logged undo action. It stays null until the first client-side change, so remote updates
        /// received before then are not logged.
        /// </summary>
        private UndoRedoLockChangeContainer _beforeLockState;

        private UndoRedoMediator _undoRedoMediator
        {
            get
            {
                return _spaceManagerMediator.UndoRedoMediator;
            }
        }
        private ManipulationPanelMediator _manipulationPanelMediator
        {
            get
            {
                return _spaceManagerMediator.ManipulationPanelMediator;
            }
        }
        private HierarchySynchronizationMediator _hierarchySynchronizationMediator
        {
            get
            {
                return _spaceManagerMediator.HierarchySynchronizationMediator;
            }
        }
        private Transform _appWorldTransform
        {
            get
            {
                return CalnoDex.AppWorldService.AppWorldTransform;
            }
        }
        private MultiUserService _multiUserService
        {
            get
            {
                return _spaceManagerMediator.MultiUserService;
            }
        }
        private IHierarchyService _hierarchyService
        {
            get
            {
                return _spaceManagerMediator.HierarchyService;
            }
        }
        private ICalriNiaManipulationService _manipulationService
        {
            get
            {
                return _spaceManagerMediator.ManipulationService;
            }
        }
        /// <summary>
        /// Contains whole subtrees: locking an element adds all its descendants, and unlocking can
        /// re-add descendants that are still covered by another lock.
        /// </summary>
        public List<HierarchyTreeElement> LockTreeElements { get; } = new();

        /// <summary>
        /// Subscribes to remote property updates and to the tree-destroyed event as soon as the
        /// manager is created, so the mediator's services must already exist.
        /// </summary>
        public LockElementManager(SpaceManagerMediator spaceManagerMediator)
        {
            _spaceManagerMediator = spaceManagerMediator;
            _hierarchySynchronizationMediator.RemoteHierarchyElementPropertyUpdateApplied += HierarchySyncMediator_RemotePropertyUpdateApplied;
            _hierarchyService.Register(HierarchyStatus.BeforeTreeDestroyed, HierarchyService_BeforeTreeDestroyed);
        }

        /// <summary>
        /// Only the space tree is handled. Each of its elements in the lock list is reparented back
        /// under its tree parent's model node (when it has a parent) and removed from the list.
        /// </summary>
        private void HierarchyService_BeforeTreeDestroyed(BaseTreeEventArgs args)
        {
            HierarchyTree tree = args.HierarchyTree;
            if (tree.HierarchyTreeType != HierarchyTreeType.SpaceTree)
            {
                return;
            }

            foreach (HierarchyTreeElement element in tree.HierarchyNodes)
            {
                if (LockTreeElements.Contains(element))
                {
                    if (element.ParentHierarchyTreeNode is not null)
                    {
                        // Passing true keeps the world position and rotation, so the object does
                        // not jump when it moves back under its parent.
                        element.ModelNode.SetParent(element.ParentHierarchyTreeNode.ModelNode, true);
                    }
                    LockTreeElements.Remove(element);
                }
            }
        }

        /// <summary>
        /// Reacts only to ElementLockProperty changes; updates to every other property type are
        /// ignored.
        /// </summary>
        private void HierarchySyncMediator_RemotePropertyUpdateApplied(Type changedPropertyType, bool logsUserAction)
        {
            if (changedPropertyType != typeof(ElementLockProperty))
            {
                return;
            }

            OnRemoteLockPropertyUpdate(logsUserAction);
        }

        /// <summary>
        /// On a client with a prior snapshot, the remote change is logged first, against the
        /// current shared sets. Then the list rows are refreshed, and every element in the shared
        /// sets is run through the local lock bookkeeping. Elements already matching their set
        /// return early there.
        /// </summary>
        private void OnRemoteLockPropertyUpdate(bool logUserAction)
        {
            // Only non-host roles log undo actions, here and in the other entry points.
            bool isClient = _multiUserService.Role != MultiUserRole.Host;
            bool areBeforeLockElementsValid = _beforeLockState is not null;

            if (logUserAction && isClient && areBeforeLockElementsValid)
            {
                UndoRedoLockChangeContainer after = new(ElementLockProperty.AllLockElements, ElementLockProperty.AllUnlockElements);
                LogUndoableActionForLock(this, _beforeLockState, after);
                _beforeLockState = after;
            }

            _spaceManagerMediator.UpdateListItemsProperties();

            HashSet<HierarchyTreeElement> lockedElements = ElementLockProperty.AllLockElements;
            HashSet<HierarchyTreeElement> unlockedElements = ElementLockProperty.AllUnlockElements;

            // Sirenix's ForEach extension calls the bookkeeping once for each element of the
            // shared sets.
            lockedElements.ForEach(element => UpdateLockUnlockElementsList(element, true));
            unlockedElements.ForEach(element => UpdateLockUnlockElementsList(element, false));

            _manipulationPanelMediator.UpdateGui();
        }

        /// <summary>
        /// On a client, the before snapshot is retaken even if the value already matches and the
        /// method returns early. The next logged action then starts from the current shared state.
        /// </summary>
        public void Gui_LockUnlock(HierarchyTreeElement element, bool isToggled)
        {
            bool isClient = _multiUserService.Role != MultiUserRole.Host;
            if (isClient)
            {
                _beforeLockState = new UndoRedoLockChangeContainer
                             (ElementLockProperty.AllLockElements,
                             ElementLockProperty.AllUnlockElements);
            }

            ElementLockProperty lockProperty = element.GetProperty<ElementLockProperty>();
            // When the value already equals the request, nothing changes and no undo action is
            // logged.
            if (lockProperty.Value == isToggled)
            {
                // nothing to do here
                return;
            }

            lockProperty.Value = isToggled;
            UpdateLockUnlockElementsList(element, isToggled);
            _manipulationPanelMediator.UpdateGui();

            if (isClient)
            {
                UndoRedoLockChangeContainer after = new(ElementLockProperty.AllLockElements, ElementLockProperty.AllUnlockElements);
                LogUndoableActionForLock(this, _beforeLockState, after);
                _beforeLockState = after;
            }
        }

        public void Gui_UnlockedAll()
        {
            // Iterates over a copy, so the loop does not enumerate the shared set while each
            // element's lock value is being set to false.
            HashSet<HierarchyTreeElement> lockedElements = new(ElementLockProperty.AllLockElements);

            bool isClient = _multiUserService.Role != MultiUserRole.Host;
            if (isClient)
            {
                _beforeLockState = new UndoRedoLockChangeContainer
                             (ElementLockProperty.AllLockElements,
                             ElementLockProperty.AllUnlockElements);
            }
            
            foreach (HierarchyTreeElement unlockedElement in lockedElements)
            {
                unlockedElement.GetProperty<ElementLockProperty>().Value = false;
                UpdateLockUnlockElementsList(unlockedElement, false);
            }

            if (isClient)
            {
                UndoRedoLockChangeContainer after = new(ElementLockProperty.AllLockElements, ElementLockProperty.AllUnlockElements);
                LogUndoableActionForLock(this, _beforeLockState, after);
                _beforeLockState = after;
            }

            _manipulationPanelMediator.UpdateGui();
        }

        /// <summary>
        /// Wraps the two snapshots in an undoable action whose undo and redo both call
        /// HandleUndoRedoLockState.
        /// </summary>
        private void LogUndoableActionForLock(object sender, UndoRedoLockChangeContainer before, UndoRedoLockChangeContainer after)
        {
            UndoableHierarchyTreeLockAction action = new(before, after, HandleUndoRedoLockState, this);

            _undoRedoMediator.Actions.LogAction(action);
        }

        /// <summary>
        /// Moves to the target snapshot by changing only the differences from the current shared
        /// sets. For example, if A is currently locked and to.LockedElements is {A, B}, only B is
        /// locked here. Afterwards the list rows are refreshed, and on a client the snapshot is
        /// retaken so the next logged action starts from the restored state.
        /// </summary>
        private void HandleUndoRedoLockState(UndoRedoLockChangeContainer from, UndoRedoLockChangeContainer to)
        {
            IEnumerable<HierarchyTreeElement> toLockElements = to.LockedElements.Except(ElementLockProperty.AllLockElements);
            IEnumerable<HierarchyTreeElement> toUnlockElements = to.UnlockedElements.Except(ElementLockProperty.AllUnlockElements);

            foreach (HierarchyTreeElement tolockElement in toLockElements)
            {
                tolockElement.GetProperty<ElementLockProperty>().SetValue(true, true);
                UpdateLockUnlockElementsList(tolockElement, true);
            }

            foreach (HierarchyTreeElement toUnlockElement in toUnlockElements)
            {
                toUnlockElement.GetProperty<ElementLockProperty>().SetValue(false, true);
                UpdateLockUnlockElementsList(toUnlockElement, false);
            }

            _spaceManagerMediator.UpdateListItemsProperties();
            
            bool isClient = _multiUserService.Role != MultiUserRole.Host;
            if (isClient)
            {
                _beforeLockState = new UndoRedoLockChangeContainer
                                (ElementLockProperty.AllLockElements,
                                ElementLockProperty.AllUnlockElements);
            }
        }

        /// <summary>
        /// Expects element.AllChildren to include element itself; the unlock branch's item !=
        /// element test relies on this.
        /// </summary>
        private void UpdateLockUnlockElementsList(HierarchyTreeElement element, bool isLock)
        {
            List<HierarchyTreeElement> elements = new List<HierarchyTreeElement>();
            elements.AddRange(element.AllChildren);

            if (isLock)
            {
                // Locking an element already in the list, directly or through a locked ancestor,
                // changes nothing, and LockObjects is not rebuilt.
                if (LockTreeElements.Contains(element))
                {
                    return;
                }

                List<HierarchyTreeElement> toLock = elements.Where(g => !LockTreeElements.Contains(g)).ToList();
                LockTreeElements.AddRange(toLock);
                
                // Tree roots stay where they are. Any other locked node is parented to the app
                // world transform with its world pose kept, so moving its former parent no longer
                // moves it.
                if (element.ParentHierarchyTreeNode is not null)
                {
                    element.ModelNode.SetParent(_appWorldTransform, true);
                }
            }
            else
            {
                // Unlocking an element that is not in the list returns before LockObjects is
                // rebuilt.
                if (!LockTreeElements.Contains(element))
                {
                    return;
                }

                if (element.ParentHierarchyTreeNode is not null)
                {
                    element.ModelNode.SetParent(element.ParentHierarchyTreeNode.ModelNode, true);
                }
                
                foreach (HierarchyTreeElement e in elements)
                {
                    LockTreeElements.Remove(e);
                }
                
                // After the subtree is removed, an item is added back if one of its parents is
                // still in the list or if it is itself locked and is not the element being
                // unlocked. For example, if A is unlocked while its child B is individually
                // locked, B is re-added. A child of B is re-added only if B is already back in the
                // list when that child is checked.
                foreach (HierarchyTreeElement item in elements)
                {
                    if (item.AllParents.Count(parent => LockTreeElements.Contains(parent)) > 0
                        || (item != element && item.GetProperty<ElementLockProperty>().Value))
                    {
                        LockTreeElements.Add(item);
                    }
                }

                _manipulationPanelMediator.ReleaseLockedObjectFromLockedObjectToManipulateList(element);
            }

            // LockObjects is cleared and refilled, so after every call that reaches this point it
            // exactly matches the model transforms in LockTreeElements.
            List<Transform> lockedObjects = LockTreeElements.ConvertAll(i => i.ModelNode);
            _manipulationService.LockObjects.Clear();
            _manipulationService.LockObjects.AddRange(lockedObjects);
        }
    }
    
    /// <summary>
    /// An undo/redo entry whose before and after values are lock/unlock snapshots, applied through
    /// the handler passed in by LockElementManager.
    /// </summary>
    public class UndoableHierarchyTreeLockAction : UndoableUserActionBase<UndoRedoLockChangeContainer>
    {
        public UndoableHierarchyTreeLockAction(UndoRedoLockChangeContainer before, UndoRedoLockChangeContainer after, UndoRedoHandler<UndoRedoLockChangeContainer> handler, object sender)
            : base(before, after, handler, sender)
        {
        }

        // overridable values
        public override bool BeforeEqualsAfter() => Before.Equals(After);
        /// <summary>
        /// No entries are removed, so snapshots keep elements as they were recorded.
        /// </summary>
        public override void RemoveInvalidEntries()
        {
        }

        /// <summary>
        /// Copies use the copy constructor, which builds new sets, so later edits to the shared
        /// lock sets do not change stored states.
        /// </summary>
        protected override UndoRedoLockChangeContainer CopyValue(UndoRedoLockChangeContainer value) => new UndoRedoLockChangeContainer(value);
    }

    /// <summary>
    /// A snapshot of the locked and unlocked element sets. Both constructors copy their input into
    /// new HashSets, so a snapshot does not follow later changes to its source.
    /// </summary>
    public class UndoRedoLockChangeContainer
    {
        public readonly HashSet<HierarchyTreeElement> LockedElements;
        public readonly HashSet<HierarchyTreeElement> UnlockedElements;

        public UndoRedoLockChangeContainer(UndoRedoLockChangeContainer copy)
        {
            LockedElements = new HashSet<HierarchyTreeElement>(copy.LockedElements);
            UnlockedElements = new HashSet<HierarchyTreeElement>(copy.UnlockedElements);
        }

        /// <summary>
        /// The second parameter has the same name as the field, so the field is assigned through
        /// this.
        /// </summary>
        public UndoRedoLockChangeContainer(IEnumerable<HierarchyTreeElement> lockedElements, IEnumerable<HierarchyTreeElement> UnlockedElements)
        {
            LockedElements = new HashSet<HierarchyTreeElement>(lockedElements);
            this.UnlockedElements = new HashSet<HierarchyTreeElement>(UnlockedElements);
        }
    }
}
