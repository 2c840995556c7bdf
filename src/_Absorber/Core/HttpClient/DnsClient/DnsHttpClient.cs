using System;
using System.Net.Http;
using System.Threading;
using Cysharp.Threading.Tasks;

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

        /// <summary>
        /// The GET as a UniTask, so callers can suppress its cancellation or hand it on as a Task.
        /// </summary>
        public new UniTask<HttpResponseMessage> GetAsync(string requestUri, CancellationToken cancellationToken) =>
            base.GetAsync(requestUri, cancellationToken).AsUniTask();

        public new UniTask<HttpResponseMessage> GetAsync(Uri requestUri, CancellationToken cancellationToken) =>
            base.GetAsync(requestUri, cancellationToken).AsUniTask();

        /// <summary>
        /// The body of a GET as text; null when the request fails, is answered with an error status
        /// or is cancelled (callers check the token).
        /// </summary>
        public UniTask<string> GetAsString(Uri url, CancellationToken token = default) => GetAsString(url?.AbsoluteUri, token);

        public async UniTask<string> GetAsString(string url, CancellationToken token = default)
        {
            try
            {
                using var response = await base.GetAsync(url, token);
                if (!response.IsSuccessStatusCode) return null;
                return await response.Content.ReadAsStringAsync(token);
            }
            catch (OperationCanceledException)
            {
                return null;
            }
            catch (HttpRequestException)
            {
                return null;
            }
        }

        /// <summary>
        /// True when the server at the URL answers at all (any status) within the timeout.
        /// </summary>
        public async UniTask<bool> CanReachUri(string url, int timeoutMs, CancellationToken token = default)
        {
            using var timeout = CancellationTokenSource.CreateLinkedTokenSource(token);
            timeout.CancelAfter(timeoutMs);
            try
            {
                using var request = new HttpRequestMessage(HttpMethod.Get, url);
                using var response = await SendAsync(request, HttpCompletionOption.ResponseHeadersRead, timeout.Token);
                return true;
            }
            catch (Exception e) when (e is OperationCanceledException or HttpRequestException or InvalidOperationException or UriFormatException)
            {
                return false;
            }
        }
    }
}
