/*
 * Provides the colors used by the assembly code as static properties. Some are Unity constants,
 * some are fixed RGB values, and some are parsed from hex strings through VeldeLin's
 * ColorHelper.FromHex. It also maps each ScrewStatus to a display color.
 */
using CalriNia.Assembly.Attachments.Screws.Definitions;
using MixedRealityColor = UnityEngine.Color;

namespace CalriNia.Assembly.Utilities
{
    public static class ColorHelper
    {
        public static MixedRealityColor IxvivanColor => new MixedRealityColor(0.506f, 0.769f, 1f);

        /// <summary>
        /// Each of these expression-bodied properties calls FromHex again on every read, because
        /// the parsed color is not cached.
        /// </summary>
        public static MixedRealityColor MRTK_Green => VeldeLin.Utilities.ColorHelper.FromHex("#00B02D");
        public static MixedRealityColor MRTK_Red => VeldeLin.Utilities.ColorHelper.FromHex("#FF0000");

        public static MixedRealityColor HighlightColor => MixedRealityColor.yellow;
        public static MixedRealityColor CorrectColor => MixedRealityColor.green;
        public static MixedRealityColor WrongColor => MixedRealityColor.red;

        public static MixedRealityColor DisabledColor => VeldeLin.Utilities.ColorHelper.FromHex("#63666A");

        public static MixedRealityColor ToolTipAssembled => VeldeLin.Utilities.ColorHelper.FromHex("#6AC46A");
        public static MixedRealityColor ToolTipUnassembled => MixedRealityColor.black;

        /// <summary>
        /// Idle, IdleOnDrill and any status not listed give white. Grabbed and drill-attached
        /// screws share CorrectColor, which is green. Screwing gives blue and Screwed gives cyan.
        /// </summary>
        public static MixedRealityColor GetScrewColorByStatus(ScrewStatus status)
        {
            switch (status)
            {
                case ScrewStatus.Idle:
                    return MixedRealityColor.white;

                case ScrewStatus.IdleOnDrill:
                    return MixedRealityColor.white;

                case ScrewStatus.GrabbedWithHand:
                    return CorrectColor;

                case ScrewStatus.AttachedToDrill:
                    return CorrectColor;

                case ScrewStatus.Screwing:
                    return MixedRealityColor.blue;

                case ScrewStatus.Screwed:
                    return MixedRealityColor.cyan;

                default:
                    return MixedRealityColor.white;
            }
        }
    }
}
