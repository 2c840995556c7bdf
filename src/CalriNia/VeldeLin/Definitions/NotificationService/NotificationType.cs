/*
 * Notification kinds numbered 0 to 2; Acknowledgement is the default value.
 */
namespace CalriNia.VeldeLin.Definitions.NotificationService
{
    public enum NotificationType
    {
        Acknowledgement,
        Confirmation,
        CancelConfirmation
    }
}
