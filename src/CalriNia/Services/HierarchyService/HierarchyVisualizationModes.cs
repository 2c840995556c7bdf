namespace CalriNia.Services.HierarchyService
{
    /// <summary>
    /// Visualization of hierarchy elements: off, x-ray in three strengths, or edge detection.
    /// </summary>
    public enum HierarchyVisualizationModes
    {
        Off,
        XRayLow,
        XRayMedium,
        XRayHigh,
        EdgeDetection
    }
}
