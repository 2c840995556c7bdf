namespace UtilityBox
{
    /// <summary>
    /// Easing curve of a tween (see TweenUtil.Ease).
    /// </summary>
    public enum EaseType
    {
        linear
    }
}
