using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Utility.EditorUtilities.SerializeInterface;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using _Absorber.Infrastructure.Visual.Abstractions;
using _Absorber.MRTK2App.Interactables.Simulation;
using _Absorber.MRTK2App.Utility.AbstractionLinks;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using Xunit;

namespace Tests.AbsorberApp
{
    // 015 simulation playback buttons: they listen for the simulation state only when the licence
    // grants the simulation module. This build has no licence, so a "simulation active" event
    // leaves every button disabled and the foldout closed.
    [Collection(EngineCollection.Name)]
    public class SimulationButtonsTests
    {
        private static MrtkCheckboxButtonLink Button(string name, bool toggle = false) => XrButtons.InScene(name, toggle);

        private static InterfaceReference<IGenericButton> Ref(MrtkCheckboxButtonLink link) =>
            new() { UnderlyingValue = link };

        [Fact]
        public void WithoutTheSimulationModuleTheButtonsStayDisabledWhenASimulationStarts()
        {
            EngineThread.Run(() =>
            {
                using var scene = new TestScene();
                var events = new GameObject("AbsorberUIEventHandler").AddComponent<AbsorberUIEventHandler>();
                var settings = TestScene.Inactive("ApplicationSettingsManager");
                settings.AddComponent<ApplicationSettingsManager>();
                settings.SetActive(true);

                var foldout = Button("Foldout", toggle: true);
                foldout.GetComponent<Interactable>().IsToggled = true;
                var play = Button("Play");
                var pause = Button("Pause");
                var stop = Button("Stop");
                var group = new GameObject("SimulationControls");

                var panel = TestScene.Inactive("SimulationPanel");
                var controller = panel.AddComponent<SimulationController>();
                TestScene.Field(controller, "foldoutButton", Ref(foldout));
                TestScene.Field(controller, "playButton", Ref(play));
                TestScene.Field(controller, "pauseButton", Ref(pause));
                TestScene.Field(controller, "stopButton", Ref(stop));
                TestScene.Field(controller, "foldoutGroupObject", group);
                panel.SetActive(true);
                scene.Frames(1);

                // Awake closes the open foldout and disables everything.
                Assert.False(foldout.IsToggled);
                Assert.False(group.activeSelf);

                events.InvokeEvent(EventUIType.AllModulesDeactivated, true);
                scene.Frames(1);

                foreach (var button in new[] { foldout, play, pause, stop })
                    Assert.False(button.GetComponent<Interactable>().IsEnabled, button.name);
                Assert.False(group.activeSelf);

                int clicks = 0;
                play.OnButtonClick += _ => clicks++;
                play.GetComponent<Interactable>().TriggerOnClick();
                Assert.Equal(0, clicks);
            });
        }
    }
}
