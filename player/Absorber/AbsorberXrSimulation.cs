using _Absorber.Infrastructure.Visual.Abstractions;
using _Absorber.MRTK2App.Interactables.Simulation;
using UnityEngine;

namespace Absorber.Player
{
    /// <summary>
    /// AbsorberMain's simulation playback panel (015): a foldout with play, pause and stop, usable only when the licence
    /// grants the simulation module and a simulation runs.
    /// </summary>
    internal static class AbsorberXrSimulation
    {
        public static GameObject AddToMain()
        {
            var panel = new GameObject("SimulationPanel");
            panel.SetActive(false);
            var foldout = AbsorberXrButtons.Child(panel, "Foldout", toggle: true);
            var group = AbsorberScenes.Child(panel, "SimulationControls");
            var controller = panel.AddComponent<SimulationController>();
            AbsorberScenes.Set(controller, "foldoutButton", AbsorberXrButtons.Ref<IGenericButton>(foldout));
            AbsorberScenes.Set(controller, "playButton", AbsorberXrButtons.Ref<IGenericButton>(AbsorberXrButtons.Child(group, "Play")));
            AbsorberScenes.Set(controller, "pauseButton", AbsorberXrButtons.Ref<IGenericButton>(AbsorberXrButtons.Child(group, "Pause")));
            AbsorberScenes.Set(controller, "stopButton", AbsorberXrButtons.Ref<IGenericButton>(AbsorberXrButtons.Child(group, "Stop")));
            AbsorberScenes.Set(controller, "foldoutGroupObject", group);
            return panel;
        }
    }
}
