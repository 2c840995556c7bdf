/*
 * Creates the bottom bar map state element with a starting location and zoom.
 */
using _Absorber.AppUI.Builder.Elements.CompoundComponents;
using _Absorber.AppUI.UIBuilder._Abstract;
using _Absorber.AppUI.Utility.Element;
using _Absorber.Core.Network.Primatives;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.UIBuilder.MainView.BottomBar
{
    [CreateAssetMenu(fileName = "newMapCoordinateBuilder", menuName = "UIBuilder/Bottombar/MapCoordinateBuilder")]
    public class MapCoordinateBuilder : UIControllerBuilder
    {
        /// <summary>
        /// The element starts at the default NetworkLocation and a zoom of 19.1; this builder never
        /// changes either value after creation.
        /// </summary>
        protected override VisualElement CreateElement() =>
            new MapStateElement
            {
                MapLocation = default(NetworkLocation),
                MapZoom = 19.1f
            };
    }
}
