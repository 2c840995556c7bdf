// Stand-in for DOTween's DG.Tweening.TweenExtensions (tweening library): control of a running tween (play, pause, complete, kill, state).
namespace DG.Tweening
{
    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active) return;
            if (complete) t.Complete();
            t.KillInternal();
        }

        /// <summary>Jumps to the end (infinite loops end their current loop) and fires OnComplete.</summary>
        public static void Complete(this Tween t)
        {
            if (t == null || !t.active || t.complete) return;
            // DOTween's Complete has no effect on a tween with infinite loops, but here it ends
            // the current loop: duration 2 and elapsed 5 give (int)(5 / 2) + 1 = 3 loops, so end =
            // 6.
            var end = t.loops < 0 ? t.duration * ((int)(t.elapsed / (t.duration <= 0 ? 1 : t.duration)) + 1) : t.FullDuration;
            t.delayElapsed = t.delay;
            t.GotoElapsed(end);
            t.Finish();
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null) t.playing = true;
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null) t.playing = false;
            return t;
        }

        public static bool IsActive(this Tween t) => t != null && t.active;

        public static bool IsPlaying(this Tween t) => t != null && t.active && t.playing && !t.complete;

        public static bool IsComplete(this Tween t) => t != null && t.complete;

        public static float ElapsedPercentage(this Tween t, bool includeLoops = true)
        {
            if (t == null) return 0;
            var total = includeLoops ? t.FullDuration : t.duration;
            return total <= 0 || float.IsInfinity(total) ? 0 : System.Math.Clamp(t.Elapsed(includeLoops) / total, 0, 1);
        }

        /// <summary>Tweens this tween's own time scale.</summary>
        public static Tweener DOTimeScale(this Tween target, float endValue, float duration)
        {
            var start = 0f;
            return new Tweener(duration, () => start = target.timeScale, (v, loop) => target.timeScale = start + (endValue - start) * v).SetTarget(target);
        }
    }
}
