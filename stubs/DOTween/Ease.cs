// Stand-in for DOTween's DG.Tweening.Ease, LoopType and TweenCallback (tweening library): the easing curves, loop kinds and callback delegates.
namespace DG.Tweening
{
    /// <summary>
    /// Easing curves for tweens; unlike DOTween's Ease, this stub has no Flash eases or internal
    /// values.
    /// </summary>
    public enum Ease
    {
        Unset,
        Linear,
        InSine,
        OutSine,
        InOutSine,
        InQuad,
        OutQuad,
        InOutQuad,
        InCubic,
        OutCubic,
        InOutCubic,
        InQuart,
        OutQuart,
        InOutQuart,
        InQuint,
        OutQuint,
        InOutQuint,
        InExpo,
        OutExpo,
        InOutExpo,
        InCirc,
        OutCirc,
        InOutCirc,
        InElastic,
        OutElastic,
        InOutElastic,
        InBack,
        OutBack,
        InOutBack,
        InBounce,
        OutBounce,
        InOutBounce
    }

    public enum LoopType
    {
        Restart,
        Yoyo,
        Incremental
    }

    public delegate void TweenCallback();

    public delegate void TweenCallback<in T>(T value);
}
