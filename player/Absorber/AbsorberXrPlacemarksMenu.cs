using _Absorber.App.Components.UI.Menu.Placemark;
using _Absorber.App.Visual.Abstractions;
using _Absorber.App.Components.UI.Menu.Populator;
using _Absorber.Core.Config;
using _Absorber.Infrastructure.Utility.ContentPopulator;
using _Absorber.Infrastructure.Visual.Abstractions;
using _Absorber.MRTK2App.Menus.Scroller;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;

namespace Absorber.Player
{
    /// <summary>
    /// AbsorberMain's XR placemarks menu (006, 015): the session's feature layers (the vector layers of the served services and
    /// the drawn ones) as a content list like the layers menu's; a layer's entry downloads its features when pressed and
    /// lists them, each with a checkbox for its visibility (the layer and feature context menus hold no options here).
    /// </summary>
    internal static class AbsorberXrPlacemarksMenu
    {
        public static GameObject AddToMain()
        {
            var menu = new GameObject("PlacemarksMenu");
            menu.SetActive(false);
            var grid = AbsorberScenes.Child(menu, "Grid");
            var scroller = menu.AddComponent<ScrollerMRTK>();
            AbsorberScenes.Set(scroller, "upButton", AbsorberScenes.Child(menu, "Up").AddComponent<Interactable>());
            AbsorberScenes.Set(scroller, "downButton", AbsorberScenes.Child(menu, "Down").AddComponent<Interactable>());
            AbsorberScenes.Set(scroller, "scrollBar", AbsorberScenes.Child(menu, "ScrollBar").transform);
            var populator = menu.AddComponent<ContentPopulator>();
            populator._staticItems = new StaticContentItem[0];
            AbsorberScenes.Set(populator, "container", grid.transform);
            AbsorberScenes.Set(populator, "_scroller", scroller);
            var layers = menu.AddComponent<FeatureLayerMenu>();
            AbsorberScenes.Set(layers, "activeApplicationMode", ApplicationMode.XRClient);
            AbsorberScenes.Set(layers, "groupButtonPrefab", AbsorberXrButtons.Ref<IGenericButton>(AbsorberXrButtons.Link(Engine.CreatePrefab("PlacemarkLayer"), toggle: true)));
            AbsorberScenes.Set(layers, "itemButtonPrefab", AbsorberXrButtons.Ref<IGenericButton>(AbsorberXrButtons.Link(Engine.CreatePrefab("Placemark"), toggle: true)));
            AbsorberScenes.Set(layers, "contentPopulator", AbsorberXrButtons.Ref<IContentPopulator>(populator));
            AbsorberScenes.Set(layers, "layerContextOptions", AbsorberContent.Options());
            AbsorberScenes.Set(layers, "featureContextOptions", AbsorberContent.Options());
            return menu;
        }
    }
}
