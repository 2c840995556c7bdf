using System.Collections.Generic;
using CalriNia.ARES.Systems.ObjectInteraction;
using CalriNia.ARES.Systems.ObjectInteraction.Manipulation;
using CalriNia.ARES.Systems.ObjectInteraction.Selection;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.Player.Ares;
using CalriNia.VeldeLin.Core.Mediators;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.Ares
{
    /// <summary>
    /// The object-interaction state machine as the scene's state handler runs it: it starts once CalnoDex's services and
    /// input handlers are up, begins Uninitialized, announces each state change to the panels (a quiet update does not),
    /// records the state it came from, keeps its state for an unknown one, announces the initial state once all the window's
    /// mediators have reported their initialization finished, and again when a mediator reports it after that.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class InteractionStateTests
    {
        private readonly AresAppFixture _app;
        public InteractionStateTests(AresAppFixture app) => _app = app;

        [Fact]
        public void StateChangesAreAnnouncedWithTheirHistoryAndUnknownStatesAreRefused()
        {
            Assert.True(_app.AllServicesInitialized);
            var scene = new GameObject("Object interaction");
            scene.SetActive(false);
            var handler = scene.AddComponent<ObjectInteractionStateHandler>();
            // The scene's scene management mediator, whose confirmed models the handler listens to.
            SerializedData.Set(handler, "_sceneManagementMediator", _app.Session.SceneComponent<SceneManagementMediator>());
            // And the window's mediators, whose initialization it waits for.
            var mediators = new IStateManageableMediator[]
            {
                _app.Session.SceneComponent<ObjectInteractionMediator>(), _app.Session.SceneComponent<ManipulationPanelMediator>(),
                _app.Session.SceneComponent<SelectionPanelMediator>(),
            };
            SerializedData.Set(handler, "_objectInteractionMediator", mediators[0]);
            SerializedData.Set(handler, "_manipulationPanelMediator", mediators[1]);
            SerializedData.Set(handler, "_selectionPanelMediator", mediators[2]);
            var announced = new List<InteractionState>();
            handler.StateChanged += state => announced.Add(state.State);
            try
            {
                scene.SetActive(true);
                _app.Session.Tick(2);
                Assert.Equal(InteractionState.Uninitialized, handler.CurrentState.State);

                handler.ChangeState(null, InteractionState.Initialized);
                handler.UpdateState(InteractionState.SelectionTabSelected);
                handler.ChangeState(null, InteractionState.Selected);
                Assert.Equal(new[] { InteractionState.Initialized, InteractionState.Selected }, announced);
                Assert.Equal(InteractionState.Selected, handler.CurrentState.State);
                Assert.Equal(InteractionState.SelectionTabSelected, handler.CurrentState.LastState);

                // A state the handler does not hold leaves the current one.
                handler.UpdateState((InteractionState)42);
                Assert.Equal(InteractionState.Selected, handler.CurrentState.State);

                // Initialization is finished only once every one of the window's mediators has reported it.
                handler.UpdateInitializationFinished(mediators[2]);
                handler.UpdateInitializationFinished(mediators[1]);
                Assert.Equal(InteractionState.Selected, handler.CurrentState.State);
                handler.UpdateInitializationFinished(mediators[0]);
                Assert.Equal(InteractionState.Uninitialized, handler.CurrentState.State);
                Assert.Equal(InteractionState.Uninitialized, announced[^1]);

                handler.ChangeState(null, InteractionState.Selected);
                handler.UpdateInitializationFinished(null);
                Assert.Equal(InteractionState.Uninitialized, handler.CurrentState.State);
                Assert.Equal(InteractionState.Uninitialized, announced[^1]);
            }
            finally
            {
                Object.Destroy(scene);
                _app.Session.Tick(1);
            }
        }
    }
}
