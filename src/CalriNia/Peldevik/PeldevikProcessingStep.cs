namespace CalriNia.Peldevik
{
    /// <summary>
    /// PELDEVIK exporter processing step.
    /// </summary>
    public enum PeldevikProcessingStep
    {
        /// <summary>
        /// The underlying values run from 0 to 5 in declared order.
        /// </summary>
        Initialization,
        Mesh,
        Hierarchy,
        Renderer,
        Collect,
        Serialization
    }
}
