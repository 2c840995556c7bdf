using CalriNia.ARES.Systems.AboutMenu;
using CalriNia.ARES.Systems.HandMenu;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.VeldeLin.Core.GUI;
using Microsoft.MixedReality.Toolkit.Utilities;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.AresShell
{
    /// <summary>
    /// The palm-up hand menu: its bar's about button opens the about window through the hand menu's routing, attached to the
    /// menu anchor; detached with its own button, the menu is tracked as detached and the about button attaches it again;
    /// closed with its close button, it leaves the hand menu's bookkeeping.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class HandMenuTests
    {
        private readonly AresAppFixture _app;
        public HandMenuTests(AresAppFixture app) => _app = app;

        [Fact]
        public void AboutButtonOpensTheAboutWindowAttachedAndTheDetachedStateFollowsTheWindow()
        {
            Assert.True(_app.AllServicesInitialized);
            var handMenu = _app.Session.Container.Resolve<HandMenubarMediator>();
            Assert.True(_app.Session.TickUntil(() => handMenu.IsInitialized));
            handMenu.SetCurrentHandedness(Handedness.Right);
            handMenu.OpenGUI();
            GameObject bar = handMenu.HandMenubarController.GetMenuObject();
            try
            {
                Assert.True(bar.transform.Find("rightHandPanel").gameObject.activeSelf);
                Assert.False(bar.transform.Find("leftHandPanel").gameObject.activeSelf);
                _app.Session.Click(bar.Button("menubarToggleAction"));
                // The bar's opening animation ends with its animation event, which enables the menu buttons.
                bar.GetComponent<HandMenubarGUIElement>().OpenMenubarAnimationCompleted();

                _app.Session.Click(bar.Button("aboutMenuAction_RightHand"));
                var window = Object.FindObjectOfType<AboutWindow>();
                Assert.NotNull(window);
                var menu = window.GetComponent<DetachableMenu>();
                Assert.Equal(MainMenuItemId.AboutMenu, handMenu.AllMenus[menu]);
                Assert.Same(menu, handMenu.HandMenubarController.CurrentDetachableMenu);
                Assert.True(menu.IsAttached);
                Assert.False(handMenu.HasDetachedMenus);

                _app.Session.Click(window.gameObject.Button("Detach"));
                Assert.False(menu.IsAttached);
                Assert.Null(handMenu.HandMenubarController.CurrentDetachableMenu);
                Assert.Equal(MainMenuItemId.AboutMenu, Assert.Single(handMenu.DetachedMenus).MenuId);

                // The about button of a detached about window brings that window back to the hand.
                _app.Session.Click(bar.Button("aboutMenuAction_RightHand"));
                Assert.True(menu.IsAttached);
                Assert.False(handMenu.HasDetachedMenus);
                Assert.Same(window, Object.FindObjectOfType<AboutWindow>());

                _app.Session.Click(window.gameObject.Button("Close"));
                Assert.Null(Object.FindObjectOfType<AboutWindow>());
                Assert.Empty(handMenu.AllMenus);
                Assert.Null(handMenu.HandMenubarController.CurrentDetachableMenu);
            }
            finally
            {
                if (Object.FindObjectOfType<AboutWindow>() != null) _app.Session.InFrame(Object.FindObjectOfType<AboutMenuManager>().CloseGUI);
                handMenu.CloseGUI();
            }
        }
    }
}
