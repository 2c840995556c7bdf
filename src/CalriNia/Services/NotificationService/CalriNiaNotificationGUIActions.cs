/*
 * Defines the notification GUI's action hooks; the mediator creates an instance through
 * SetGuiActions.
 */
using System;

using UnityEngine;

using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;

using CalriNia.VeldeLin.Definitions.NotificationService;

namespace CalriNia.Services.NotificationService 
{
    public class CalriNiaNotificationGUIActions : CalriNiaGUIActions
    {
        /// <summary>
        /// Null until some code assigns a delegate, as public Action fields start empty.
        /// </summary>
        public Action OpenUI;
        public Action CloseUI;
    }
}
