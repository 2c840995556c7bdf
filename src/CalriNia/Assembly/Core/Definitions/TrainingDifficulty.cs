namespace CalriNia.Assembly.Core.Definitions
{
    /// <summary>
    /// Determines the difficulty of the <see cref="AttachmentManager"/>'s Training Mode. Easy provides the user with
    /// hints for the next action, Gradual provides hints at the start, Strict provides no hints.
    /// </summary>
    public enum TrainingDifficulty
    {
        /// <summary>The Default State of a TrainingDifficulty when It's not set or defined. It will be set to Easy most of the time</summary>
        Unspecified = -1,
        /// <summary>This Setting Marks all next possible + correct Attachable as Next Attachable</summary>
        Easy = 0,
        /// <summary>This is currently not supported of handled</summary> 
        Medium,
        /// <summary>This is currently not supported of handled</summary>
        Hard
    }
}
