using System;
using System.Collections.Generic;
using CalriNia.ARES.GlobalGUI.HeaderTabs;
using CalriNia.ARES.Systems.ObjectInteraction;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The object-interaction window's manipulation header as its art holds it: a tab per manipulation tool of the manipulation
    /// service's configuration (move, rotate, scale, in its order), and a selection tab per selection mode, each tab with its button, label and highlight.
    /// </summary>
    public static class InteractionWindowTabs
    {
        public static void Build(Func<Type, Component> sceneComponent, CalriNia.VeldeLin.Core.Application.CalnoDexConfiguration configuration)
        {
            var window = GuiScene.Profile<ObjectInteractionGUIProfile>(sceneComponent(typeof(ObjectInteractionMediator))).GUIPrefab;
            var manipulation = (CalriNia.Services.ManipulationService.CalriNiaManipulationServiceConfiguration)((CalriNia.Services.ObjectInteractionService.CalriNiaObjectInteractionServiceConfiguration)
                configuration.ObjectInteractionServiceConfiguration).ManipulationServiceConfiguration;
            Tabs((FlatHeader)SerializedData.Get(window, "_manipulationFlatHeader"), manipulation.AvailableToolConfigurations.Count);
            // The selection header: a tab per selection mode of the selection service's configuration.
            Tabs((FlatHeader)SerializedData.Get(window, "_flatHeader"), ((CalriNia.Services.SelectionService.CalriNiaSelectionServiceConfiguration)((CalriNia.Services.ObjectInteractionService.CalriNiaObjectInteractionServiceConfiguration)
                configuration.ObjectInteractionServiceConfiguration).SelectionServiceConfiguration).AvailableSelectionModes.Count);
        }

        /// <summary>Gives the header a profile with the number of tabs and the tab prefab.</summary>
        internal static void Tabs(BaseGUIHeader header, int count)
        {
            header.HeaderProfile = ScriptableObject.CreateInstance<ARESHeaderProfile>();
            header.HeaderProfile.HeaderTabPrefab = TabPrefab(header.name + "Tab");
            header.HeaderProfile.HeaderTabs = new List<HeaderTabContent>();
            for (int i = 0; i < count; i++) header.HeaderProfile.HeaderTabs.Add(new HeaderTabContent());
        }

        /// <summary>A header's tab prefab: its button, label and highlight.</summary>
        internal static GameObject TabPrefab(string name)
        {
            var tabPrefab = Engine.CreatePrefab(name);
            var headerTab = tabPrefab.AddComponent<HeaderTab>();
            SceneTools.Button("Button", tabPrefab);
            SerializedData.Set(headerTab, "_label", SettingsWindowScene.Label("Label", tabPrefab));
            headerTab.HighlightedBackground = SceneTools.Child("Highlight", tabPrefab);
            return tabPrefab;
        }
    }
}
