using System.Linq;
using CalriNia.ARES.GlobalGUI.HeaderTabs;
using CalriNia.ARES.Systems.HandMenu;
using CalriNia.ARES.Systems.ObjectInteraction;
using CalriNia.ARES.Systems.ObjectInteraction.Manipulation;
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
    /// A drag of the imported model under the stepwise constraint, chosen on the manipulation panel of the interaction window: the
    /// move tool's widget hands the manipulation its position on every frame of the drag, and the model stands at the step nearest
    /// to the offset from where the drag started, however many updates the drag had.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class StepwiseDragTests
    {
        private readonly AresAppFixture _app;
        public StepwiseDragTests(AresAppFixture app) => _app = app;

        [Fact]
        public void ADragOnTheMoveWidgetStandsOnTheStepNearestToItsOffsetFromTheStart()
        {
            Assert.True(_app.AllServicesInitialized);
            var root = ImportedModel.Pump(_app).LocalModelData.Roots[0];
            var start = root.position;
            var handMenu = _app.Session.Container.Resolve<HandMenubarMediator>();
            handMenu.SetCurrentHandedness(Handedness.Right);
            handMenu.OpenGUI();
            GameObject bar = handMenu.HandMenubarController.GetMenuObject();
            var hand = new RightHand(_app);
            try
            {
                _app.Session.Click(bar.Button("menubarToggleAction"));
                bar.GetComponent<HandMenubarGUIElement>().OpenMenubarAnimationCompleted();
                _app.Session.Click(bar.Button("interactionMenuAction_RightHand"));
                var window = Object.FindObjectOfType<ObjectInteractionPanel>().gameObject;
                _app.Session.Click(window.Button("_selectAllButton"));
                _app.Session.Click(window.GetComponentsInChildren<FlatHeader>(true).Single(h => h.name == "_manipulationFlatHeader").Tabs[0].Tab.gameObject.Button("Button"));
                var panel = window.GetComponentInChildren<ManipulationPanel>().transform;
                // The constraint's next choice (free, stepwise) and the move step's (1 cm, 10 cm).
                _app.Session.Click(panel.Find("_constraintToggle/_circularToggle/_nextButton"));
                _app.Session.Click(panel.Find("_moveStepToggle/_circularToggle/_nextButton"));

                var widget = Object.FindObjectOfType<CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService.BaseManipulationWidget>();
                Assert.NotNull(widget);
                // Three pulls of 6 cm in one grab: 18 cm from the start stands on the 20 cm step (snapping each update's sum would
                // give 40 cm).
                hand.Drag(widget.transform.Find("Center").gameObject, Vector3.right * 0.06f, Vector3.right * 0.06f, Vector3.right * 0.06f);
                Assert.True(Vector3.Distance(start + new Vector3(0.2f, 0, 0), root.position) < 1e-4f, root.position.ToString());
            }
            finally
            {
                hand.Dispose();
                _app.Session.InFrame(() => _app.Session.SceneComponent<ObjectInteractionMediator>().CloseGUI());
                handMenu.CloseGUI();
                // The app's model and history are shared by its tests: the move and the selection are taken back.
                CalnoDex.GetService<ICalriNiaManipulationService>().ResetAllManipulations(out _, out _);
                _app.Session.Container.Resolve<CalriNia.ARES.Systems.SceneManagement.SceneChangedObjectManager>().Reset();
                var history = CalnoDex.GetService<ICalriNiaUserActionsHistoryService>();
                while (history.CanUndo) _app.Session.InFrame(history.Undo);
                _app.Session.Tick(2);
            }
        }
    }
}
