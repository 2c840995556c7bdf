namespace _Absorber.Infrastructure.Managers.MapLocatables.Match
{
    /// <summary>
    /// Which way a MatchPosition copies a position. With TransformToTarget the matching object's
    /// position is copied onto its target; MatchPosition treats every other value as the reverse,
    /// so the target follows the matching object. The other names are the ones the app's tooltips,
    /// menus, hover markers and field-of-view visuals set.
    /// </summary>
    public enum MatchLogic
    {
        TransformToTarget,
        Position,
        Exact,
        Vector3,
        BoundsCenter,
        RotationMatchPosition,
        ProgressiveWithoutAverage
    }
}
