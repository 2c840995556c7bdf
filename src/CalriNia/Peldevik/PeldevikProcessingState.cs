namespace CalriNia.Peldevik
{
    /// <summary>
    /// State of export.
    /// </summary>
    public enum PeldevikProcessingState
    {
        /// <summary>
        /// The exporter is idle.
        /// </summary>
        Idle,
        /// <summary>
        /// The exporter has started.
        /// </summary>
        Started,
        /// <summary>
        /// The exporter has finished processing.
        /// </summary>
        Finished,
        /// <summary>
        /// The exporter has processed data and is ready to save data to file.
        /// </summary>
        Closed,
        /// <summary>
        /// The exporter has failed.
        /// </summary>
        Failed,
        /// <summary>
        /// The maximum export progress of the exporter is reached.
        /// </summary>
        Progress
    }
}
