using System.Collections.Generic;
using CalriNia.Assembly.Core;
using CalriNia.Assembly.GUI;
using CalriNia.Assembly.HandMenu;
using CalriNia.Assembly.Recording.Screenshot;
using CalriNia.Assembly.Scripts.DataBinding.MVVM;
using CalriNia.Assembly.Utilities;
using CalriNia.ARES.Runtime.GlobalGUI.DataBinding.Binders;
using UnityEngine;
using Zenject;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// 004's Assembly Extension prefab, which 035 SceneMonoInstaller instantiates for its AssemblyExtensionZenjectBindingTarget
    /// field (FromComponentInNewPrefab, NonLazy): on its root the binding target, AppManager with its AssemblyImporter and a
    /// GameObjectContext whose installers are the target's Zenject binding and AssemblyExtensionInstaller (with the view-model
    /// assets and the assembly menu's mediator, whose menu <see cref="AssemblyMenuScene"/> fills); as children the step spawner (with
    /// the Admin step prefabs of <see cref="AssemblyStepPrefabs"/>) and the screenshot recorder the installer finds, and the assembly
    /// hand menu (the hand-menu view model's view).
    /// </summary>
    public static class AssemblyExtensionPrefab
    {
        public static void Build(IEnumerable<MonoInstaller> installers)
        {
            foreach (var installer in installers)
            {
                // SceneMonoInstaller binds the selection panel's mediator too: with both installers on, AppManager's injection of it
                // finds two bindings and fails, so the scene's SelectionInstaller component stays disabled.
                if (installer is SelectionInstaller) installer.enabled = false;
                if (!(installer is SceneMonoInstaller scene) || scene._assemblyManagerPrefab == null) continue;
                var prefab = scene._assemblyManagerPrefab.gameObject;
                AssemblyImporterPrefabs.Build(prefab.AddComponent<AssemblyImporter>());
                var appManager = prefab.AddComponent<AppManager>();
                var controllerPanel = Engine.CreatePrefab("ControllerPanel");
                // The panel's collider (its width) and a first child holding the warning text.
                controllerPanel.AddComponent<BoxCollider>();
                controllerPanel.AddComponent<Microsoft.MixedReality.Toolkit.Utilities.Solvers.SolverHandler>();
                controllerPanel.AddComponent<Microsoft.MixedReality.Toolkit.Utilities.Solvers.Orbital>();
                Child("Canvas", controllerPanel).AddComponent<TMPro.TextMeshProUGUI>();
                controllerPanel.AddComponent<ControllerPanel>();
                SerializedData.Set(appManager, "_controllerPanelPrefab", controllerPanel);
                foreach (var field in new[] { "_sequenceSavedNotification", "_sequenceFailedNotification", "_setupIncompleteNotification",
                             "_setupIncompleteVirtualAttachablesNotification", "_difficultySwitchResetNotification" })
                    SerializedData.Set(appManager, field, ScriptableObject.CreateInstance<CalriNia.ARES.Systems.Notifications.ARESAcknowledgementNotificationContainer>());

                AssemblyStepPrefabs.Build(Child("ModularSystemStepSpawner", prefab).AddComponent<ModularSystemStepSpawner>());
                Child("ScreenshotRecorder", prefab).AddComponent<ScreenshotRecorder>();

                // The prefab's GameObjectContext: the ZenjectBinding of the target first, then the extension's installer.
                var context = prefab.AddComponent<GameObjectContext>();
                var binding = Child("ZenjectBinding", prefab).AddComponent<ZenjectBindingInstaller>();
                binding.Component = scene._assemblyManagerPrefab;
                var extension = Child("AssemblyExtensionInstaller", prefab).AddComponent<AssemblyExtensionInstaller>();
                extension.WorkInstructionsModel = ScriptableObject.CreateInstance<WorkInstructionsModel>();
                extension.WorkInstructionsPanelViewModel = ScriptableObject.CreateInstance<WorkInstructionsPanelViewModel>();
                extension.WorkInstructionsPanelViewModel.name = nameof(WorkInstructionsPanelViewModel);
                // The question a switch between Admin and Training asks while Admin work is unsaved (go ahead, stay).
                SerializedData.Set(extension.WorkInstructionsPanelViewModel, "_switchAppModeNotification",
                    SceneTools.Notification<CalriNia.ARES.Systems.Notifications.ARESConfirmationNotificationContainer>(2));
                extension.AssemblyHandMenuViewModel = ScriptableObject.CreateInstance<AssemblyHandMenuViewModel>();
                extension.AssemblyHandMenuViewModel.name = nameof(AssemblyHandMenuViewModel);
                AssemblyHandMenu(prefab, extension.AssemblyHandMenuViewModel);
                extension.TimeMarkerViewModel = ScriptableObject.CreateInstance<AssemblyTimeMarkerSubPanelViewModel>();
                extension.AssemblyExtensionPanelGuiMediator = Child("AssemblyExtensionPanel", prefab).AddComponent<AssemblyExtensionPanelGuiMediator>();
                GuiScene.Build(new Component[] { extension.AssemblyExtensionPanelGuiMediator });
                // The menu's header tab art: the collider fitter that the tab switches on and off as it is enabled.
                var menu = GuiScene.Profile<AssemblyMenuGuiProfile>(extension.AssemblyExtensionPanelGuiMediator).AssemblyMenuGuiPanel;
                foreach (var tab in menu.GetComponentsInChildren<CalriNia.ARES.Systems.Hierarchy.CanvasHeaderTab>(true))
                    tab.gameObject.AddComponent<Microsoft.MixedReality.Toolkit.UX.RectTransformColliderFitter>();
                AssemblyMenuScene.Build(menu, extension.WorkInstructionsPanelViewModel);
                context.Installers = new MonoInstaller[] { binding, extension };
            }
        }

        /// <summary>The assembly hand menu beside the palm-up bar, the hand-menu view model's view: its button, shown while the
        /// view model shows the menu (the bar open, an assembly imported), runs the command that opens the assembly menu.</summary>
        static void AssemblyHandMenu(GameObject prefab, AssemblyHandMenuViewModel viewModel)
        {
            var menu = Child("AssemblyHandMenu", prefab);
            menu.AddComponent<Peppermint.DataBinding.DataContext>();
            menu.AddComponent<CalriNia.ARES.Runtime.GlobalGUI.DataBinding.SerializedDataContextRegister>().ViewModel = viewModel;
            var button = Child("OpenAssemblyMenu", menu);
            button.AddComponent<Microsoft.MixedReality.Toolkit.UI.Interactable>();
            button.AddComponent<Microsoft.MixedReality.Toolkit.UI.PressableButton>();
            SerializedData.Set(button.AddComponent<PressableButtonBinder>(), "BindingPath", BindingPath(nameof(viewModel.OpenAssemblyMenuCommand)));
            var visibility = menu.AddComponent<BoolElementActivator>();
            SerializedData.Set(visibility, "_bindingPath", BindingPath(nameof(viewModel.IsHandMenuVisible)));
            SerializedData.Set(visibility, "_targetObjects", new List<GameObject> { button });
        }

        /// <summary>A binder's path: the property of the hand-menu view model.</summary>
        static BindingPath BindingPath(string property) => GuiPrefabs.Path(typeof(AssemblyHandMenuViewModel), property);

        static GameObject Child(string name, GameObject parent)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }
    }
}
