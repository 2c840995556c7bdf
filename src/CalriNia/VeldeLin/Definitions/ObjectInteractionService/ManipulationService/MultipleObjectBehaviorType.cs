namespace CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService
{
    /// <summary>
    /// What to do if multiple objects are selected.
    /// Nearly equivalent to pivot point in Blender.
    /// </summary>
    public enum MultipleObjectBehaviorType
    {
        /// <summary>
        /// Objects share a common parent and move together.
        /// Rotation and scaling are relative to a common virtual center.
        /// Note that the local transforms of the objects always remains the same.
        /// Simultaneous transform is the default.
        /// </summary>
        Simultaneous,
        /// <summary>
        /// Objects rotate and scale around their individual origin.
        /// </summary>
        Individual,
        PivotCenter = Simultaneous,
        IndividualCenter = Individual,
        Collective,
    }
}
