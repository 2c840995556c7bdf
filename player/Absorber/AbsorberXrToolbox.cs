using _Absorber.App.Components.UI.Menu.Populator;
using _Absorber.App.Components.UI.Menu.Toolbox;
using _Absorber.App.Interactable.Network;
using _Absorber.App.Visual.Abstractions;
using _Absorber.Infrastructure.Visual.Abstractions;
using _Absorber.MRTK2App.Menus.Scroller;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI;
using TMPro;
using UnityEngine;

namespace Absorber.Player
{
    /// <summary>
    /// AbsorberMain's XR toolbox (006): the content's toolbox groups and the entries the licence allows, as a grid of the open
    /// group's entries (the group of highest priority opens first); each entry is a GrabAndClone item showing its unit's model. Grabbed by a hand, the item has the
    /// server build the unit (MapLocatableFactoryNetworkBridge); let go over the map, the unit is placed there.
    /// </summary>
    internal static class AbsorberXrToolbox
    {
        public static GameObject AddToMain()
        {
            var menu = new GameObject("ToolboxMenu");
            menu.SetActive(false);
            menu.AddComponent<ToolboxDataHolder>();
            var scroller = menu.AddComponent<ScrollerMRTK>();
            AbsorberScenes.Set(scroller, "upButton", AbsorberScenes.Child(menu, "Up").AddComponent<Interactable>());
            AbsorberScenes.Set(scroller, "downButton", AbsorberScenes.Child(menu, "Down").AddComponent<Interactable>());
            AbsorberScenes.Set(scroller, "scrollBar", AbsorberScenes.Child(menu, "ScrollBar").transform);
            var populator = menu.AddComponent<GridContentPopulator>();
            populator._staticItems = new StaticContentItem[0];
            AbsorberScenes.Set(populator, "container", AbsorberScenes.Child(menu, "Items").transform);
            AbsorberScenes.Set(populator, "groupsContainer", AbsorberScenes.Child(menu, "Groups").transform);
            AbsorberScenes.Set(populator, "_scroller", scroller);
            var toolbox = menu.AddComponent<ToolboxMenu>();
            AbsorberScenes.Set(toolbox, "groupButtonPrefab",
                AbsorberXrButtons.Ref<IContentItemBehavior>(AbsorberXrButtons.Link(Engine.CreatePrefab("ToolboxGroup"), toggle: true)));
            AbsorberScenes.Set(toolbox, "itemButtonPrefab", AbsorberXrButtons.Ref<IContentItemBehavior>(CreateItem()));
            AbsorberScenes.Set(toolbox, "contentPopulator", AbsorberXrButtons.Ref<IContentPopulator>(populator));
            return menu;
        }

        /// <summary>The entry's prefab: its label, the model's place, the hover and grab boxes and the altitude line, and the
        /// grab point a hand moves.</summary>
        static GrabAndClone CreateItem()
        {
            var item = Engine.CreatePrefab("ToolboxItem");
            var grabPoint = AbsorberScenes.Child(item, "GrabPoint");
            grabPoint.AddComponent<BoxCollider>().size = Vector3.one * 0.05f;
            grabPoint.AddComponent<ObjectManipulator>();
            grabPoint.AddComponent<NearInteractionGrabbable>();
            var clone = item.AddComponent<GrabAndClone>();
            AbsorberScenes.Set(clone, "grabPoint", grabPoint);
            AbsorberScenes.Set(clone, "modelVisuals", AbsorberScenes.Child(grabPoint, "Model"));
            AbsorberScenes.Set(clone, "hoverBoundingBoxPrefab", AbsorberScenes.Child(grabPoint, "HoverBox"));
            AbsorberScenes.Set(clone, "grabbedBoundingBoxPrefab", AbsorberScenes.Child(grabPoint, "GrabbedBox"));
            AbsorberScenes.Set(clone, "altitudeLine", AbsorberScenes.Child(grabPoint, "AltitudeLine"));
            AbsorberScenes.Set(clone, "label", AbsorberScenes.Child(item, "Label").AddComponent<TextMeshPro>());
            return clone;
        }
    }
}
