/*
 * Holds references to the parts of one notification layout, and ARESNotification activates the
 * layout whose NotificationType matches.
 */
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.NotificationService;
using UnityEngine;

namespace CalriNia.ARES.Systems.Notifications
{
    public class ARESNotificationLayout : CalriNiaGUIElement
    {
        public NotificationType NotificationType;
        public GameObject       Title;
        public GameObject       BodyMessage;
        public GameObject       ButtonArea;
        /// <summary>
        /// Optional; when null, ARESNotification skips setting the icon material.
        /// </summary>
        public MeshRenderer     Icon;
    }
}
