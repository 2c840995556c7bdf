using _Absorber.App.Components.UI.Menu.Layers;
using _Absorber.App.Components.UI.Menu.Populator;
using _Absorber.Core.Config;
using _Absorber.Infrastructure.Utility.ContentPopulator;
using _Absorber.App.Visual.Abstractions;
using _Absorber.Infrastructure.Visual.Abstractions;
using _Absorber.MRTK2App.Menus.Scroller;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;

namespace Absorber.Player
{
    /// <summary>
    /// AbsorberMain's XR layers menu (006, 015): the imagery, elevation and active vector layers of the served services as a content list
    /// (a populator showing six entries at a time, with the MRTK scroller's up and down buttons and scroll bar); each entry
    /// is a checkbox button that switches its layer for the session.
    /// </summary>
    internal static class AbsorberXrLayersMenu
    {
        public static GameObject AddToMain()
        {
            var checkbox = AbsorberXrButtons.Link(Engine.CreatePrefab("LayerCheckbox"), toggle: true);
            var group = AbsorberXrButtons.Link(Engine.CreatePrefab("LayerGroup"), toggle: true);

            var menu = new GameObject("LayersMenu");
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
            foreach (var layers in new _Absorber.App.Components.UI.Menu.Layers.Abstract.LayerMenuBase[]
                         { menu.AddComponent<TextureLayerMenu>(), menu.AddComponent<ElevationLayerMenu>(), menu.AddComponent<ActiveVectorLayerMenu>() })
            {
                AbsorberScenes.Set(layers, "activeApplicationMode", ApplicationMode.XRClient);
                AbsorberScenes.Set(layers, "groupButtonPrefab", AbsorberXrButtons.Ref<IGenericButton>(group));
                AbsorberScenes.Set(layers, "itemButtonPrefab", AbsorberXrButtons.Ref<IGenericButton>(checkbox));
                AbsorberScenes.Set(layers, "contentPopulator", AbsorberXrButtons.Ref<IContentPopulator>(populator));
            }
            return menu;
        }
    }
}
