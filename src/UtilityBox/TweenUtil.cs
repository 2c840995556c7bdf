using System;
using System.Collections;
using UnityEngine;

namespace UtilityBox
{
    /// <summary>
    /// Value tweens run as coroutines, and range mapping.
    /// </summary>
    public static class TweenUtil
    {
        /// <summary>
        /// Tweens a float from 'from' to 'to' over 'time' seconds, calling onTween every frame with the current value.
        /// The last call is always with 'to'; onFinish runs after it.
        /// </summary>
        public static IEnumerator LerpFloatCo(float from, float to, Action<float> onTween, float time, EaseType easeType, Action onFinish = null)
        {
            float elapsed = 0f;
            while (elapsed < time)
            {
                onTween?.Invoke(Mathf.LerpUnclamped(from, to, Ease(elapsed / time, easeType)));
                yield return null;
                elapsed += Time.deltaTime;
            }

            onTween?.Invoke(to);
            onFinish?.Invoke();
        }

        /// <summary>
        /// The eased progress (0..1) for a linear progress t (0..1).
        /// </summary>
        public static float Ease(float t, EaseType easeType)
        {
            switch (easeType)
            {
                default:
                    return t;
            }
        }

        /// <summary>
        /// Maps value from the range [inMin, inMax] onto [outMin, outMax] (not clamped): 0.25 of 0..1 onto -1..1 gives -0.5.
        /// </summary>
        public static float LerpMinMaxValuePair(float value, float inMin, float inMax, float outMin, float outMax)
        {
            return outMin + (value - inMin) * (outMax - outMin) / (inMax - inMin);
        }
    }
}
