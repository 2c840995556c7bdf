/*
 * Drives the object-interaction window the way a user would: each test opens it through the hand
 * menu's right-hand buttons, clicks its buttons, and then checks the selection service, the
 * interaction state handler or the model's pose. WithWindow handles opening, running the test's
 * clicks and closing, and it undoes every history step so that the next test in the shared app
 * starts with an empty selection. The move tests also hold the model root's start position, and in
 * their finally blocks they reset manipulations and the scene-changed tracker, because the app and
 * its model are shared by the whole collection.
 */
using System.Linq;
using CalriNia.ARES.Systems.HandMenu;
using CalriNia.ARES.Systems.ObjectInteraction;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using Microsoft.MixedReality.Toolkit.Utilities;
using Tests.AresShell;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.Ares
{
    /// <summary>
    /// The object-interaction window, opened by the hand menu's interaction button, on the imported model: its select-all,
    /// deselect, invert, undo and redo buttons, and its manipulation tabs' panel.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class InteractionWindowTests
    {
        private readonly AresAppFixture _app;
        public InteractionWindowTests(AresAppFixture app) => _app = app;

        /// <summary>
        /// Sorted by model name, so the tests can compare against fixed arrays whatever order the
        /// selection was made in; this is an empty array when nothing is selected.
        /// </summary>
        private string[] Selected() =>
            CalnoDex.GetService<ICalriNiaSelectionService>().CurrentlySelectedHierarchyElements.Select(e => e.ModelName).OrderBy(n => n).ToArray();

        /// <summary>Opens the window from the hand menu, runs the user's clicks on it and closes it again.</summary>
        private void WithWindow(System.Action<GameObject> clicks)
        {
            Assert.True(_app.AllServicesInitialized);
            var model = ImportedModel.Pump(_app);
            var handMenu = _app.Session.Container.Resolve<HandMenubarMediator>();
            // The right hand is set before opening, so the buttons clicked below are the ones
            // whose names end in _RightHand.
            handMenu.SetCurrentHandedness(Handedness.Right);
            handMenu.OpenGUI();
            GameObject bar = handMenu.HandMenubarController.GetMenuObject();
            try
            {
                _app.Session.Click(bar.Button("menubarToggleAction"));
                // The animation's completion callback is called directly after the toggle click,
                // so the menubar counts as open without waiting for the animation frames.
                bar.GetComponent<HandMenubarGUIElement>().OpenMenubarAnimationCompleted();
                _app.Session.Click(bar.Button("interactionMenuAction_RightHand"));
                // This fails the test here if the interaction button did not open the window,
                // rather than later inside the clicks.
                var window = Object.FindObjectOfType<ObjectInteractionPanel>();
                Assert.NotNull(window);
                clicks(window.gameObject);
            }
            finally
            {
                // This runs in finally, so a failed assertion still closes the window and the menu
                // and empties the undo history for the tests that follow.
                _app.Session.InFrame(() => _app.Session.SceneComponent<ObjectInteractionMediator>().CloseGUI());
                handMenu.CloseGUI();
                // The app's history is shared by its tests: the clicks' selections are taken back.
                var history = CalnoDex.GetService<ICalriNiaUserActionsHistoryService>();
                while (history.CanUndo) _app.Session.InFrame(history.Undo);
                // Two ticks let the closing and the undos take effect before the next test runs.
                _app.Session.Tick(2);
            }
        }

        [Fact]
        public void SelectAllSelectsTheModelAndDeselectClearsIt()
        {
            WithWindow(window =>
            {
                _app.Session.Click(window.Button("_selectAllButton"));
                // Select-all selects only the model's root, so exactly one name comes back and not
                // its parts.
                Assert.Equal(new[] { ImportedModel.Pump(_app).LocalModelData.Roots[0].name }, Selected());
                _app.Session.Click(window.Button("_resetSelectionButton"));
                Assert.Empty(Selected());
            });
        }

        [Fact]
        public void InvertSelectsThePartsNotSelected()
        {
            WithWindow(window =>
            {
                // The selection is cleared first, so the inversion starts from nothing and selects
                // every part, which comes back sorted as Cover, Housing.
                _app.Session.Click(window.Button("_resetSelectionButton"));
                _app.Session.Click(window.Button("_invertSelectionButton"));
                Assert.Equal(new[] { "Cover", "Housing" }, Selected());
            });
        }

        [Fact]
        public void UndoAndRedoTakeASelectionBackAndAgain()
        {
            WithWindow(window =>
            {
                _app.Session.Click(window.Button("_resetSelectionButton"));
                _app.Session.Click(window.Button("_invertSelectionButton"));
                // The undo takes back the inversion and leaves the cleared selection; TickUntil
                // allows up to 5 ticks for the change to arrive.
                _app.Session.Click(window.Button("UndoButton"));
                Assert.True(_app.Session.TickUntil(() => Selected().Length == 0, 5));
                _app.Session.Click(window.Button("RedoButton"));
                // The failure message lists whatever is selected at that moment.
                Assert.True(_app.Session.TickUntil(() => Selected().Length == 2, 5), string.Join(",", Selected()));
            });
        }

        [Fact]
        public void TheMoveTabsXLockToggleShowsTheLabelOfItsValueAsItIsClicked()
        {
            _app.Session.WithoutExceptions(() => WithWindow(window =>
            {
                _app.Session.Click(window.Button("_selectAllButton"));
                // Inactive children are searched too; Single throws unless exactly one header has
                // that name, and the move tool is its first tab.
                var moveTab = window.GetComponentsInChildren<CalriNia.ARES.GlobalGUI.HeaderTabs.FlatHeader>(true)
                    .Single(h => h.name == "_manipulationFlatHeader").Tabs[0].Tab.gameObject.Button("Button");
                _app.Session.Click(moveTab);
                var x = window.GetComponentInChildren<CalriNia.ARES.Systems.ObjectInteraction.Manipulation.ManipulationPanel>()
                    .GetComponentsInChildren<CalriNia.ARES.GlobalGUI.Toggles.Toggle>(true).Single(t => t.name == "_xButton");
                // Reads a private instance field of the toggle by reflection, here its label text
                // or its clickable interactable.
                Component Part(string field) => (Component)typeof(CalriNia.ARES.GlobalGUI.Toggles.Toggle)
                    .GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(x);
                // This compares the localization key rather than the rendered text, so the check
                // holds in any language.
                string Label() => Part("_text").GetComponent<UnityEngine.Localization.Components.LocalizeStringEvent>().StringReference.TableEntryReference.Key;
                // Unlocked, its first label; clicked, it locks the axis and shows its second; clicked again, the first.
                Assert.Equal(x.LocaIDs[0], Label());
                _app.Session.Click(Part("_interactable"));
                Assert.True(x.SelectedValue);
                Assert.Equal(x.LocaIDs[1], Label());
                _app.Session.Click(Part("_interactable"));
                Assert.Equal(x.LocaIDs[0], Label());
                // The tab is pressed again to leave the move tool before WithWindow closes the
                // window.
                _app.Session.Click(moveTab);
            }));
        }

        [Fact]
        public void TheMoveTabsPlusButtonMovesTheSelectedModelByTheFixedStepAlongItsAxis()
        {
            // The start position is taken before the window opens, so the later step can be
            // measured from it.
            var root = ImportedModel.Pump(_app).LocalModelData.Roots[0];
            var start = root.position;
            try
            {
                WithWindow(window =>
                {
                    _app.Session.Click(window.Button("_selectAllButton"));
                    // The manipulation header's first tab: the move tool, whose panel opens in the window.
                    var moveTab = window.GetComponentsInChildren<CalriNia.ARES.GlobalGUI.HeaderTabs.FlatHeader>(true)
                        .Single(h => h.name == "_manipulationFlatHeader").Tabs[0].Tab.gameObject.Button("Button");
                    var modes = _app.Session.SceneComponent<ObjectInteractionStateHandler>();
                    // Recorded so the check below can show that the tool's state remembers this
                    // one as its LastState.
                    var before = modes.CurrentState.State;
                    _app.Session.Click(moveTab);
                    // The tool's state keeps the state it came from.
                    Assert.Equal(InteractionState.ManipulationTabSelected, modes.CurrentState.State);
                    Assert.Equal(before, modes.CurrentState.LastState);
                    var panel = window.GetComponentInChildren<CalriNia.ARES.Systems.ObjectInteraction.Manipulation.ManipulationPanel>();
                    Assert.NotNull(panel);
                    _app.Session.Click(panel.gameObject.Button("_movePlusButton"));
                    // The first fixed step (1 cm) along the first axis (x).
                    Assert.True(Vector3.Distance(start + new Vector3(0.01f, 0, 0), root.position) < 1e-5f, root.position.ToString());
                    // The tab pressed again leaves the tool, back to the selected state.
                    _app.Session.Click(moveTab);
                    // GetComponentInChildren skips inactive objects, so null here means the panel
                    // is gone or hidden.
                    Assert.Null(window.GetComponentInChildren<CalriNia.ARES.Systems.ObjectInteraction.Manipulation.ManipulationPanel>());
                    Assert.Equal(InteractionState.Selected, modes.CurrentState.State);
                    Assert.Equal(InteractionState.ManipulationTabSelected, modes.CurrentState.LastState);
                });
            }
            finally
            {
                // The app's model is shared by its tests: its manipulation is taken back as the panel's reset does.
                CalnoDex.GetService<ICalriNiaManipulationService>().ResetAllManipulations(out _, out _);
                // After the model is put back, the scene's changed-object tracking is reset as
                // well.
                _app.Session.Container.Resolve<CalriNia.ARES.Systems.SceneManagement.SceneChangedObjectManager>().Reset();
            }
        }
    }
}
