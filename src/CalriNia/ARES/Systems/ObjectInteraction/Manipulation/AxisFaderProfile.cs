/*
 * Holds the colours, hover scale and easing used by AxisFader, which picks one colour per state
 * and reads the fade time and curve on every fade.
 */
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    /// <summary>
    /// Asset to calculate colors and timing of axis fade
    /// </summary>
    [CreateAssetMenu(menuName = "CalriNia/Services/Manipulation Service/Axis Fader Configuration", fileName = "AxisFaderProfile", order = 29)]
    internal class AxisFaderProfile : ScriptableObject
    {
        /// <summary>
        /// Target scale for both the hovered and the pressed state.
        /// </summary>
        [SerializeField]
        private Vector3 hoverScale = Vector3.one;

        [SerializeField]
        private Color normalColor = new Color(1f, 0f, 0f, 0.5f);

        [SerializeField]
        private Color hoverColor = new Color(1f, 0f, 0f);

        [SerializeField]
        private Color pressColor = new Color(1f, 1f, 0f);

        [SerializeField]
        private Color disabledColor = new Color(0.5f, 0f, 0f, 0.5f);

        /// <summary>
        /// Seconds, compared against accumulated Time.deltaTime.
        /// </summary>
        [SerializeField]
        private float fadeDuration = 0.3f;

        /// <summary>
        /// Default eases from 0 to 1 over one unit of curve time, so a fade goes from start fully
        /// to target.
        /// </summary>
        [SerializeField]
        private AnimationCurve curve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

        internal Vector3 HoverScale => hoverScale;

        internal Color NormalColor => normalColor;

        internal Color HoverColor => hoverColor;

        internal Color PressColor => pressColor;

        internal Color DisabledColor => disabledColor;

        internal float FadeDuration => fadeDuration;

        internal AnimationCurve Curve => curve;
    }
}
