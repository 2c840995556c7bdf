using CalriNia.ARES.Systems.HandMenu;
using CalriNia.ARES.Systems.HandMenuSettings;
using CalriNia.ARES.Systems.MultiUser.SessionHandler;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.VeldeLin.Core.GUI;
using Microsoft.MixedReality.Toolkit.Utilities;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.AresShell
{
    /// <summary>
    /// The hand menu's meeting and quick-tools entries: each opens its window (the session window on its local-session tab, the
    /// hand-menu settings) attached to the menu anchor as the hand menu's detachable menu; the next entry takes its place.
    /// The local-session tab starts the LAN search (the app's multi-user mode becomes local), so this runs in an app of its own.
    /// </summary>
    [Collection(SessionWindowCollection.Name)]
    public class HandMenuWindowsTests
    {
        private readonly AresAppFixture _app;
        public HandMenuWindowsTests(AresAppFixture app) => _app = app;

        [Fact]
        public void MeetingAndQuickToolsEntriesOpenTheirWindowsAttachedToTheHandMenu()
        {
            Assert.True(_app.AllServicesInitialized);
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
                var session = Object.FindObjectOfType<SessionWindowPanel>();
                Assert.NotNull(session);
                var menu = session.GetComponent<DetachableMenu>();
                Assert.Equal(MainMenuItemId.MeetingsMenu, handMenu.AllMenus[menu]);
                Assert.True(menu.IsAttached);
                Assert.NotNull(session.Body.GetComponentInChildren<LocalSessionPanel>());

                _app.Session.Click(bar.Button("quickToolsHandMenuAction_RightHand"));
                Assert.Null(Object.FindObjectOfType<SessionWindowPanel>());
                var settings = Object.FindObjectOfType<HandMenuSettingsGUIElement>();
                Assert.NotNull(settings);
                Assert.Equal(MainMenuItemId.HandMenu, handMenu.AllMenus[settings.GetComponent<DetachableMenu>()]);
                Assert.Same(settings.GetComponent<DetachableMenu>(), handMenu.HandMenubarController.CurrentDetachableMenu);

                _app.Session.Click(settings.gameObject.Button("Close"));
                Assert.Null(Object.FindObjectOfType<HandMenuSettingsGUIElement>());
                Assert.Empty(handMenu.AllMenus);
            }
            finally
            {
                handMenu.CloseGUI();
            }
        }
    }

    [CollectionDefinition(Name, DisableParallelization = true)]
    public class SessionWindowCollection : ICollectionFixture<AresAppFixture>
    {
        public const string Name = "ARES app (session window)";
    }
}
