/*
 * A full-size overlay that flashes a thick white border and fades it out. It ignores picking, so
 * clicks pass through to the content beneath.
 */
#region

using _Absorber.AppUI.Utility.Element;
using _Absorber.AppUI.Utility.Style;
using UnityEngine;
using UnityEngine.UIElements;

#endregion

namespace _Absorber.AppUI.Builder.Elements.Visual
{
    [UxmlElement]
    public partial class FlashElement : VisualElement
    {
        /// <summary>
        /// These entries pair by index with the durations and delays below.
        /// </summary>
        static readonly string[] TransitionPropertyStrings = { "border-width", "border-color" };

        public FlashElement()
        {
            this.SetPickingMode(PickingMode.Ignore)
                .FullHeight()
                .FullWidth()
                .AbsolutePosition()
                .FlexGrow(1f)
                .BorderPercent(20f)
                .BorderColor(Color.white)
                .SetTransitionProperty(TransitionPropertyStrings)
                .TransitionDuration(new[] { 2000f, 3000f })
                .SetTransitionDelay(new[] { 100f, 100f })
                .EasingFunction(new[] { EasingMode.EaseOutCirc });

            // After 300 ms the border drops from 20 to 5 percent and turns transparent, so the
            // transitions animate width over 2000 ms and color over 3000 ms, each after a 100 ms
            // delay.
            schedule.Execute(() => { this.BorderPercent(5f).BorderColor(Color.clear); })
                .StartingIn(300);
        }
    }
}
