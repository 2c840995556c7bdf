using System;
using CalriNia.ARES.GlobalGUI.Toggles;
using CalriNia.ARES.Systems.ObjectInteraction.Manipulation;
using UnityEngine;
using UnityEngine.Events;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The manipulation panel (the interaction window's manipulation tab) as its art holds it: its toggles, axis buttons and step
    /// drop-downs (the move steps' in a row per unit system) filled down to their leaves (the step toggles unlocalized, the bounding-box toggle an app action, the choice toggles' step buttons), injected from the scene when the controller instantiates it (the drop-downs listen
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
            // Each axis toggle's interactable calls its click (the art's persistent call).
            foreach (var axis in panel.GetComponentsInChildren<CalriNia.ARES.GlobalGUI.Toggles.Toggle>(true))
                UnityEditor.Events.UnityEventTools.AddVoidPersistentListener(((Microsoft.MixedReality.Toolkit.UI.Interactable)SerializedData.Get(axis, "_interactable")).OnClick, axis.ButtonClicked);
            // Each choice toggle holds its circular toggle, whose step buttons call its steps (the art's persistent calls).
            foreach (var labeled in panel.GetComponentsInChildren<LabeledCircularToggle>(true))
            {
                var toggle = (CircularToggle)SerializedData.Get(labeled, "_circularToggle");
                toggle.transform.SetParent(labeled.transform, false);
                StepButtons(toggle);
            }
        }

        /// <summary>A circular toggle's previous and next buttons, under the toggle, calling its steps.</summary>
        internal static void StepButtons(CircularToggle toggle)
        {
            foreach (var (button, step) in new[] { ("_previousButton", (UnityAction)toggle.PreviousButtonClicked), ("_nextButton", toggle.NextButtonClicked) })
            {
                var interactable = (Microsoft.MixedReality.Toolkit.UI.Interactable)SerializedData.Get(toggle, button);
                interactable.transform.SetParent(toggle.transform, false);
                UnityEditor.Events.UnityEventTools.AddVoidPersistentListener(interactable.OnClick, step);
            }
        }
    }
}
