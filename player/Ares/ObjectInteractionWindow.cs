using System;
using System.Collections.Generic;
using CalriNia.ARES.Systems.ObjectInteraction;
using CalriNia.ARES.Systems.ObjectInteraction.Manipulation;
using CalriNia.ARES.Systems.ObjectInteraction.Selection;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The object-interaction window's tabs as its inspector holds them: the selection and manipulation panels, which the window
    /// hands the scene's undo/redo mediator (their selection and manipulation steps are logged through it), with their header tabs;
    /// the selection panel's toggles (their step buttons) as its art holds them.
    /// </summary>
    public static class ObjectInteractionWindow
    {
        public static void Build(Func<Type, Component> sceneComponent)
        {
            var tabs = new List<ObjectInteractionPanelModeContainer>();
            foreach (var (mode, panel) in new[] { (ObjectInteractionMode.Selection, typeof(SelectionPanelMediator)), (ObjectInteractionMode.Manipulation, typeof(ManipulationPanelMediator)) })
            {
                var tab = new ObjectInteractionPanelModeContainer();
                SerializedData.Set(tab, "_mode", mode);
                SerializedData.Set(tab, "_panelMediator", sceneComponent(panel));
                SerializedData.Set(tab, "_headerTabContent", new CalriNia.ARES.GlobalGUI.HeaderTabs.HeaderTabContent());
                tabs.Add(tab);
            }
            var mediator = sceneComponent(typeof(ObjectInteractionMediator));
            SerializedData.Set(mediator, "_panelContainers", tabs);
            // The window the hand menu's interaction button opens: a detachable window (the hand menu tracks it as such) holding the panel.
            var window = Engine.CreatePrefab("ObjectInteractionWindow");
            SceneTools.DetachableWindow(window);
            var windowPanel = window.AddComponent<ObjectInteractionPanel>();
            GuiScene.Fill(windowPanel, window, 1);
            SerializedData.Set(GuiScene.Profile<ObjectInteractionGUIProfile>(mediator), "_ObjectInteractionPanelPrefab", windowPanel);
            // The selection panel's suggestion threshold toggle shows plain percentages (the panel hands it texts).
            var selectionPanel = GuiScene.Profile<SelectionGUIProfile>(sceneComponent(typeof(SelectionPanelMediator))).SelectionPanelPrefab;
            SerializedData.Set(System.Linq.Enumerable.Single(selectionPanel.GetComponentsInChildren<CalriNia.ARES.GlobalGUI.Toggles.CircularToggle>(true),
                toggle => toggle.name == "_suggestionThresholdToggle"), "_localize", false);
            // Its circular toggles (tool, suggestion threshold) step with their buttons.
            foreach (var toggle in selectionPanel.GetComponentsInChildren<CalriNia.ARES.GlobalGUI.Toggles.CircularToggle>(true)) ManipulationPanelScene.StepButtons(toggle);
            // Its selection-and-manipulation toggle carries the app's action beside its interactable.
            selectionPanel.transform.Find("_selectionManipulationToggle").gameObject.AddComponent<CalriNia.VeldeLin.Definitions.UserInterface.CalriNiaAction>();
        }
    }
}
