namespace CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService
{
    /// <summary>
    /// Rotation to apply to object when in tap to place mode
    /// </summary>
    public enum TapToPlaceRotation
    {
        /// <summary>
        /// Object up will be the same orientaiton as gravity
        /// </summary>
        GravityAligned,
        /// <summary>
        /// Object up will be object original up
        /// </summary>
        ObjectOriented,
        /// <summary>
        /// Object up will be global up
        /// </summary>
        FacingWorldUp,
        /// <summary>
        /// Do not apply a rotation
        /// </summary>
        DoNotRotate,
        Upright,
        TrueZero,
    }
}
