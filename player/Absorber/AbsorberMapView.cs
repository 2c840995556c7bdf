using _Absorber.AppUI.Builder.Elements.Buttons;
using _Absorber.AppUI.Builder.Elements.CompoundComponents;
using _Absorber.AppUI.Builder.Elements.Visual;
using _Absorber.AppUI.Components.Composite.MainView.MapView.Controllers;
using _Absorber.AppUI.Components.Field.CompositeFields.AdjustmentScroller;
using _Absorber.AppUI.Controllers.Topbar;
using _Absorber.Core.Utility.MathUtils;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UIElements;

namespace Absorber.Player
{
    /// <summary>
    /// The main view's map view of UIClientScene (its UXML is not in the repo), as 018's MapView controllers expect it: the
    /// view (MapViewController) filling the screen, its texture (MapViewTextureController, whose data source is the
    /// canvas-to-texture data of the input actions asset), the zoom scroller, the follow overlay, the map settings button
    /// and the compass; and the desktop's mouse, whose position the UI client reads.
    /// </summary>
    public static class AbsorberMapView
    {
        /// <summary>The "CanvasToMapRaycasterData" asset, shared by the input actions asset and the map view.</summary>
        internal static CanvasToTextureRaycasterData RaycastData;

        public static VisualElement Build()
        {
            if (Mouse.current == null) InputSystem.AddDevice<Mouse>("Mouse");
            var view = AbsorberUIClientScene.Linked(new VisualElement { name = "MapView" }, new MapViewController());
            view.style.position = Position.Absolute;
            var texture = AbsorberUIClientScene.Linked(new VisualElement { name = "MapTexture", dataSource = RaycastData }, new MapViewTextureController());
            foreach (var element in new[] { view, texture })
            {
                element.style.width = Screen.width;
                element.style.height = Screen.height;
            }
            view.Add(texture);
            view.Add(AbsorberUIClientScene.Linked(new AdjustmentScroller { name = "MapZoom" }, new MapViewZoomController()));
            view.Add(AbsorberUIClientScene.Linked(new FollowingUserOverlayElement(), new MapViewFollowController()));
            view.Add(AbsorberUIClientScene.Linked(new IconButton { name = "MapSettings" }, new MapSettingsController()));
            view.Add(AbsorberUIClientScene.Linked(new CompassElement(), new CompassElementController()));
            return view;
        }
    }
}
