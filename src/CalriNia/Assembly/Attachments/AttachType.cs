namespace CalriNia.Assembly.Attachments
{
    /// <summary>
    /// Defines the Attaching Behaviour of all Attachables etc. via code.
    /// <see cref="ExtRigidPart"/>, <see cref="ExtRigidPartCounterpart"/>,
    /// <see cref="ExtScrew"/>, <see cref="ExtScrewCounterpart"/>.
    /// </summary>
    public enum AttachType { Manual, Automatic }
}
