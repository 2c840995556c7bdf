/*
 * Imports an assembly, opens the hand menu, clicks the assembly menu button, and then checks where
 * the opened panel ended up. The hand menu is resolved and ticked until it is initialized, and the
 * button is found before the menu opens. The finally block closes the extension panel first and
 * then the hand menu, so the shared app is left with neither open.
 */
using CalriNia.Assembly.GUI;
using CalriNia.ARES.Runtime.GlobalGUI.DataBinding.Binders;
using CalriNia.ARES.Systems.HandMenu;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.VeldeLin.Core.GUI;
using Microsoft.MixedReality.Toolkit.Utilities;
using Tests.AresShell;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.CalriNiaAssembly
{
    /// <summary>With an assembly imported, opening the palm-up hand menu shows the assembly hand menu; its button opens the
    /// Assembly Extension's menu (its panel with the training-mode tabs) through the hand menu's routing, attached to the hand
    /// menu.</summary>
    [Collection(AresAppCollection.Name)]
    public class AssemblyMenuTests
    {
        private readonly AresAppFixture _app;
        public AssemblyMenuTests(AresAppFixture app) => _app = app;

        [Fact]
        public void AssemblyHandMenuButton_OpensTheAssemblyMenu()
        {
            Assert.True(_app.AllServicesInitialized);
            var handMenu = _app.Session.Container.Resolve<HandMenubarMediator>();
            Assert.True(_app.Session.TickUntil(() => handMenu.IsInitialized, 10));
            Assert.NotNull(AssemblyExtensionScene.Import(_app, "AssemblySequence_Bracket [v2024.0.0.0]", "Bracket"));
            // Passing true makes FindObjectsOfType include inactive objects, and the button is
            // inactive until the menu opens. Single throws unless exactly one binder has this
            // name.
            var button = System.Linq.Enumerable.Single(Object.FindObjectsOfType<PressableButtonBinder>(true), b => b.name == "OpenAssemblyMenu").gameObject;
            // Starting inactive means the wait below shows that opening the hand menu is what
            // activates the button.
            Assert.False(button.activeInHierarchy);
            handMenu.SetCurrentHandedness(Handedness.Right);
            _app.Session.InFrame(handMenu.OpenGUI);
            try
            {
                Assert.True(_app.Session.TickUntil(() => button.activeInHierarchy, 5));
                _app.Session.Click(button.transform);
                var panel = Object.FindObjectOfType<AssemblyMenuGuiPanel>();
                Assert.NotNull(panel);
                Assert.True(AssemblyExtensionScene.Resolve<AssemblyExtensionPanelGuiMediator>().IsGuiMediatorActive);
                // AllMenus maps the panel's detachable menu to the item id it was opened for.
                Assert.Equal(MainMenuItemId.AssemblyExtension, handMenu.AllMenus[panel.DetachableMenu]);
                Assert.True(panel.DetachableMenu.IsAttached);
            }
            finally
            {
                _app.Session.InFrame(AssemblyExtensionScene.Resolve<AssemblyExtensionPanelGuiMediator>().CloseGUI);
                _app.Session.InFrame(handMenu.CloseGUI);
            }
        }
    }
}
