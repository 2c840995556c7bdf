using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.Runtime.GlobalGUI.DataBinding;
using CalriNia.ARES.Runtime.GlobalGUI.DataBinding.Binders;
using CalriNia.ARES.Systems.Hierarchy;
using CalriNia.Assembly.GUI;
using CalriNia.Assembly.Scripts.DataBinding.MVVM;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using UnityEngine.Localization;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The assembly menu (004's AssemblyMenuGuiPanel prefab) as its art holds it, bound to the work-instructions panel's view model:
    /// the mode tabs (Admin, time markers, Training: the order of the view model's tab converter), the Admin controls (a step of each
    /// kind, save, reset) shown in Admin, the Training controls (start or restart, next, previous step, the difficulty toggle) shown in
    /// Training, the option toggles and the active training's name.
    /// </summary>
    public static class AssemblyMenuScene
    {
        static readonly string[] AdminCommands =
        {
            "AddSnappingActivityCommand", "AddVisualCheckActivityCommand", "AddScanningActivityCommand", "AddWipingActivityCommand",
            "AddMediaActivityCommand", "AddKinematicActivityCommand", "SaveWorkInstructionsCommand", "ResetWorkInstructionsCommand",
        };

        public static void Build(AssemblyMenuGuiPanel panel, WorkInstructionsPanelViewModel viewModel)
        {
            var menu = panel.gameObject;
            menu.AddComponent<Peppermint.DataBinding.DataContext>();
            menu.AddComponent<SerializedDataContextRegister>().ViewModel = viewModel;
            // The tabs: the tab prefab (label, icon, a toggle whose toggle receiver tells the handler), a tab per mode bound to its flag.
            var tabs = (TabHeaderHandler)SerializedData.Get(panel, "_trainingModeTabHandler");
            SerializedData.Set(tabs, "_tabObject", GuiPrefabs.HeaderTab("AssemblyModeTab"));
            SerializedData.Set(tabs, "_tabDataContainers", new[] { "IsAdminModeUiActive", "IsTimeMarkerUiActive", "IsTrainingModeUiActive" }
                .Select(mode => new TabDataContainer { IsBindable = true, BindingPath = Path(mode), LocalizedString = new LocalizedString() }).ToList());

            var admin = GuiPrefabs.CommandButtons(menu, typeof(WorkInstructionsPanelViewModel), AdminCommands);
            admin.name = "Admin";
            var training = GuiPrefabs.CommandButtons(menu, typeof(WorkInstructionsPanelViewModel), "StartOrRestartTrainingCommand", "NextStepCommand", "PreviousStepCommand");
            training.name = "Training";
            foreach (var (mode, controls) in new[] { ("IsAdminModeUiActive", admin), ("IsTrainingModeUiActive", training) })
            {
                var shown = menu.AddComponent<BoolElementActivator>();
                SerializedData.Set(shown, "_bindingPath", Path(mode));
                SerializedData.Set(shown, "_targetObjects", new List<GameObject> { controls });
            }
            // The difficulty: a circular toggle (easy, medium, hard) bound to the difficulty command, its step buttons calling its steps.
            GuiPrefabs.CircularToggle(training, typeof(WorkInstructionsPanelViewModel), "SetDifficultyCommand", 0, 1, 2);

            foreach (var option in new[] { "IsPreciseAttachmentEnabled", "IsLockAttachedPartsEnabled", "IsShowOrderEnabled", "AreAutomaticScreenshotsEnabled" })
            {
                var toggle = SceneTools.Child(option, menu);
                Toggle(toggle.AddComponent<Interactable>());
                toggle.AddComponent<AresToggleBinder>().BindingPath = Path(option);
            }
            var name = SceneTools.Child("ActiveTrainingName", menu);
            name.AddComponent<TMPro.TextMeshProUGUI>();
            SerializedData.Set(name.AddComponent<TextMeshProBinder>(), "_bindingPath", Path("ActiveTrainingName"));
        }

        static Interactable Toggle(Interactable interactable)
        {
            interactable.NumOfDimensions = 2;
            return interactable;
        }

        /// <summary>A binder's path: the property of the work-instructions panel's view model.</summary>
        static BindingPath Path(string property) => GuiPrefabs.Path(typeof(WorkInstructionsPanelViewModel), property);
    }
}
