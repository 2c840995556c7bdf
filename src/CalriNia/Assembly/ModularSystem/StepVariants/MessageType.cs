namespace CalriNia.Assembly.ModularSystem.StepVariants
{
    /// <summary>
    /// Defines how a message inside a step variant dialog is displayed.
    /// </summary>
    public enum MessageType
    {
        /// <summary>
        /// Undefined is -1, so a default-initialized field holds Info (0).
        /// </summary>
        Undefined = -1,
        Info = 0,
        Warning = 1
    }
}
