using System.Linq;
using CalriNia.ARES.GlobalGUI.HeaderTabs;
using CalriNia.ARES.Systems.HandMenu;
using CalriNia.ARES.Systems.MultiUser.SessionHandler;
using CalriNia.ARES.Systems.ObjectInteraction;
using CalriNia.ARES.Systems.ObjectInteraction.Manipulation;
using CalriNia.Services.MultiUser;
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
    /// Undo and redo of a manipulation: the manipulation panel logs a step of the imported model (its before and after pose) while
    /// the user is in a session, so the user hosts a local session from the session window's local tab first; the interaction
    /// window's undo and redo buttons then take the move back and again. Runs in the app whose multi-user mode is local.
    /// </summary>
    [Collection(SessionWindowCollection.Name)]
    public class ManipulationUndoTests
    {
        private readonly AresAppFixture _app;
        public ManipulationUndoTests(AresAppFixture app) => _app = app;

        [Fact]
        public void InAHostedSessionUndoAndRedoTakeAMoveBackAndAgain()
        {
            Assert.True(_app.AllServicesInitialized);
            var root = ImportedModel.Pump(_app).LocalModelData.Roots[0];
            var start = root.position;
            var multiUser = (MultiUserService)CalnoDex.GetService<ICalriNiaMultiUserService>();
            var handMenu = _app.Session.Container.Resolve<HandMenubarMediator>();
            Assert.True(_app.Session.TickUntil(() => handMenu.IsInitialized));
            handMenu.SetCurrentHandedness(Handedness.Right);
            handMenu.OpenGUI();
            GameObject bar = handMenu.HandMenubarController.GetMenuObject();
            try
            {
                _app.Session.Click(bar.Button("menubarToggleAction"));
                bar.GetComponent<HandMenubarGUIElement>().OpenMenubarAnimationCompleted();
                _app.Session.Click(bar.Button("meetingMenuAction_RightHand"));
                var local = Object.FindObjectOfType<SessionWindowPanel>().Body.GetComponentInChildren<LocalSessionPanel>();
                _app.Session.Click(local.gameObject.Button("_createSessionAction"));
                Assert.True(_app.Session.TickUntil(() => multiUser.Role == MultiUserRole.Host, 10));

                _app.Session.Click(bar.Button("interactionMenuAction_RightHand"));
                var window = Object.FindObjectOfType<ObjectInteractionPanel>().gameObject;
                _app.Session.Click(window.Button("_selectAllButton"));
                var moveTab = window.GetComponentsInChildren<FlatHeader>(true).Single(h => h.name == "_manipulationFlatHeader").Tabs[0].Tab.gameObject.Button("Button");
                _app.Session.Click(moveTab);
                _app.Session.Click(window.GetComponentInChildren<ManipulationPanel>().gameObject.Button("_movePlusButton"));
                var moved = start + new Vector3(0.01f, 0, 0);
                Assert.True(Vector3.Distance(moved, root.position) < 1e-5f, root.position.ToString());

                _app.Session.Click(window.Button("UndoButton"));
                Assert.True(_app.Session.TickUntil(() => Vector3.Distance(start, root.position) < 1e-5f, 5), root.position.ToString());
                _app.Session.Click(window.Button("RedoButton"));
                Assert.True(_app.Session.TickUntil(() => Vector3.Distance(moved, root.position) < 1e-5f, 5), root.position.ToString());
                _app.Session.Click(moveTab);
            }
            finally
            {
                // The app leaves the session as the host closes it from the session window's users tab.
                _app.Session.Click(bar.Button("meetingMenuAction_RightHand"));
                HandMenuBar.CloseSession(_app, multiUser);
                handMenu.CloseGUI();
                CalnoDex.GetService<ICalriNiaManipulationService>().ResetAllManipulations(out _, out _);
                _app.Session.Container.Resolve<CalriNia.ARES.Systems.SceneManagement.SceneChangedObjectManager>().Reset();
            }
        }
    }
}
