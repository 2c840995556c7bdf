using System;
using System.Collections.Generic;
using CalriNia.ARES.GlobalGUI.DropDowns;
using CalriNia.ARES.Runtime.GlobalGUI.DataBinding;
using CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.UI;
using CalriNia.ARES.Runtime.Systems.FlexibleParts.Scripts;
using CalriNia.ARES.Runtime.Systems.FlexibleParts.Scripts.UI;
using CalriNia.ARES.Systems.Hierarchy;
using CalriNia.Services.HierarchyService;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.VeldeLin.Definitions.UserInterface;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using Zenject;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The hierarchy window (the hand menu's hierarchy entry) as its art holds it: SpaceManagerMediator's GUI profile names a
    /// window that is a detachable menu first (the hand menu takes the window's first GUI element) with the space manager element
    /// beside it (its lists, panels, buttons and tab browsing blank), injected from the scene when the controller instantiates it;
    /// its property panel holds its tab header and the flexible-parts panel, bound to the scene's flexible-parts view model.
    /// </summary>
    public static class SpaceManagerScene
    {
        public static void Build(Func<Type, Component> sceneComponent)
        {
            var profile = GuiScene.Profile<SpaceManagerGuiProfile>(sceneComponent(typeof(SpaceManagerMediator)));
            var window = Engine.CreatePrefab("SpaceManager");
            window.AddComponent<ZenAutoInjecter>();
            SceneTools.DetachableWindow(window);
            var element = window.AddComponent<SpaceManagerGuiElement>();
            // The selection-mode and filter drop-downs' choices (an entry per mode, labelled with its name).
            element.SelectionDropDownContainers = Choices<SelectionModeType>();
            element.FilterDropDownContainers = Choices<HierarchyFilterModeType>();
            // The property panel beside the list: a detachable panel of its own.
            var properties = SceneTools.Child("PropertyPanel", window);
            properties.AddComponent<DetachablePanel>();
            var propertyPanel = properties.AddComponent<PropertyPanelGuiElement>();
            SerializedData.Set(element, "_propertyPanel", propertyPanel);
            // Its visualization panel (x-ray, outline colour palette) belongs to that property panel.
            var visualization = SceneTools.Child("VisualizationPanel", properties).AddComponent<VisualizationPanel>();
            SerializedData.Set(visualization, "_propertyPanel", propertyPanel);
            SerializedData.Set(propertyPanel, "_visualizationPanel", visualization);
            // Its content, shown while it is open: the tab header (a tab per property: x-ray, flexible parts, model tracking, mesh
            // collision) and the flexible-parts panel (generate, reset, thickness, smoothness, status panels) that its tab shows; the
            // panel hears the generation's state and target from the scene's flexible-parts view model (a bound method call).
            var content = SceneTools.Child("BasePanel", properties);
            SerializedData.Set(propertyPanel, "_basePanelGui", content);
            var tabs = SceneTools.Child("Tabs", content);
            var tabHandler = tabs.AddComponent<TabHeaderHandler>();
            SerializedData.Set(propertyPanel, "_tabHeaderHandler", tabHandler);
            SerializedData.Set(tabHandler, "_tabObject", GuiPrefabs.HeaderTab("PropertyTab"));
            SerializedData.Set(tabHandler, "_tabSpawnTransform", tabs.AddComponent<RectTransform>());
            var flexible = SceneTools.Child("FlexiblePartsPanel", content);
            flexible.SetActive(false);
            var flexiblePanel = flexible.AddComponent<FlexiblePartsGuiPanel>();
            SerializedData.Set(propertyPanel, "_flexiblePartsPanel", flexiblePanel);
            flexible.AddComponent<Peppermint.DataBinding.DataContext>();
            flexible.AddComponent<SerializedDataContextRegister>().ViewModel =
                ((SceneMonoInstaller)UnityEngine.Object.FindObjectOfType(typeof(SceneMonoInstaller), true)).FlexiblePartsViewModel;
            var state = flexible.AddComponent<FlexibleGenerationStateAndTarget_MethodInvocation_Binder>();
            SerializedData.Set(state, "BindingPath", GuiPrefabs.Path(typeof(FlexiblePartsViewModel), nameof(FlexiblePartsViewModel.FlexiblePartGenerationStateAndTarget)));
            state.targetMethods = new UnityEvent<(FlexiblePartGenerationState, HierarchyTreeElement)>();
            UnityEventTools.AddPersistentListener(state.targetMethods, flexiblePanel.UpdateGui);
            GuiPrefabs.FillAll(flexible);
            var flexibleTab = new TabDataContainer { TabSelected = new UnityEvent(), TabDeselected = new UnityEvent() };
            UnityEventTools.AddBoolPersistentListener(flexibleTab.TabSelected, flexible.SetActive, true);
            UnityEventTools.AddBoolPersistentListener(flexibleTab.TabDeselected, flexible.SetActive, false);
            SerializedData.Set(tabHandler, "_tabDataContainers", new List<TabDataContainer> { new TabDataContainer(), flexibleTab, new TabDataContainer(), new TabDataContainer() });
            // Each drop-down's list of choices; a hierarchy element per row of the tree list.
            GuiPrefabs.DropDowns(window);
            GuiPrefabs.ListRows(window, typeof(CalriNia.ARES.GlobalGUI.ScrollableLists.AresScrollableList), typeof(ElementObjectBehaviour));
            // A row (injected from the scene when the list instantiates it): its tree part (the element's values, the row's scaler), its
            // file part, and its button that toggles the element's selection.
            var list = window.GetComponentInChildren<CalriNia.ARES.GlobalGUI.ScrollableLists.AresScrollableList>(true);
            var row = ((Component)SerializedData.Get(list, "_listItemPrefab")).gameObject;
            row.AddComponent<ZenAutoInjecter>();
            row.AddComponent<ElementObjectScaler>();
            SceneTools.Child("Values", row).AddComponent<ElementObjectValueBehaviour>();
            SceneTools.Child("FileMenu", row).AddComponent<FileMenuListItem>();
            GuiPrefabs.FillAll(row);
            UnityEditor.Events.UnityEventTools.AddVoidPersistentListener(SceneTools.Child("SelectButton", row).AddComponent<Microsoft.MixedReality.Toolkit.UI.Interactable>().OnClick,
                row.GetComponent<ElementObjectBehaviour>().ToggleSelection);
            // A tab per model in the space (its button, label and highlight, the collider fitted to it while it is enabled).
            profile.TabGameObject = GuiPrefabs.Prefab("HierarchyTab", typeof(CanvasHeaderTab), typeof(CalriNia.ARES.GlobalGUI.HeaderTabs.HeaderTab));
            profile.TabGameObject.GetComponent<CalriNia.ARES.GlobalGUI.HeaderTabs.HeaderTab>().HighlightedBackground.AddComponent<UnityEngine.UI.Image>();
            SceneTools.Child("Label", profile.TabGameObject).AddComponent<TMPro.TextMeshProUGUI>();
            foreach (var tab in new[] { profile.TabGameObject, window })
                foreach (var header in tab.GetComponentsInChildren<CanvasHeaderTab>(true))
                    header.gameObject.AddComponent<Microsoft.MixedReality.Toolkit.UX.RectTransformColliderFitter>();
            foreach (var browse in new[] { "BrowseButtonPrevious", "BrowseButtonNext" })
                SceneTools.Button("Button", (GameObject)typeof(SpaceManagerGuiElement).GetField(browse).GetValue(element));
            GuiPrefabs.Interactables(window);
            // The property panel's toggle opens and closes it; its flexible toggle shows whether the element is flexible.
            GuiPrefabs.Toggle(((CalriNiaAction)SerializedData.Get(element, "_propertyPanelToggle")).InteractableComponent);
            ((CalriNiaAction)SerializedData.Get(propertyPanel, "_flexibleToggleButton")).InteractableComponent.NumOfDimensions = 2;
            profile.SpaceManagerPrefab = element;
        }

        static List<DropDownItemContainer> Choices<T>() where T : Enum
        {
            var choices = new List<DropDownItemContainer>();
            foreach (var name in Enum.GetNames(typeof(T))) choices.Add(new DropDownItemContainer { Text = name, UseLocaID = false, UseIcon = false });
            return choices;
        }
    }
}
