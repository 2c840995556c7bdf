/*
 * Reliable outgoing command whose only receiver is the given server connection. It carries the
 * JoinSessionRequest index to ask to join a session.
 */
using System;
using Debug = UnityEngine.Debug;

namespace CalriNia.Services.MultiUser.SubServices.SessionHandler
{
    public class JoinSessionOutCommand : ReliableOutCommand
    {
        public JoinSessionOutCommand(BaseSubService localSessionHandler, int serverConnectionId) : base(localSessionHandler)
        {
            CommandIndex = Convert.ToInt32(SessionCommands.JoinSessionRequest);
            ReceiverIds = new int[] { serverConnectionId };
        }
    }
}
