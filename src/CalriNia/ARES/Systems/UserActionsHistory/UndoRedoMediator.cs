/*
 * Connects the GUI and other systems to the user-action history service and keeps undo/redo
 * working across a multi-user session. Only a non-client peer changes the history. A client's
 * undo, redo and state requests go out as remote calls that the host executes, and actions logged
 * through the GUI actions are dropped on a client. Stack changes are raised through
 * HistoryServiceUpdateEvent locally and, on the host, echoed to remote peers. Initialize must run
 * before any other member, since it builds the actions object and looks up the services. A
 * destroyed hierarchy tree triggers pruning of the history.
 */
using System;
using CalriNia.ARES.Systems.ObjectInteraction.CrossSection;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.VeldeLin.Definitions.UserActionsHistoryService;
using CalriNia.Services.HierarchyService;
using CalriNia.Services.MultiUser;
using UnityEngine;
using Application = CalriNia.VeldeLin.Core.Application;

namespace CalriNia.ARES.Systems.UserActionsHistory
{
    public class
        UndoRedoMediator : BaseCalnoDexMediator
    {
        private ICalriNiaUserActionsHistoryService _userActionHistoryService;
        private IHierarchyService _hierarchyService;
        private MultiUserService _multiUserService;
        
        private UndoRedoActions _guiActions;

        public UndoRedoActions Actions => _guiActions;

        public event Action<bool, bool> HistoryServiceUpdateEvent;
        
        /// <summary>
        /// One-shot flag set by IgnoreNextUserAction and cleared by the next LogUserAction, which
        /// then discards that action. Two calls in a row still skip only one action.
        /// </summary>
        private bool _ignoreNextAction;

        public override void Initialize()
        {
            base.Initialize();

            // Logging goes through LogClientAction so the role check applies. Undo, Redo and state
            // requests are routed by role as well.
            _guiActions = new UndoRedoActions(LogClientAction, Undo, Redo, GetHistoryServiceState);
            
            // A failed lookup is logged but does not stop initialization.
            if (!InitializeDependencies())
                Debug.LogError("Could not get all dependencies!", this);
        }

        public ICalriNiaUserActionsHistoryService GetUserActionHistoryService()
            => _userActionHistoryService;

        public void OnUndo() => Actions.Undo?.Invoke();
        public void OnRedo() => Actions.Redo?.Invoke();

        public void IgnoreNextUserAction()
            => _ignoreNextAction = true;

        public void LogUserAction<T>(T userAction) where T : ICalriNiaUserAction
        {
            if (_ignoreNextAction)
            {
                _ignoreNextAction = false;
                return;
            }
            
            // This runs LogClientAction, so on a client the action is dropped.
            Actions.LogAction.Invoke(userAction);
        }

        public bool UndoStackContainsAny<T>() where T : ICalriNiaUserAction
            => _userActionHistoryService.UndoContains<T>();
        
        public bool UndoStackContainsAnySinceLast<TBookmark, TSearch>() where TBookmark : ICalriNiaUserAction where TSearch : ICalriNiaUserAction
            => _userActionHistoryService.UndoContainsAnySinceLast<TBookmark, TSearch>();

        /// <summary>
        /// A null condition means proceed. A false condition or the Client role leaves the stack
        /// untouched.
        /// </summary>
        public void UndoUntilLast<T>(Func<bool> condition = null)
            where T : ICalriNiaUserAction
        {
            if (condition != null && !condition())
                return;

            if (_multiUserService.Role != MultiUserRole.Client)
                _userActionHistoryService.UndoUntilLast<T>();
        }

        private void LogClientAction(ICalriNiaUserAction action)
        {
            if (_multiUserService.Role != MultiUserRole.Client)
                LogAction(action);
        }

        /// <summary>
        /// Adds to the history directly, without the role check that LogClientAction applies.
        /// </summary>
        public void LogAction(ICalriNiaUserAction action)
            => _userActionHistoryService.AddAction(action);

        private void GetHistoryServiceState()
        {
            // Any role other than Client answers from the local service. A client asks the host
            // and waits for RPC_SendHistoryServiceStateToClient.
            if (_multiUserService.Role != MultiUserRole.Client)
            {
                HistoryServiceUpdateEvent?.Invoke(_userActionHistoryService.CanUndo, _userActionHistoryService.CanRedo);
            }
            else
            {
                _multiUserService.RemoteMethod(
                    this,
                    nameof(RPC_RequestHistoryServiceState), 
                    _multiUserService.LocalConnectionId
                );
            }
        }

        [ContextMenu("Undo")]
        private void Undo()
        {
            // A client asks the host through RPC_Undo instead of changing its own history. Every
            // other role undoes locally.
            if (_multiUserService.Role == MultiUserRole.Client)
                _multiUserService.RemoteMethod(this, nameof(RPC_Undo));
            else
                _userActionHistoryService.Undo();
        }

        [ContextMenu("Redo")]
        private void Redo()
        {
            // Same routing as Undo, through RPC_Redo.
            if (_multiUserService.Role == MultiUserRole.Client)
                _multiUserService.RemoteMethod(this, nameof(RPC_Redo));
            else
                _userActionHistoryService.Redo();
        }

        /// <summary>
        /// Stops at the first failing lookup and leaves the later service fields null. The lookup
        /// order is history, then multi-user, then hierarchy.
        /// </summary>
        private bool InitializeDependencies()
        {
            if (!InitializeUserActionsHistoryService())
                return false;
            if (!InitializeMultiUserService())
                return false;
            if (!InitializeHierarchyService())
                return false;

            return true;
        }

        private bool InitializeHierarchyService()
        {
            _hierarchyService = Application.CalnoDex.GetService<IHierarchyService>();
            if (_hierarchyService == null)
            {
                Debug.LogError("Couldn't get HierarchyService!", this);
                return false;
            }
            
            // Each destroyed hierarchy tree makes the history service drop its invalid entries.
            _hierarchyService.Register(HierarchyStatus.Destroyed, OnHierarchyTreeDestroyed);
            
            return _hierarchyService != null;
        }
        
        private bool InitializeUserActionsHistoryService()
        {
            _userActionHistoryService = Application.CalnoDex.GetService<ICalriNiaUserActionsHistoryService>();
            if (_userActionHistoryService == null)
            {
                Debug.LogError("Couldn't get UserActionHistoryService!", this);
                return false;
            }

            _userActionHistoryService.UpdatedStacksEvent += OnHistoryServiceUpdate;
            return true;
        }

        private bool InitializeMultiUserService()
        {
            // Because of the as-cast, a service that implements the interface through another
            // class counts as missing.
            _multiUserService = Application.CalnoDex.GetService<ICalriNiaMultiUserService>() as MultiUserService;
            if (_multiUserService == null)
            {
                Debug.LogError("Could not get MultiUserService!", this);
                return false;
            }
            
            return true;
        }

        private void OnHistoryServiceUpdate(bool canUndo, bool canRedo)
        {
            HistoryServiceUpdateEvent?.Invoke(canUndo, canRedo);
            
            // Only the host echoes changes, so clients learn the stack state they cannot read
            // locally.
            if(_multiUserService.Role == MultiUserRole.Host)
                _multiUserService.RemoteMethod(this, nameof(RPC_OnHistoryServiceUpdate), canUndo, canRedo);
        }

        private void OnHierarchyTreeDestroyed(BaseTreeEventArgs args)
        {
            _userActionHistoryService.RemoveInvalidEntries();
        }

        private void RPC_Undo()
        {
            // Non-host peers that receive this call ignore it, so only the host's history changes.
            if (_multiUserService.Role != MultiUserRole.Host)
                return;
            
            _userActionHistoryService.Undo();
        }

        private void RPC_Redo()
        {
            if (_multiUserService.Role != MultiUserRole.Host)
                return;
            
            _userActionHistoryService.Redo();
        }

        private void RPC_OnHistoryServiceUpdate(bool canUndo, bool canRedo)
        {
            HistoryServiceUpdateEvent?.Invoke(canUndo, canRedo);
        }

        private void RPC_RequestHistoryServiceState(int requesterID)
        {
            if (_multiUserService.Role != MultiUserRole.Host)
                return;
            
            // The requester's id is sent back so RPC_SendHistoryServiceStateToClient can tell
            // which peer asked.
            _multiUserService.RemoteMethod(this, nameof(RPC_SendHistoryServiceStateToClient), requesterID, _userActionHistoryService.CanUndo, _userActionHistoryService.CanRedo);
        }

        private void RPC_SendHistoryServiceStateToClient(int requesterID, bool canUndo, bool canRedo)
        {
            // Any peer that receives the reply without having asked ignores it. For example, if
            // peer 3 asked, peer 5 drops the reply and only peer 3 raises the event.
            if (requesterID != _multiUserService.LocalConnectionId)
                return;
            
            HistoryServiceUpdateEvent?.Invoke(canUndo, canRedo);
        }
    }
}
