using System.Collections.Generic;
using _Absorber.App.Components.UI.Menu.Settings_Menu;
using _Absorber.Core.Submodules.Primitives;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using Xunit;

namespace Tests.AbsorberApp
{
    // Settings menu tabs: the tab panel drops every tab whose module flag the licence does not
    // grant. This build has no licence, so only the unflagged tabs stay, and a flagged tab's
    // button cannot open its panel.
    [Collection(EngineCollection.Name)]
    public class SettingsTabsTests
    {
        private static TabPanelController.TabPanelModel Tab(Transform menu, string name, ModuleFlags flags)
        {
            var button = new GameObject(name + "Button").AddComponent<Interactable>();
            button.NumOfDimensions = 2;
            button.transform.SetParent(menu, false);
            var panel = new GameObject(name + "Panel");
            panel.transform.SetParent(menu, false);
            return new TabPanelController.TabPanelModel { tabButton = button, showFlags = flags, tabPanel = panel };
        }

        [Fact]
        public void TabsBehindModuleFlagsStayClosedWithoutALicence()
        {
            EngineThread.Run(() =>
            {
                using var scene = new TestScene();
                var settings = TestScene.Inactive("ApplicationSettingsManager");
                settings.AddComponent<ApplicationSettingsManager>();
                settings.SetActive(true);

                var menu = TestScene.Inactive("SettingsMenu");
                var general = Tab(menu.transform, "General", ModuleFlags.None);
                var simulation = Tab(menu.transform, "Simulation", ModuleFlags.SimulationModule);
                var persistence = Tab(menu.transform, "Persistence", ModuleFlags.SaveLoadEnabled | ModuleFlags.Persistence);
                var tabs = menu.AddComponent<TabPanelController>();
                tabs.TabsAndPanels = new List<TabPanelController.TabPanelModel> { general, simulation, persistence };
                menu.SetActive(true);
                scene.Frames(1);

                Assert.Equal(ModuleFlags.None, ApplicationSettingsManager.Instance.GetModuleFlags());
                Assert.Equal(new[] { general.tabPanel }, tabs.TabsAndPanels.ConvertAll(t => t.tabPanel));
                Assert.True(general.tabPanel.activeSelf);
                Assert.True(general.tabButton.IsToggled);
                Assert.False(simulation.tabButton.IsEnabled);
                Assert.False(persistence.tabButton.IsEnabled);

                // The refused tab's button has no handler: pressing it opens nothing.
                simulation.tabButton.TriggerOnClick();
                Assert.False(simulation.tabPanel.activeSelf);
                Assert.True(general.tabPanel.activeSelf);
            });
        }
    }
}
