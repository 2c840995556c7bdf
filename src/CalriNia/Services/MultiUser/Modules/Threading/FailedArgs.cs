/*
 * Carries the runnable that failed or disconnected, together with an optional exception and
 * message, for the Failed and Disconnected events.
 */
using System;

namespace CalriNia.Services.MultiUser.Modules.Threading
{
    public class FailedArgs
    {
        public readonly ManagedRunnable Sender;
        public readonly Exception Exception;
        public string ErrorMessage;

        public FailedArgs(ManagedRunnable sender)
        {
            Sender = sender;
        }

        public FailedArgs(ManagedRunnable sender, Exception e) : this(sender)
        {
            Exception = e;
        }

        public FailedArgs(ManagedRunnable sender, string errorMsg) : this(sender)
        {
            ErrorMessage = errorMsg;
        }

        public override string ToString()
        {
            // Joins the message and the exception's stack trace with a newline; with only an
            // exception the result starts with that newline, and with neither it is empty.
            var errorString = "";

            if (!string.IsNullOrEmpty(ErrorMessage))
            {
                errorString += ErrorMessage;
            }

            if (Exception != null)
            {
                errorString += Environment.NewLine + Exception.StackTrace;
            }
            return errorString;
        }
    }
}
