using _Absorber.AppUI.Components.Feedbacks.Label;
using _Absorber.AppUI.Components.RowItem;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Components.Layout.RowItem
{
   // A generic Element in a RowLayout. Must have a Label and an Element to hold
    public sealed class RowLabelItem<TMain> : global::_Absorber.AppUI.Components.RowItem.RowItem<VisualElement,
        StyledLabelPlain, TMain> where TMain : VisualElement, new()
    {
        public override VisualElement Prefix => null;

        /// <summary>
        /// Ignores picking so pointer events go to the row and its content rather than stopping at
        /// the label.
        /// </summary>
        public override StyledLabelPlain Description { get; } = new()
        {
            pickingMode = PickingMode.Ignore
        };

        /// <summary>
        /// Created with new(), which is why TMain needs a parameterless constructor.
        /// </summary>
        public override TMain MainContent { get; } = new();

        /// <summary>
        /// Calls Initialize here because all three parts are set up by this point.
        /// </summary>
        public RowLabelItem() : base()
        {
            Initialize();
        }
    }
}
