namespace CalriNia.Assembly.Core.Definitions
{
    /// <summary>
    /// Determines the difficulty of the <see cref="AttachmentManager"/>'s Training Mode. Simple mode requires the user to
    /// perform actions in exact order whereas Realistic does not enforce any order of actions
    /// </summary>
    public enum AttachmentMode
    {
        /// <summary>Perform actions in exact order.</summary>
        Simple,
        /// <summary>Do not require actions performed in order.</summary>
        Realistic
    }
}
