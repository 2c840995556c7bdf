/*
 * Serializes the command and sends it over the session handler's reliable channel to the receivers
 * it lists.
 */
namespace CalriNia.Services.MultiUser
{
    using CalriNia.VeldeLin.Core.Application;
    using SubServices;
    using SubServices.SessionHandler;

    public class ReliableOutCommand : BaseOutCommand
    {
        public override bool IsReliable => true;

        protected BaseSessionHandler SessionHandler => Service.SessionHandler;

        public ReliableOutCommand(BaseSubService subService) : base(subService)
        {
        }

        /// <summary>
        /// Turns an existing command into a reliable one, taking over its payload and receivers
        /// under the same sub-service.
        /// </summary>
        public ReliableOutCommand(BaseOutCommand command) : base(command.SubService)
        {
            Bytes       = command.Bytes;
            ReceiverIds = command.ReceiverIds;
        }


        public override void Send()
        {
            // With no receivers, nothing is serialized or sent and no error is logged.
            if (ReceiverIds == null || ReceiverIds.Length == 0)
            {
                return;
            }

            if (Serialize())
            {
                SessionHandler.SendReliable(this);
            }
            else
            {
                CalnoDex.DebugLogError($"Reliable conversion failed for {this}");
            }
        }
    }
}
