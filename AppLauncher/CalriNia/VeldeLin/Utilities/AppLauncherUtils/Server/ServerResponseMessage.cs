/*
 * Message the server sends to a client. The factories set only Type. SendResponseToClient assigns
 * MessageId when the message is queued, and the caller sets Content, which otherwise stays null.
 */
using System;

namespace CalriNia.VeldeLin.Utilities.AppLauncherUtils.Server
{
    [Serializable]
    public class ServerResponseMessage
    {
        public int MessageId;
        public ServerResponseType Type;
        public string Content;

        public static ServerResponseMessage CreateCommandLineResponse()
        {
            return new ServerResponseMessage
            {
                Type = ServerResponseType.CommandLineArgs
            };
        }

        public static ServerResponseMessage CreateAckResponse()
        {
            return new ServerResponseMessage
            {
                Type = ServerResponseType.Ack
            };
        }
    }
}
