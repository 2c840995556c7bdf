using CalriNia.ARES.Runtime.GlobalGUI.DataBinding.Binders;
using CalriNia.ARES.Systems.ObjectInteraction.StackTool;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The stacking panel (the tools window's stack tab, made by the scene's factory) as its art holds it: its buttons bound to the
    /// stack tool's view models (reset; alignment; the inside and outside stacking modes; picking the base and the stacked model, the
    /// pick buttons' labels handed to the selection view model, the pick way's toggle).
    /// </summary>
    public static class StackingPanelScene
    {
        static readonly string[] StackModes = { "StackModeCenter", "StackModeXUp", "StackModeXDown", "StackModeYUp", "StackModeYDown", "StackModeZUp", "StackModeZDown" };

        public static void Build()
        {
            var panel = ((SceneMonoInstaller)Object.FindObjectOfType(typeof(SceneMonoInstaller), true)).StackingPanelPrefab.gameObject;
            GuiPrefabs.CommandButtons(panel, typeof(StackingPanelViewModel), "ResetUiCommand", "ResetStackingCommand");
            GuiPrefabs.CommandButtons(panel, typeof(AlignmentViewModel), "AlignVerticalCenterCommand", "AlignVerticalUpCommand", "AlignVerticalDownCommand",
                "AlignHorizontalCenterCommand", "AlignHorizontalLeftCommand", "AlignHorizontalRightCommand");
            GuiPrefabs.CommandButtons(panel, typeof(InsideStackingModeViewModel), StackModes);
            GuiPrefabs.CommandButtons(panel, typeof(OutsideStackingModeViewModel), StackModes);
            PickButtons(panel, typeof(StackingSelectionViewModel), (int)StackSelectionType.Hierarchy, (int)StackSelectionType.PointAndCommit);
        }

        /// <summary>A tool's pick part (the stack and the compare tool's selection view models): the buttons picking the base and the
        /// stacked model, their labels handed to the view model, and the pick way's toggle.</summary>
        public static GameObject PickButtons(GameObject panel, System.Type viewModel, params int[] pickWays)
        {
            var selection = GuiPrefabs.CommandButtons(panel, viewModel, "SelectBaseObjectCommand", "SelectStackedObjectCommand");
            // The pick buttons' labels, handed to the selection view model.
            foreach (var (button, label) in new[] { ("SelectBaseObjectCommand", "BaseObjectButtonNameTxt"), ("SelectStackedObjectCommand", "StackedObjectButtonNameTxt") })
            {
                var binder = selection.transform.Find(button).gameObject.AddComponent<PartToSourceBinder>();
                binder.Path = label;
                binder.Part = binder.gameObject.AddComponent<UnityEngine.Localization.Components.LocalizeStringEvent>();
            }
            // The pick way (the hierarchy's rows, point and commit): a circular toggle bound to the selection command's index, its
            // step buttons calling its steps.
            GuiPrefabs.CircularToggle(selection, viewModel, "StackSelectionCommand", pickWays);
            return selection;
        }
    }
}
