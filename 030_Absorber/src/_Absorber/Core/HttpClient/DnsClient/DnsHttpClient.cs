using System.Net.Http;

namespace _Absorber.Core.HttpClient.DnsClient
{
    /// <summary>
    /// The HttpClient the app's services and providers make their requests with; host names are
    /// resolved by the system resolver. Dispose it after use.
    /// </summary>
    public class DnsHttpClient : System.Net.Http.HttpClient
    {
        public DnsHttpClient()
        {
        }

        public DnsHttpClient(HttpMessageHandler handler) : base(handler)
        {
        }

        public DnsHttpClient(HttpMessageHandler handler, bool disposeHandler) : base(handler, disposeHandler)
        {
        }
    }
}
