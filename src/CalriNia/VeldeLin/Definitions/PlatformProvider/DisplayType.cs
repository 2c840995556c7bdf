namespace CalriNia.VeldeLin.Definitions.PlatformProvider
{
    /// <summary>
    /// The kind of display of a device model.
    /// </summary>
    public enum DisplayType
    {
        NotDefined,
        HeadMounted3DTransparent,
        HeadMounted3DOpaque,
        Handheld,
        Stationary
    }
}
