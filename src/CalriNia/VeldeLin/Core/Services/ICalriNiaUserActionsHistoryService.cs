/*
 * Defines an undo/redo history contract: actions are added with AddAction and stepped through with
 * Undo and Redo, while generic queries look up actions by their ICalriNiaUserAction type.
 */
using System;
using CalriNia.VeldeLin.Definitions.UserActionsHistoryService;
using Microsoft.MixedReality.Toolkit;
using UnityEngine;


namespace CalriNia.VeldeLin.Core.Services
{
    public interface ICalriNiaUserActionsHistoryService : IVeldeLinService
    {
        event Action<bool, bool> UpdatedStacksEvent;
        bool CanUndo { get; }
        bool CanRedo { get; }
        void UndoUntilLast<T>() where T : ICalriNiaUserAction;
        void AddAction(ICalriNiaUserAction action);
        void Undo();
        void Redo();
        void RemoveInvalidEntries();
        bool UndoContainsAnySinceLast<TBookmark, TSearch>() where TBookmark : ICalriNiaUserAction where TSearch : ICalriNiaUserAction;
        bool UndoContains<T>() where T : ICalriNiaUserAction;
        /// <summary>
        /// Setup happens in this method rather than at construction, so an implementation receives
        /// its profile and interface Type only when this is called.
        /// </summary>
        void Initialize(BaseCalriNiaUserActionsHistoryServiceConfiguration userActionHistoryProfile, Type userActionHistoryInterface);
    }
}
