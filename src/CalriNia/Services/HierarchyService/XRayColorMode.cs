namespace CalriNia.Services.HierarchyService
{
    /// <summary>
    /// Colors of the x-ray visualization.
    /// </summary>
    public enum XRayColorMode
    {
        Color,
        BlackNWhite
    }
}
