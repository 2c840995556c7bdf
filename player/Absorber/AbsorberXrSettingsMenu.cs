/*
 * Builds the XR settings menu in code and returns it inactive, after creating a separate
 * SnapCamera object with a camera and SnapCam. Tab creates a panel and a toggle tab button for it.
 * Trigger puts an AbsorberUIEventTrigger on a new button. Toggle adds a click listener that raises
 * the toggle event named by the EventUIType. The General and Simulation tabs go into a
 * TabPanelController in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Absorber.App.Components.UI.Menu.Settings_Menu;
using _Absorber.App.Components.UI.SnapCamera;
using _Absorber.App.Components.Weather;
using _Absorber.App.Utility.Events;
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Services.Weather;
using _Absorber.Core.Submodules.Primitives;
using Microsoft.MixedReality.Toolkit.UI;
using TMPro;
using UnityEngine;

namespace Absorber.Player
{
    /// <summary>
    /// AbsorberMain's XR settings menu (006), shown while the hand's advance gesture is held: a tab panel whose tabs the
    /// licence's module flags filter. "General" holds the helper toggles (profiler, hand mesh, hand joints, hand ray,
    /// dialog), the tethered-map toggle, the simulated-weather picker and the snapshot button (with 006's snap camera);
    /// "Simulation" (simulation module) holds the simulation controls.
    /// </summary>
    internal static class AbsorberXrSettingsMenu
    {
        public static GameObject AddToMain()
        {
            var snap = new GameObject("SnapCamera");
            // The object is inactive while its components are added, so they wake together at
            // SetActive(true).
            snap.SetActive(false);
            snap.AddComponent<Camera>();
#pragma warning disable CS0612
            snap.AddComponent<SnapCam>();
#pragma warning restore CS0612
            snap.SetActive(true);

            var menu = new GameObject("SettingsMenu");
            menu.SetActive(false);
            var general = Tab(menu, "General", ModuleFlags.None, out var generalTab);
            general.AddComponent<PointerBehaviorControls>();
            var helpers = general.AddComponent<HelperSettings>();
            AbsorberScenes.Set(helpers, "_profileButton", Toggle(general, "Profiler", EventUIType.ProfilerToggle));
            AbsorberScenes.Set(helpers, "_handMeshButton", Toggle(general, "HandMesh", EventUIType.HandMeshToggle));
            AbsorberScenes.Set(helpers, "_handJointButton", Toggle(general, "HandJoints", EventUIType.HandJointToggle));
            AbsorberScenes.Set(helpers, "_handRayButton", Toggle(general, "HandRay", EventUIType.HandRayToggle));
            AbsorberScenes.Set(helpers, "_dialogButton", Toggle(general, "Dialog", EventUIType.DialogToggle));
            // The TetheredMap toggle is not handed to HelperSettings; its click listener is its
            // only wiring.
            Toggle(general, "TetheredMap", EventUIType.ToggleTetheredMap);
            var snapshot = Trigger(general, "Snapshot", toggle: false);
            // nameof yields the same member name, "BundleLocatableForSnap", that ToString yields
            // in Toggle, but it goes through InvokeEvent rather than InvokeToggleEvent.
            snapshot.button.OnClick.AddListener(() => snapshot.trigger.InvokeEvent(nameof(EventUIType.BundleLocatableForSnap)));

            var weather = AbsorberScenes.Child(general, "SimulatedWeather");
            var dropdown = weather.AddComponent<TMP_Dropdown>();
            // Skip(1) drops the first declared group name, and the dropdown lists the rest in
            // declaration order; groups [A, B, C] would give options B and C.
            dropdown.options.AddRange(Enum.GetNames(typeof(WeatherDataBind.WeatherGroups)).Skip(1).Select(name => new TMP_Dropdown.OptionData(name)));
            weather.AddComponent<SimulatedWeatherTrigger>();

            var simulation = Tab(menu, "Simulation", ModuleFlags.SimulationModule, out var simulationTab);
            // The health-bar button gets no listener here; only SimulationControls receives it.
            AbsorberScenes.Set(simulation.AddComponent<SimulationControls>(), "healthBarToggle", Trigger(simulation, "HealthBars", toggle: true).button);

            menu.AddComponent<TabPanelController>().TabsAndPanels = new List<TabPanelController.TabPanelModel> { generalTab, simulationTab };
            return menu;
        }

        static GameObject Tab(GameObject menu, string name, ModuleFlags flags, out TabPanelController.TabPanelModel tab)
        {
            // Both the panel and its tab button sit directly under the menu; for example, General
            // gives "GeneralPanel" and "GeneralTab".
            var panel = AbsorberScenes.Child(menu, name + "Panel");
            tab = new TabPanelController.TabPanelModel
            {
                tabButton = AbsorberXrButtons.Plain(menu, name + "Tab", null, toggle: true), showFlags = flags, tabPanel = panel
            };
            return panel;
        }

        /// <summary>A settings toggle as the scene wires it: the press raises the event's toggle through the trigger beside it.</summary>
        static Interactable Toggle(GameObject panel, string name, EventUIType type)
        {
            var (button, trigger) = Trigger(panel, name, toggle: true);
            // The enum's name is passed as a string; for example, EventUIType.HandRayToggle raises
            // "HandRayToggle".
            button.OnClick.AddListener(() => trigger.InvokeToggleEvent(type.ToString()));
            return button;
        }

        static (Interactable button, AbsorberUIEventTrigger trigger) Trigger(GameObject panel, string name, bool toggle)
        {
            var button = AbsorberXrButtons.Plain(panel, name, null, toggle);
            // The trigger sits on the button's own GameObject, beside the Interactable it is
            // paired with.
            return (button, button.gameObject.AddComponent<AbsorberUIEventTrigger>());
        }
    }
}
