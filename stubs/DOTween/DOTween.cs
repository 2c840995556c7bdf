// Stand-in for DOTween's DG.Tweening.DOTween (tweening library): creates sequences and finds or kills tweens by id or target.
using System.Linq;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Sequence Sequence() => new Sequence();

        private static bool Matches(Tween tween, object targetOrId) =>
            ReferenceEquals(tween, targetOrId) || Equals(tween.id, targetOrId) || ReferenceEquals(tween.target, targetOrId);

        /// <summary>Kills every running tween with this id or target; returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            if (targetOrId == null) return 0;
            var killed = 0;
            foreach (var tween in DOTweenManager.Tweens.ToArray().Where(t => Matches(t, targetOrId)))
            {
                if (complete) tween.Complete();
                tween.Kill();
                killed++;
            }
            return killed;
        }

        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false) =>
            targetOrId != null && DOTweenManager.Tweens.Any(t => Matches(t, targetOrId) && t.active && !t.complete && (!alsoCheckIfIsPlaying || t.playing));
    }
}
