using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    /// <summary>
    /// Time helpers for animation curves used by the widget faders.
    /// </summary>
    public static class AnimationCurveExtensions
    {
        /// <summary>
        /// Time span the curve covers, from its first to its last key; 0 for fewer than two keys.
        /// </summary>
        public static float Duration(this AnimationCurve curve)
        {
            if (curve == null || curve.length < 2)
            {
                return 0f;
            }

            return curve[curve.length - 1].time - curve[0].time;
        }
    }
}
