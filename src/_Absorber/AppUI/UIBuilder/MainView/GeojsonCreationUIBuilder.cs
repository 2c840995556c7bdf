/*
 * Builds a row of three buttons for creating point, line and polygon features, absolutely placed
 * near the top left. The builder supplies the element and a GeojsonCreationUIController.
 * OnSerialize must run first, because it finds the button group and adds the tooltips. Bind then
 * subscribes each button to a static handler that sends the CreateGeojson popup signal with its
 * geometry type, and Unbind removes the same handlers.
 */
using _Absorber.AppUI.Builder.Elements.Buttons;
using _Absorber.AppUI.Builder.Elements.CompoundComponents;
using _Absorber.AppUI.UIBuilder._Abstract;
using _Absorber.AppUI.Utility;
using _Absorber.AppUI.Utility.Element;
using _Absorber.AppUI.Utility.Style;
using _Absorber.Core.Maps.Features.Network;
using Doozy.Runtime.Signals;
using Doozy.Runtime.UIElements;
using Doozy.Runtime.UIElements.Extensions;
using Sirenix.OdinInspector;
using Ulink.Runtime;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.UIBuilder.MainView
{
    [CreateAssetMenu(fileName = "newGeojsonCreation", menuName = "UIBuilder/GeojsonCreationGroup")]
    public class GeojsonCreationUIBuilder : UIControllerBuilder
    {
        /// <summary>
        /// Pixel offsets used by ModifyElement to place the button group from the top and left of
        /// its parent.
        /// </summary>
        [SerializeField] private float topOffset = 10f;
        [SerializeField] private float leftOffset = 60f;

        protected override IUlinkController CreateController() => new GeojsonCreationUIController();

        protected override VisualElement CreateElement() => new GeojsonCreationButtonsElement();

        /// <summary>
        /// Limits the group to 150 by 150, lays the buttons out in a row, and takes it out of
        /// normal flow so the offsets apply.
        /// </summary>
        protected override void ModifyElement(VisualElement element) =>
            element
                .FlexDirectionRow()
                .MaxHeight(150)
                .MaxWidth(150)
                .AbsolutePosition()
                .PositionTop(topOffset)
                .PositionLeft(leftOffset);
    }

    public class GeojsonCreationUIController : IUlinkController
    {
        private GeojsonCreationButtonsElement _buttonGroup;

        /// <summary>
        /// Has no setter or initializer, so it is always false.
        /// </summary>
        public bool RuntimeOnly { get; }

        public void OnSerialize(VisualElement element)
        {
            // Throws MissingVisualElement when no GeojsonCreationButtonsElement is found, which
            // stops the tooltips and button reference from being set.
            _buttonGroup = element.Q<GeojsonCreationButtonsElement>()
                       ?? throw new MissingVisualElement(typeof(GeojsonCreationButtonsElement));

            _buttonGroup.CreatePoint.AddTooltip(Locale_TooltipText.CreateNewPoint);
            _buttonGroup.CreateLine.AddTooltip(Locale_TooltipText.CreateNewLine);
            _buttonGroup.CreatePolygon.AddTooltip(Locale_TooltipText.CreateNewPolygon);
        }

        public void Bind()
        {
            // Without a prior OnSerialize the group is null and Bind does nothing. Calling Bind
            // twice adds each handler twice.
            if (_buttonGroup == null) return;
            _buttonGroup.CreatePoint.clicked += CreatePoint;
            _buttonGroup.CreateLine.clicked += CreateLine;
            _buttonGroup.CreatePolygon.clicked += CreatePolygon;
        }

        public void Unbind()
        {
            // Delegates made from the same static method compare equal, so each -= removes one
            // matching subscription added by Bind.
            if (_buttonGroup == null) return;
            _buttonGroup.CreatePoint.clicked -= CreatePoint;
            _buttonGroup.CreateLine.clicked -= CreateLine;
            _buttonGroup.CreatePolygon.clicked -= CreatePolygon;
        }

        /// <summary>
        /// Each handler sends the same stream id; only the DynamicFeatureGeometryType payload tells
        /// the receiver which shape to create.
        /// </summary>
        private static void CreatePoint() =>
            Signal.Send(StreamId.Popup.CreateGeojson, DynamicFeatureGeometryType.Point);

        private static void CreateLine() =>
            Signal.Send(StreamId.Popup.CreateGeojson, DynamicFeatureGeometryType.Line);

        private static void CreatePolygon() =>
            Signal.Send(StreamId.Popup.CreateGeojson, DynamicFeatureGeometryType.Polygon);
    }
}
