namespace _Absorber.Infrastructure.Popup
{
    /// <summary>
    /// How long a notification stays in the list: Short 5 s, Medium 10 s, Long 15 s; RemoveWhenOpened
    /// keeps it until the user opens it.
    /// </summary>
    public enum NotificationHandleTimeout
    {
        Short,
        Medium,
        Long,
        RemoveWhenOpened
    }
}
