namespace _Absorber.Core.Services.Definition
{
    /// <summary>
    /// A service reached over a URL: a URI template (RFC 6570, expanded by the UriTemplate
    /// formatters) and an optional API key filled into it.
    /// </summary>
    public abstract class ExternalUrlDefinition : ServiceDefinition
    {
        public string UriTemplate { get; set; } = string.Empty;

        public string ApiKey { get; set; }

        /// <summary>
        /// Optional address and expected answer for checking that the endpoint is up.
        /// </summary>
        public string ValidationURI { get; set; }

        public string ValidationResponse { get; set; }
    }
}
