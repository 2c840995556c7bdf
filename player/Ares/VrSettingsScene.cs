using System.Collections.Generic;
using CalriNia.ARES.GlobalGUI.DropDowns;
using CalriNia.ARES.GlobalGUI.HeaderTabs;
using CalriNia.ARES.GlobalGUI.Slider;
using CalriNia.ARES.Systems.ApplicationSettings;
using CalriNia.VeldeLin.Definitions.UserInterface;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The settings window's VirtualReality page as its art holds it (the custom prefab of the category's last item): 035's
    /// VrCustomSettingsUi with its fly-mode toggle buttons (free fly, teleport, horizontal fly), its header's two tabs (skybox,
    /// teleport), the skybox drop-down (the three built-in surroundings; the Skybox folder's images follow), the floor colour
    /// buttons (a button and a highlight per colour of the floor's palette) and the floor height slider; injected as the window
    /// instantiates it.
    /// </summary>
    public static class VrSettingsScene
    {
        public static GameObject Prefab()
        {
            var prefab = Engine.CreatePrefab("VrCustomSettings");
            var page = prefab.AddComponent<VrCustomSettingsUi>();
            foreach (var field in new[] { "_freeFlyToggleButton", "_teleportToggleButton", "_horizontalFlyToggleButton" })
            {
                var toggle = SceneTools.Child(field, prefab).AddComponent<Interactable>();
                toggle.NumOfDimensions = 2;
                SerializedData.Set(page, field, toggle);
            }
            var colors = SceneTools.Child("FloorColorSelector", prefab).AddComponent<FloorColorSelectorHandler>();
            var buttons = new List<CalriNiaAction>();
            var highlights = new List<GameObject>();
            for (int i = 0; i < ContentScene.FloorColors.Length; i++)
            {
                buttons.Add(SceneTools.Button("Color" + i, colors.gameObject));
                highlights.Add(SceneTools.Child("Highlight", buttons[i].gameObject));
            }
            SerializedData.Set(colors, "_colorButtons", buttons);
            SerializedData.Set(colors, "_selectionHighlights", highlights);
            SerializedData.Set(colors, "_colors", new List<Color>(ContentScene.FloorColors));
            SerializedData.Set(page, "_colorSelectorHandler", colors);
            SerializedData.Set(page, "_skyboxSelectionDropDown", SceneTools.Child("SkyboxDropDown", prefab).AddComponent<CanvasRegularDropDown>());
            var skyboxes = new List<DropDownItemContainer>();
            for (int i = 1; i <= 3; i++) skyboxes.Add(new DropDownItemContainer { Text = "Skybox " + i, UseLocaID = false, UseIcon = false });
            SerializedData.Set(page, "_defaultSkyboxDropDownItems", skyboxes);
            // The slider sets itself up (no step) when it starts.
            SerializedData.Set(page, "_floorHeightSlider", SerializedData.Set(SceneTools.Child("FloorHeightSlider", prefab).AddComponent<CalriNiaSlider>(), "_initializeManually", true));
            GuiPrefabs.DropDowns(prefab);
            InteractionWindowTabs.Tabs((ExtendedFlatHeader)SerializedData.Get(page, "_flatHeader"), 2);
            prefab.AddComponent<Zenject.ZenAutoInjecter>();
            return prefab;
        }
    }
}
