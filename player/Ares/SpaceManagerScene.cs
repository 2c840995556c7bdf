using System;
using System.Collections.Generic;
using CalriNia.ARES.GlobalGUI.DropDowns;
using CalriNia.ARES.Systems.Hierarchy;
using UnityEngine;
using Zenject;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The hierarchy window (the hand menu's hierarchy entry) as its art holds it: SpaceManagerMediator's GUI profile names a
    /// window that is a detachable menu first (the hand menu takes the window's first GUI element) with the space manager element
    /// beside it (its lists, panels, buttons and tab browsing blank), injected from the scene when the controller instantiates it.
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
