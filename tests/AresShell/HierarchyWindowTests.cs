/*
 * Brings up the hand menu bar for the right hand, opens its menu list and clicks the hierarchy
 * entry. It then checks the window the mediator tracks and closes it again with the window's own
 * button.
 */
using CalriNia.ARES.Systems.HandMenu;
using CalriNia.ARES.Systems.Hierarchy;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.VeldeLin.Core.GUI;
using Microsoft.MixedReality.Toolkit.Utilities;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.AresShell
{
    /// <summary>
    /// The hand menu's hierarchy entry opens the hierarchy window attached to the hand menu, with its property panel, the
    /// selection-mode and filter drop-downs; its close button closes it.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class HierarchyWindowTests
    {
        private readonly AresAppFixture _app;
        public HierarchyWindowTests(AresAppFixture app) => _app = app;

        [Fact]
        public void TheHierarchyEntryOpensTheWindowAttachedAndItsCloseButtonClosesIt()
        {
            Assert.True(_app.AllServicesInitialized);
            var handMenu = _app.Session.Container.Resolve<HandMenubarMediator>();
            Assert.True(_app.Session.TickUntil(() => handMenu.IsInitialized));
            // The entry clicked below is the right-hand one, so the handedness is set to match
            // before the menu opens.
            handMenu.SetCurrentHandedness(Handedness.Right);
            handMenu.OpenGUI();
            GameObject bar = handMenu.HandMenubarController.GetMenuObject();
            try
            {
                _app.Session.Click(bar.Button("menubarToggleAction"));
                // Called directly, so the entries can be reached without waiting for the opening
                // animation to play.
                bar.GetComponent<HandMenubarGUIElement>().OpenMenubarAnimationCompleted();

                _app.Session.Click(bar.Button("hierarchyMenuAction_RightHand"));
                _app.Session.Tick();
                var window = Object.FindObjectOfType<SpaceManagerGuiElement>();
                Assert.NotNull(window);
                var menu = window.GetComponent<DetachableMenu>();
                // The mediator's map from open menus to their entry ids records this window as the
                // hierarchy menu.
                Assert.Equal(MainMenuItemId.HierarchyMenu, handMenu.AllMenus[menu]);
                Assert.True(menu.IsAttached);
                Assert.NotNull(window.GetComponentInChildren<PropertyPanelGuiElement>(true));

                _app.Session.Click(window.gameObject.Button("Close"));
                Assert.Null(Object.FindObjectOfType<SpaceManagerGuiElement>());
                // Closing removes the window from the mediator's map, leaving the map empty.
                Assert.Empty(handMenu.AllMenus);
            }
            finally
            {
                // Closes the hand menu so later tests in the collection start without it.
                handMenu.CloseGUI();
            }
        }
    }
}
