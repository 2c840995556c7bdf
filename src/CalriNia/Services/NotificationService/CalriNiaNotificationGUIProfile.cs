/*
 * Defines a ScriptableObject profile, creatable from the CalriNia asset menu, that stores the
 * prefabs for a notification and its button.
 */
using UnityEngine;

using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Core.Application;

namespace CalriNia.Services.NotificationService
{
    [CreateAssetMenu(menuName = "CalriNia/Services/Notification Service/Notification Manager GUI Profile", fileName = nameof(CalriNiaNotificationGUIProfile), order = 20)]
    public class CalriNiaNotificationGUIProfile : BaseCalnoDexGUIProfile
    {
        public GameObject NotificationPrefab;
        public GameObject NotificationButtonPrefab;

    }
}
