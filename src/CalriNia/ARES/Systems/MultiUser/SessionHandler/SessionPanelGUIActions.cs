/*
 * Delegate sets that session GUI elements call back through. The base set supplies connection
 * state lookups and keyboard activation, and the connection variant adds the create session and QR
 * code connect actions.
 */
using CalriNia.ARES.GlobalGUI;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.Services.MultiUser;
using System;
using UnityEngine;
using UnityEngine.Localization;

namespace CalriNia.ARES.Systems.MultiUser.SessionHandler
{
    public abstract class BaseSessionGUIActions : CalriNiaGUIActions
    {
        public Func<ConnectionState, Material> GetConnectionStateMaterial;
        public Func<ConnectionState, LocalizedString> GetConnectionStateLocaID;
        public Action<CalriNiaKeyboardInputReceiver> ActivateInputFieldAction;
    }

    public abstract class BaseConnectionSessionGUIActions : BaseSessionGUIActions
    {
        public Action CreateSession;
        public Action ConnectViaQRCode;
    }
}
