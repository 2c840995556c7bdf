// Stand-in for DOTween's DG.Tweening.TweenSettingsExtensions (tweening library): chained setters of a tween's ease, delay, loops, id and callbacks.
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            // This setter also changes a tween that has been killed, whereas DOTween's SetEase
            // returns an inactive tween unchanged.
            if (t != null) t.ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null) t.delay = delay;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (t == null) return null;
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            if (t != null) t.id = id;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            if (t != null) t.target = target;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
        {
            if (t != null) t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onComplete = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onUpdate = action;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onKill = action;
            return t;
        }

        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onPlay = action;
            return t;
        }
    }
}
