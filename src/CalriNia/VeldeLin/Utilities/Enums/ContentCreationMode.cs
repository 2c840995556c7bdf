namespace CalriNia.VeldeLin.Utilities.Enums
{
    /// <summary>
    /// This enum determines which mode is selected.
    /// </summary>
    public enum ContentCreationMode
    {
        /// <summary>
        /// Members have no explicit values, so inserting one shifts the integer of every later
        /// member.
        /// </summary>
        Measurement,
        Explosion,
        Visualization,
        Multimedia,
        HandCapture,
        Collision,
        StackObjects,
        ComparingObjects,
        Annotation,
        ObjectAnimation
    }
}
