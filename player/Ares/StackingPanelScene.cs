using System.Collections.Generic;
using CalriNia.ARES.GlobalGUI.Toggles;
using CalriNia.ARES.Runtime.GlobalGUI.DataBinding.Binders;
using CalriNia.ARES.Systems.ObjectInteraction.StackTool;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;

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
            var selection = GuiPrefabs.CommandButtons(panel, typeof(StackingSelectionViewModel), "SelectBaseObjectCommand", "SelectStackedObjectCommand");
            // The pick buttons' labels, handed to the selection view model.
            foreach (var (button, label) in new[] { ("SelectBaseObjectCommand", "BaseObjectButtonNameTxt"), ("SelectStackedObjectCommand", "StackedObjectButtonNameTxt") })
            {
                var binder = selection.transform.Find(button).gameObject.AddComponent<PartToSourceBinder>();
                binder.Path = label;
                binder.Part = binder.gameObject.AddComponent<UnityEngine.Localization.Components.LocalizeStringEvent>();
            }
            // The pick way (the hierarchy's rows, point and commit): a circular toggle bound to the selection command's index, its
            // step buttons calling its steps.
            var choice = SceneTools.Child("StackSelectionCommand", selection);
            var toggle = choice.AddComponent<ARESCircularToggle>();
            SerializedData.Set(toggle, "_toggleDataList", new List<ToggleBinderData> {
                new ToggleBinderData { UniqueID = (int)StackSelectionType.Hierarchy, LocalIds = new LocalizedString() },
                new ToggleBinderData { UniqueID = (int)StackSelectionType.PointAndCommit, LocalIds = new LocalizedString() } });
            SerializedData.Set(toggle, "_toggleText", choice.AddComponent<UnityEngine.Localization.Components.LocalizeStringEvent>());
            var path = new BindingPath();
            SerializedData.Set(path, "ViewModel", new Microsoft.MixedReality.Toolkit.Utilities.SystemType(typeof(StackingSelectionViewModel)));
            SerializedData.Set(path, "Path", "StackSelectionCommand");
            SerializedData.Set(choice.AddComponent<CircularToggleBinder>(), "BindingPath", path);
            foreach (var (button, step) in new[] { ("_previousButton", (UnityAction)toggle.PreviousButtonClicked), ("_nextButton", toggle.NextButtonClicked) })
                UnityEditor.Events.UnityEventTools.AddVoidPersistentListener(SceneTools.Child(button, choice).AddComponent<Interactable>().OnClick, step);
        }
    }
}
