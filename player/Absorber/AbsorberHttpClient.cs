using System.Threading;
using _Absorber.Core.HttpClient;
using _Absorber.Core.HttpClient.DnsClient;
using _Absorber.Core.Managers.HttpClient;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Absorber.Player
{
    /// <summary>
    /// The HTTP client factory the build's "AbsHttpClientInjector" asset holds (the asset and its factory class are not in
    /// the repo): every client is the app's DnsHttpClient. Register puts the asset into Resources.
    /// </summary>
    public sealed class AbsorberHttpClient : IAbsHttpClientFactory, IAbsHttpClient
    {
        public static void Register()
        {
            var injector = ScriptableObject.CreateInstance<AbsHttpClientInjector>();
            injector.name = nameof(AbsHttpClientInjector);
            AbsorberScenes.Set(injector, "_defaultFactory", new AbsorberHttpClient());
            Resources.Register(nameof(AbsHttpClientInjector), injector);
        }

        public IAbsHttpClient CreateClient() => this;

        public async UniTask<string> GetAsString(string url, CancellationToken token = default)
        {
            using var client = new DnsHttpClient();
            return await client.GetAsString(url, token);
        }

        public async UniTask<byte[]> GetAsBytes(string url, CancellationToken token = default)
        {
            using var client = new DnsHttpClient();
            using var response = await client.GetAsync(url, token);
            return response.IsSuccessStatusCode ? await response.Content.ReadAsByteArrayAsync(token) : null;
        }

        public async UniTask<Texture2D> GetAsTexture(string url, CancellationToken token = default)
        {
            var bytes = await GetAsBytes(url, token);
            await UniTask.SwitchToMainThread();
            if (bytes == null) return null;
            var texture = new Texture2D(2, 2);
            return texture.LoadImage(bytes) ? texture : null;
        }
    }
}
