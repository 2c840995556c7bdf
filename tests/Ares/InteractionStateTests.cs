using System.Collections.Generic;
using CalriNia.ARES.Systems.ObjectInteraction;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.Player.Ares;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.Ares
{
    /// <summary>
    /// The object-interaction state machine as the scene's state handler runs it: it starts once CalnoDex's services and
    /// input handlers are up, begins Uninitialized, announces each state change to the panels (a quiet update does not),
    /// records the state it came from, keeps its state for an unknown one, and announces the initial state again when a
    /// mediator reports its initialization finished.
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
