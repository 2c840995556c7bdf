/*
 * Bundles a tween duration and DOTween ease as a serializable value; the constructor defaults them
 * to 0.25 and InOutSine.
 */
using DG.Tweening;

namespace CalriNia.Assembly.Utilities
{
    [System.Serializable]
    public struct TweenProperties
    {
        public float Duration;

        public Ease Ease;

        public TweenProperties(float duration = 0.25f, DG.Tweening.Ease ease = DG.Tweening.Ease.InOutSine)
        {
            Duration = duration;
            Ease = ease;
        }
    }
}
