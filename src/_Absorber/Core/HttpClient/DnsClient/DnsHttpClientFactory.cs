// Own code (missing from the first commit: the repository has no factory for the AbsHttpClientInjector asset): the app's
// HTTP clients, plain GETs through DnsHttpClient.
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace _Absorber.Core.HttpClient.DnsClient
{
    /// <summary>
    /// Hands out one shared client; a failed request (error status, no connection) throws.
    /// </summary>
    public class DnsHttpClientFactory : IAbsHttpClientFactory, IAbsHttpClient
    {
        private static readonly DnsHttpClient Http = new();

        public IAbsHttpClient CreateClient() => this;

        public async UniTask<string> GetAsString(string url, CancellationToken token = default)
        {
            using var response = (await Http.GetAsync(url, token)).EnsureSuccessStatusCode();
            return await response.Content.ReadAsStringAsync(token);
        }

        public async UniTask<byte[]> GetAsBytes(string url, CancellationToken token = default)
        {
            using var response = (await Http.GetAsync(url, token)).EnsureSuccessStatusCode();
            return await response.Content.ReadAsByteArrayAsync(token);
        }

        public async UniTask<Texture2D> GetAsTexture(string url, CancellationToken token = default)
        {
            var texture = new Texture2D(2, 2);
            return texture.LoadImage(await GetAsBytes(url, token)) ? texture : throw new System.FormatException("No image at " + url);
        }
    }
}
