/*
 * Checks undo and redo through the registered user actions history service, using a minimal action
 * that holds an int. Each action records a before value and an after value and applies changes
 * through a local Apply handler, which logs each transition and updates a local value. The test
 * drives undo, redo, the dropping of the redo branch and the removal of an action whose object is
 * gone. It ends by undoing everything back to zero.
 */
using System.Collections.Generic;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.UserActionsHistoryService;
using Xunit;

namespace Tests.CalriNiaServices
{
    [Collection(AresAppCollection.Name)]
    public class UserActionsHistoryTests
    {
        private readonly AresAppFixture _app;
        public UserActionsHistoryTests(AresAppFixture app) => _app = app;

        /// <summary>An app action as 035's are made: a value changed from before to after, applied by a handler.</summary>
        private sealed class ValueChange : UndoableUserActionBase<int>
        {
            /// <summary>
            /// Tells whether the action's object still exists. When no check is passed, it always
            /// answers true.
            /// </summary>
            private readonly System.Func<bool> _stillExists;
            public ValueChange(int before, int after, UndoRedoHandler<int> handler, System.Func<bool> stillExists = null)
                : base(before, after, handler, null) => _stillExists = stillExists ?? (() => true);
            /// <summary>
            /// An int is a value type, so the copy is the value itself.
            /// </summary>
            protected override int CopyValue(int value) => value;
            public override bool BeforeEqualsAfter() => Before == After;
            /// <summary>
            /// Marking the action invalid makes the history drop it instead of undoing it.
            /// </summary>
            public override void RemoveInvalidEntries() { if (!_stillExists()) IsValid = false; }
        }

        [Fact]
        public void UndoRedoThroughTheRegisteredServiceDropsUnchangedAndInvalidActions()
        {
            Assert.True(_app.AllServicesInitialized);
            var history = CalnoDex.GetService<ICalriNiaUserActionsHistoryService>();
            int value = 0;
            var applied = new List<(int from, int to)>();
            // Every undo or redo arrives here as a (from, to) pair, and value follows the latest
            // target.
            void Apply(int from, int to) { applied.Add((from, to)); value = to; }

            history.AddAction(new ValueChange(0, 1, Apply));
            history.AddAction(new ValueChange(1, 1, Apply)); // changes nothing: not recorded
            history.AddAction(new ValueChange(1, 2, Apply));
            // Adding an action does not apply it, so the test sets value to the newest after-value
            // itself.
            value = 2;

            // Undoing 1→2 applies (2, 1), and then undoing 0→1 applies (1, 0). The 1→1 action was
            // never recorded, so nothing is left to undo after these two.
            history.Undo();
            Assert.Equal(1, value);
            history.Undo();
            Assert.Equal(0, value);
            Assert.False(history.CanUndo);
            // Redo applies 0→1 again, and the 1→2 action stays redoable.
            history.Redo();
            Assert.Equal(1, value);
            Assert.True(history.CanRedo);

            // A new action clears the redo branch.
            history.AddAction(new ValueChange(1, 5, Apply));
            value = 5;
            Assert.False(history.CanRedo);

            // An action whose object is gone is removed, not undone.
            bool exists = true;
            history.AddAction(new ValueChange(5, 9, Apply, () => exists));
            exists = false;
            applied.Clear();
            history.Undo();
            // The invalid 5→9 action is removed without being applied. The undo therefore reaches
            // the 1→5 action and applies (5, 1).
            Assert.Equal(new[] { (5, 1) }, applied);

            while (history.CanUndo) history.Undo();
            Assert.Equal(0, value);
        }
    }
}
