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
    /// hands the scene's undo/redo mediator (their selection and manipulation steps are logged through it).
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
                tabs.Add(tab);
            }
            SerializedData.Set(sceneComponent(typeof(ObjectInteractionMediator)), "_panelContainers", tabs);
        }
    }
}
