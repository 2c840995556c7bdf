using System.Linq;
using CalriNia.ARES.GlobalGUI.Toggles;
using CalriNia.ARES.Systems.AboutMenu;
using CalriNia.ARES.Systems.ApplicationSettings;
using CalriNia.ARES.Systems.HandMenu;
using CalriNia.ARES.Systems.Hierarchy;
using CalriNia.ARES.Systems.QuickAccess;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.GUI;
using Microsoft.MixedReality.Toolkit.Utilities;
using Tests.Ares;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.AresShell
{
    /// <summary>
    /// The palm-up hand menu: its bar's about button opens the about window through the hand menu's routing, attached to the
    /// menu anchor; detached with its own button, the menu is tracked as detached and the about button attaches it again;
    /// closed with its close button, it leaves the hand menu's bookkeeping. A raised right palm opens the quick access menu and
    /// the bar beside it, as the settings' hands allow.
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

        [Fact]
        public void ARaisedRightPalmOpensTheQuickAccessMenuAndTheBarAndTurnedAwayOrLostClosesThem()
        {
            Assert.True(_app.AllServicesInitialized);
            var quickAccess = Object.FindObjectOfType<QuickAccessMenuMediator>();
            var handMenu = _app.Session.Container.Resolve<HandMenubarMediator>();
            var settings = Object.FindObjectOfType<SettingsManager>();
            Assert.True(_app.Session.WaitUntilInitialized(quickAccess));
            Assert.True(_app.Session.TickUntil(() => handMenu.IsInitialized && settings.IsSettingsInitialized));
            bool Open() => quickAccess.QuickAccessMenuObject != null && handMenu.IsGuiMediatorActive;
            bool Closed() => quickAccess.QuickAccessMenuObject == null && !handMenu.IsGuiMediatorActive;
            RightHand hand = null;
            try
            {
                _app.Session.WithoutExceptions(() =>
                {
                    hand = new RightHand(_app);
                    // A palm facing away opens nothing; turned to the head, it opens the quick access menu with its panel and the bar on
                    // the right hand, whose hierarchy button opens the hierarchy window.
                    hand.TurnPalm(false);
                    _app.Session.TickUntil(() => false, 1);
                    Assert.True(Closed());
                    hand.TurnPalm(true);
                    Assert.True(_app.Session.TickUntil(Open, 5));
                    Assert.True(quickAccess.QuickAccessMenuObject.QuickAccessBasePanel.activeSelf);
                    GameObject bar = handMenu.HandMenubarController.GetMenuObject();
                    Assert.True(bar.transform.Find("rightHandPanel").gameObject.activeSelf);
                    HandMenuBar.PressOnBar(_app, bar, "hierarchyMenuAction_RightHand");
                    var hierarchy = Object.FindObjectOfType<SpaceManagerGuiElement>();
                    Assert.NotNull(hierarchy);
                    _app.Session.Click(hierarchy.gameObject.Button("Close"));

                    // The palm turned away closes both; raised again, the hand lost closes them too.
                    hand.TurnPalm(false);
                    Assert.True(_app.Session.TickUntil(Closed, 5));
                    hand.TurnPalm(true);
                    Assert.True(_app.Session.TickUntil(Open, 5));
                    hand.Dispose();
                    hand = null;
                    Assert.True(_app.Session.TickUntil(Closed, 5));

                    // Only the left hand chosen in the settings window: the right palm opens the bar, but not the quick access panel.
                    settings.OpenGUI();
                    var window = SettingsWindowTests.ClickTab(_app, settings, "HandAttachment");
                    Object.FindObjectsOfType<SettingsBoolGUIType>().Single(w => w.Key == "RightHand").GetComponentInChildren<CheckmarkToggle>().Toggle();
                    _app.Session.Click(window.Button("Save"));
                    Assert.True(_app.Session.TickUntil(() => Object.FindObjectOfType<SettingMenuGUIElement>() == null, 10));
                    hand = new RightHand(_app);
                    hand.TurnPalm(true);
                    Assert.True(_app.Session.TickUntil(Open, 5));
                    Assert.False(quickAccess.QuickAccessMenuObject.QuickAccessBasePanel.activeSelf);
                    hand.TurnPalm(false);
                    Assert.True(_app.Session.TickUntil(Closed, 5));
                });
            }
            finally
            {
                hand?.Dispose();
                if (Object.FindObjectOfType<SettingMenuGUIElement>() != null) _app.Session.InFrame(settings.CloseGUI);
                CalnoDex.ApplicationSettingsProvider.TrySetValueToSettings("HandAttachment", "RightHand", true, false);
            }
        }
    }
}
