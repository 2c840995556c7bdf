/*
 * Holds a native RLM handle together with a status Key and error text read from the RLM library.
 * Subclasses supply the license handle, set Key, and call UpdateError, which fills ErrorMessage
 * and AdditionalMessage from a shared 512-byte buffer. Reset puts Key back to STATE_UNKNOWN and
 * empties both messages.
 */
namespace CalriNia.Space.Licensing.Reprise
{
    using System;

    public class BaseState
    {
        protected unsafe BaseState(nint rlmHandle)
        {
            _rlmHandle = rlmHandle;
        }

        protected unsafe BaseState()
        {
        }

        public const int STATE_UNKNOWN = -1000;

        private readonly unsafe nint _rlmHandle = (nint)0;

        private readonly byte[] _errorBuffer = new byte[512];

        public nint RlmHandle => _rlmHandle;

        protected virtual nint LicenseHandle { get; set; } = (nint)0;

        public int Key = STATE_UNKNOWN;

        public string ErrorMessage = "";

        public string AdditionalMessage = "";

        protected void UpdateError()
        {
            // rlm_errstring writes the text into _errorBuffer and returns a pointer that is turned
            // into a managed string.
            var chars = RLM.rlm_errstring(LicenseHandle, RlmHandle, _errorBuffer);
            var errorMessage = ToString(chars);

            // The first line becomes ErrorMessage, the second becomes AdditionalMessage, and any
            // later lines are dropped: "A\nB\nC" gives "A" and "B".
            if (errorMessage.Contains("\n"))
            {
                var strings = errorMessage.Split("\n");
                ErrorMessage = strings[0];
                if (strings.Length > 1)
                {
                    AdditionalMessage = strings[1];
                }
            }
            else
            {
                ErrorMessage = errorMessage;
            }
        }

        public virtual void Reset()
        {
            Array.Clear(_errorBuffer, 0, _errorBuffer.Length);
            Key = STATE_UNKNOWN;
            ErrorMessage = "";
            AdditionalMessage = "";
        }

        private string ToString(nint intPtr)
        {
            return RLM.marshalToString(intPtr);
        }

        public override string ToString()
        {
            return $"Key:{Key}, {ErrorMessage}";
        }
    }
}
