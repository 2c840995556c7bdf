// Stand-in for DOTween's DG.Tweening.DOVirtual (tweening library): tweens of plain values passed to a callback, and one-off eased values.
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOVirtual
    {
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate) =>
            new Tweener(duration, null, (t, loop) => onVirtualUpdate?.Invoke(Mathf.LerpUnclamped(from, to, t)));

        public static Tweener Color(Color from, Color to, float duration, TweenCallback<Color> onVirtualUpdate) =>
            new Tweener(duration, null, (t, loop) => onVirtualUpdate?.Invoke(UnityEngine.Color.LerpUnclamped(from, to, t)));

        /// <summary>The value between <paramref name="from"/> and <paramref name="to"/> at a linear percentage after easing.</summary>
        public static float EasedValue(float from, float to, float lifetimePercentage, Ease easeType) =>
            Mathf.LerpUnclamped(from, to, EaseFunctions.Evaluate(easeType, lifetimePercentage));
    }
}
