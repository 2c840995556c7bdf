/*
 * Exercises the app's own undo/redo mediator with actions that move the local position of a fresh
 * GameObject. Move takes a snapshot of the transform, moves it and wraps both snapshots with Apply
 * into an action. The tests log these actions, undo and redo them, and record or count what
 * HistoryServiceUpdateEvent reports. Each test unsubscribes and destroys its GameObject in
 * finally.
 */
using System.Collections.Generic;
using CalriNia.ARES.Systems.UserActionsHistory;
using CalriNia.VeldeLin.Definitions.Transforms;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.AresShell
{
    /// <summary>
    /// The undo/redo front: outside a session a logged action goes to the local history, undo and redo apply it back and
    /// forth, and the history's state reaches the front's listeners; an action logged right after IgnoreNextUserAction is dropped.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class UndoRedoTests
    {
        private readonly AresAppFixture _app;
        public UndoRedoTests(AresAppFixture app) => _app = app;

        private static void Apply(List<TransformInfo> from, List<TransformInfo> to)
        {
            // Only localPosition is written back, taken from each TransformInfo in the second
            // list.
            foreach (var info in to) info.Transform.localPosition = info.LocalPosition;
        }

        private static UndoableManipulationAction Move(Transform target, Vector3 to)
        {
            // One snapshot is taken before the move and one after it. A new GameObject starts at
            // the origin, so the first move's before-snapshot is Vector3.zero, which is where undo
            // returns it.
            var before = new List<TransformInfo> { new TransformInfo(target) };
            target.localPosition = to;
            return new UndoableManipulationAction(before, new List<TransformInfo> { new TransformInfo(target) }, Apply, null);
        }

        [Fact]
        public void UndoAndRedoApplyALoggedActionAndReportTheHistoryState()
        {
            Assert.True(_app.AllServicesInitialized);
            var undoRedo = Object.FindObjectOfType<UndoRedoMediator>();
            var target = new GameObject("Moved").transform;
            var states = new List<(bool canUndo, bool canRedo)>();
            void OnState(bool canUndo, bool canRedo) => states.Add((canUndo, canRedo));
            undoRedo.HistoryServiceUpdateEvent += OnState;
            try
            {
                undoRedo.LogUserAction(Move(target, new Vector3(1, 2, 3)));
                // states[^1] is the latest notification: after logging, undo is possible and redo
                // is not.
                Assert.Equal((true, false), states[^1]);

                undoRedo.OnUndo();
                Assert.Equal(Vector3.zero, target.localPosition);
                Assert.Equal((false, true), states[^1]);

                undoRedo.OnRedo();
                Assert.Equal(new Vector3(1, 2, 3), target.localPosition);

                states.Clear();
                // Asking for the state raises the event once more with the unchanged (true,
                // false), which the single entry after Clear shows.
                undoRedo.Actions.GetHistoryServiceState();
                Assert.Equal((true, false), Assert.Single(states));
            }
            finally
            {
                undoRedo.HistoryServiceUpdateEvent -= OnState;
                // The history is the app's: the test's action leaves it.
                if (undoRedo.GetUserActionHistoryService().CanUndo) undoRedo.OnUndo();
                Object.Destroy(target.gameObject);
            }
        }

        [Fact]
        public void AnActionLoggedRightAfterIgnoreNextUserActionIsNotKept()
        {
            Assert.True(_app.AllServicesInitialized);
            var undoRedo = Object.FindObjectOfType<UndoRedoMediator>();
            var target = new GameObject("Stacked").transform;
            int updates = 0;
            void OnState(bool canUndo, bool canRedo) => updates++;
            undoRedo.HistoryServiceUpdateEvent += OnState;
            try
            {
                undoRedo.IgnoreNextUserAction();
                undoRedo.LogUserAction(Move(target, Vector3.one));
                // No update was raised for the ignored action.
                Assert.Equal(0, updates);

                // Only the one action is skipped.
                undoRedo.LogUserAction(Move(target, Vector3.up));
                Assert.Equal(1, updates);
                undoRedo.OnUndo();
                // The first move changed the transform even though it was not kept. The second
                // action's before-snapshot is therefore Vector3.one, and undo returns there, not
                // to zero.
                Assert.Equal(Vector3.one, target.localPosition);
            }
            finally
            {
                undoRedo.HistoryServiceUpdateEvent -= OnState;
                Object.Destroy(target.gameObject);
            }
        }
    }
}
