/*
 * Read-only error record with a key, code, message and technical text. The private constructor and
 * setters mean it can only be built within the class itself.
 */
namespace CalriNia.Space.Licensing.Reprise
{
    public class LicenseErrorInfo
    {
        public string ErrorKey { get; private set; }
        public string ErrorCode { get; private set; }
        public string ErrorMessage { get; private set; }
        public string ErrorTechnical { get; private set; }

        private LicenseErrorInfo()
        {
        }
    }
}
