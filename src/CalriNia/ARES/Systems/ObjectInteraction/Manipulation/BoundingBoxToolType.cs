namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    /// <summary>
    /// The different elements of the manipulation GUI that use a toggle button to switch between a tool.
    /// </summary>
    internal enum BoundingBoxToolType
    {
        /// <summary>
        /// Internal, so it is visible only inside this assembly. BoundingBoxTool is the zero
        /// default.
        /// </summary>
        BoundingBoxTool,
        InspectionTool,
        BoundingBox = BoundingBoxTool,
    }
}
