// Stand-in for DOTween's DG.Tweening.ShortcutExtensions (tweening library): tweens of Transform position/rotation/scale and Material colour.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            var start = Vector3.zero;
            return new Tweener(duration, () => start = target.position, (t, loop) => target.position = Snap(Vector3.LerpUnclamped(start, endValue, t), snapping)).SetTarget(target);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            var start = Vector3.zero;
            return new Tweener(duration, () => start = target.localPosition, (t, loop) => target.localPosition = Snap(Vector3.LerpUnclamped(start, endValue, t), snapping)).SetTarget(target);
        }

        public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            var start = Quaternion.identity;
            return new Tweener(duration, () => start = target.rotation, (t, loop) => target.rotation = Quaternion.SlerpUnclamped(start, endValue, t)).SetTarget(target);
        }

        public static Tweener DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            var start = Quaternion.identity;
            return new Tweener(duration, () => start = target.localRotation, (t, loop) => target.localRotation = Quaternion.SlerpUnclamped(start, endValue, t)).SetTarget(target);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            var start = Vector3.zero;
            return new Tweener(duration, () => start = target.localScale, (t, loop) => target.localScale = Vector3.LerpUnclamped(start, endValue, t)).SetTarget(target);
        }

        /// <summary>Shakes the scale by <paramref name="punch"/> and springs back to the start scale.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            var start = Vector3.zero;
            return new Tweener(duration, () => start = target.localScale, (t, loop) =>
            {
                var decay = 1f - t;
                // The scale follows a decaying sine wave, unlike DOTween's keyframed punch, so
                // values partway through differ; both end back at the start scale.
                var wave = Mathf.Sin(t * Mathf.PI * Mathf.Max(1, vibrato)) * decay * Mathf.Clamp01(elasticity + (1 - elasticity) * decay);
                target.localScale = t >= 1f ? start : start + punch * wave;
            }).SetEase(Ease.Linear).SetTarget(target);
        }

        public static Tweener DOColor(this Material target, Color endValue, float duration)
        {
            var start = Color.white;
            return new Tweener(duration, () => start = target.color, (t, loop) => target.color = Color.LerpUnclamped(start, endValue, t)).SetTarget(target);
        }

        public static Tweener DOFade(this Material target, float endValue, float duration)
        {
            var start = 0f;
            return new Tweener(duration, () => start = target.color.a, (t, loop) =>
            {
                var c = target.color;
                c.a = Mathf.LerpUnclamped(start, endValue, t);
                target.color = c;
            }).SetTarget(target);
        }

        private static Vector3 Snap(Vector3 v, bool snapping) =>
            snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
    }
}
