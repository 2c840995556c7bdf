using System;
using CalriNia.ARES.GlobalGUI;
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.Systems.UserManagement
{
    /// <summary>
    /// A data container that is used to define the user management GUI actions. A list of this container should be defined in the <see cref="UserManagementMediator"/>.
    /// </summary>
    public class UserManagementGUIActions : CalriNiaGUIActions
    {
        /// <summary>
        /// Both name providers stay null until assigned and must be set before they are invoked.
        /// </summary>
        public Func<string> GetInitialUserName;
        
        public Func<string> GetInitialDisplayName;

        public Action<string, bool> RequestNewDisplayName;
        public Action<CalriNiaKeyboardInputReceiver> ActivateInputFieldAction;
    }
}
