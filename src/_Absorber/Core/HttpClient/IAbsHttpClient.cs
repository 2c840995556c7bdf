using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace _Absorber.Core.HttpClient
{
    /// <summary>
    /// GET requests as the app uses them: the body as text, as bytes or decoded as a texture.
    /// A failed request throws.
    /// </summary>
    public interface IAbsHttpClient
    {
        UniTask<string> GetAsString(string url, CancellationToken token = default);

        UniTask<byte[]> GetAsBytes(string url, CancellationToken token = default);

        UniTask<Texture2D> GetAsTexture(string url, CancellationToken token = default);
    }
}
