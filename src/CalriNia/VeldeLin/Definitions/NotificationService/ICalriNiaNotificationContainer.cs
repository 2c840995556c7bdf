/*
 * A notification's type and the material for its preview icon, both settable.
 */
using Microsoft.MixedReality.Toolkit;
using UnityEngine;


namespace CalriNia.VeldeLin.Definitions.NotificationService
{
    public interface ICalriNiaNotificationContainer
    {
        NotificationType NotificationType { get; set; }
        Material PreviewIconMaterial { get; set; }
    }
}
