/*
 * Builds the map settings button and places it absolutely near the top left. CreateElement nests
 * an icon button inside two group containers that carry the button group style classes. The
 * MapSettingsUIController must receive that element in OnSerialize to find the button. Bind then
 * subscribes a click handler that sends the MapSettingsMenu popup signal, and Unbind removes it.
 */
using _Absorber.AppUI.Builder.Elements.Buttons;
using _Absorber.AppUI.UIBuilder._Abstract;
using _Absorber.AppUI.Utility;
using _Absorber.AppUI.Utility.Element;
using _Absorber.AppUI.Utility.Style;
using Doozy.Runtime.Signals;
using Doozy.Runtime.UIElements;
using Doozy.Runtime.UIElements.Extensions;
using Sirenix.OdinInspector;
using Ulink.Runtime;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.UIBuilder.MainView
{
    [CreateAssetMenu(fileName = "newMapSettingsUIBuilder", menuName = "UIBuilder/MapSettingsUIBuilder")]
    public class MapSettingsUIBuilder : UIControllerBuilder
    {
        // Optional inspector controls for positioning
        [SerializeField] private float topOffset = 10f;
        /// <summary>
        /// Pixel offsets applied in ModifyElement; the default places the group 10 pixels from both
        /// the top and left edges.
        /// </summary>
        [SerializeField] private float leftOffset = 10f;

        protected override IUlinkController CreateController() => new MapSettingsUIController();

        /// <summary>
        /// The outer and inner containers exist only to carry the group style classes; the returned
        /// outer container is what ModifyElement positions.
        /// </summary>
        protected override VisualElement CreateElement()
        {
            // Build the first div: ".abs-iconButtonGroup"
            var outerGroup = new VisualElement()
                .AddClass(Style_AbsButton.AbsIconButtonGroup);

            // Build the second div: ".abs-iconButtonGroupElement"
            var innerGroup = new VisualElement()
                .AddClass(Style_AbsButton.AbsIconButtonGroupElement);

            // Build the IconButton
            var iconButton = new IconButton()
                .AddClass(Sprite_Actions_Context.Actions_contextSettings)
                .AlignSelf(Align.Center)
                .Width(40)
                .Height(40);

            innerGroup
                .Add(iconButton);

            // Assemble the hierarchy
            outerGroup.Add(
                innerGroup
            );

            return outerGroup;
        }

        /// <summary>
        /// Caps the group at 150 by 150, lays it out in a row and positions it absolutely, so the
        /// offsets are taken from the parent's edges.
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

    public class MapSettingsUIController : IUlinkController
    {
        private IconButton _button;

        public bool RuntimeOnly { get; }

        /// <summary>
        /// Finds the first IconButton in the tree and throws MissingVisualElement if there is none,
        /// so the nesting in CreateElement must keep one.
        /// </summary>
        public void OnSerialize(VisualElement element) =>
            _button = element.Q<IconButton>()
                      ?? throw new MissingVisualElement(typeof(IconButton));

        public void Bind()
        {
            // Bind before OnSerialize is ignored. Repeated calls add the handler again, and Unbind
            // removes one copy each time.
            if (_button != null)
                _button.clicked += SendSignal;
        }

        public void Unbind()
        {
            if (_button == null) return;
            _button.clicked -= SendSignal;
        }

        /// <summary>
        /// An instance method, so Unbind only removes the subscription added by this same
        /// controller.
        /// </summary>
        private void SendSignal() =>
            Signal.Send(StreamId.Popup.MapSettingsMenu);
    }
}
