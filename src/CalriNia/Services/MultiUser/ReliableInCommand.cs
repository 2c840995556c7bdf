/*
 * Routes a reliably received command to its sub-service: the first byte of Bytes picks the
 * sub-service, and the rest is left for that sub-service's ExecuteIncomingCommand.
 */
namespace CalriNia.Services.MultiUser
{
    #region

    using SubServices;

    #endregion

    public class ReliableInCommand : BaseInCommand
    {
        public ReliableInCommand(MultiUserService service) : base(service)
        {
        }


        public virtual void Decode()
        {
            Deserialize();
        }

        protected void Deserialize()
        {
            // Reading by ref moves the Bytes field past the index byte, so the sub-service sees
            // only its own payload.
            byte subServiceIndex = SerializationProvider.ReadByte(ref Bytes);

            if (!SubServices.TryGetSubService(subServiceIndex, out BaseSubService subService))
            {
                string msg = $"Can not forward received command, sub-service " +
                                 $"with index {subServiceIndex} not found!";
                Service.DebugLogWarning(msg);
                return;
            }

            SubService = subService;
            try
            {
                // A sub-service that is not running drops the command without a log entry; one
                // that throws has the failure logged, not rethrown.
                if (subService.IsRunning)
                {
                    subService.ExecuteIncomingCommand(this);
                }
            }
            catch (System.Exception e)
            {
                string msg = $"Could not execute incoming command in sub-service " +
                             $"{SubService}!"
                             + $"\n\n{e.GetType()}: "
                             + e.Message +
                             "\n"
                             + e.StackTrace;
                Service.DebugLog(msg);
            }
        }
    }
}
