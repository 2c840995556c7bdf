/*
 * A reliable outgoing command that carries a join-session reply. Its command index is fixed to the
 * session handler's join response, and it targets a single receiver.
 */
using CalriNia.Services.MultiUser.SubServices;
using System;

namespace CalriNia.Services.MultiUser
{
    public class JoinSessionResponseCommand : ReliableOutCommand
    {
        /// <summary>
        /// CommandArgs must hold a SessionJoinResponseData, or reading this property throws.
        /// </summary>
        public SessionJoinResponseType ResponseType => (CommandArgs as SessionJoinResponseData).ResponseType;
        public NetworkConnection Connection = null;

        public int ReceiverId
        {
            get
            {
                // Int32.MinValue means no receiver has been set yet. The setter replaces
                // ReceiverIds with a one-element array, so any earlier receivers are dropped.
                if (ReceiverIds != null)
                {
                    return ReceiverIds[0];
                }

                return Int32.MinValue;
            }
            set
            {
                ReceiverIds = new int[] { value };
            }
        }

        public JoinSessionResponseCommand(BaseSubService localSessionHandler) : base(localSessionHandler)
        {
            CommandIndex = Convert.ToInt32(SubServices.SessionHandler.SessionCommands.JoinSessionResponse);
        }
    }
}
