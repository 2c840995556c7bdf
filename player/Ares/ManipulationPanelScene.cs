using System;
using CalriNia.ARES.Systems.ObjectInteraction.Manipulation;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The manipulation panel (the interaction window's manipulation tab) as its art holds it: its toggles, axis buttons and step
    /// drop-downs (the move steps' in a row per unit system) filled down to their leaves (the step toggles unlocalized, the bounding-box toggle an app action), injected from the scene when the controller instantiates it (the drop-downs listen
    /// to the hand controllers' input).
    /// </summary>
    public static class ManipulationPanelScene
    {
        public static void Build(Func<Type, Component> sceneComponent)
        {
            var panel = GuiScene.Profile<ManipulationGUIProfile>(sceneComponent(typeof(ManipulationPanelMediator))).ManipulationPanelPrefab;
            panel.gameObject.AddComponent<Zenject.ZenAutoInjecter>();
            GuiPrefabs.DropDowns(panel.gameObject);
            // The bounding box's visibility toggle carries the app's action beside its interactable.
            panel.transform.Find("_showBoundingToggle").gameObject.AddComponent<CalriNia.VeldeLin.Definitions.UserInterface.CalriNiaAction>();
            // The metric and the imperial move-step drop-downs stand in rows of their own (the panel shows the unit system's row).
            foreach (var dropDown in new[] { "_fixedMoveStepOptionsNonRetarded", "_fixedMoveStepOptionsImperiallyFuckedUp" })
                ((Component)SerializedData.Get(panel, dropDown)).transform.SetParent(SceneTools.Child(dropDown + "Row", panel.gameObject).transform, false);
            // The step toggles show plain numbers (the panel hands them texts).
            foreach (var toggle in new[] { "_moveStepToggle", "_rotationStepToggle", "_scaleStepToggle" })
                SerializedData.Set(SerializedData.Get(SerializedData.Get(panel, toggle), "_circularToggle"), "_localize", false);
        }
    }
}
