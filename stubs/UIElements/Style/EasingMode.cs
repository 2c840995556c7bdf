// Stand-in for Unity's UnityEngine.UIElements.EasingMode (UI Toolkit): easing curves of transitions.
namespace UnityEngine.UIElements
{
    public enum EasingMode
    {
        Ease, EaseIn, EaseOut, EaseInOut, Linear,
        EaseInSine, EaseOutSine, EaseInOutSine,
        EaseInCubic, EaseOutCubic, EaseInOutCubic,
        EaseInCirc, EaseOutCirc, EaseInOutCirc,
        EaseInElastic, EaseOutElastic, EaseInOutElastic,
        EaseInBack, EaseOutBack, EaseInOutBack,
        EaseInBounce, EaseOutBounce, EaseInOutBounce
    }
}
