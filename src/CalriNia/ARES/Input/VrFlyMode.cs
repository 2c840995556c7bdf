namespace CalriNia.ARES.Input
{
    /// <summary>
    /// VR navigation mode. The saved setting is the int value (0, Teleport, when nothing is saved)
    /// and toggling steps through the values 0..3 in order, so they run without gaps.
    /// </summary>
    public enum VrFlyMode
    {
        Teleport,
        FreeFly,
        HorizontalFly,
        None
    }
}
