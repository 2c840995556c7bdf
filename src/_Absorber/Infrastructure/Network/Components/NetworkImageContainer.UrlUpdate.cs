using System.Threading;
using Cysharp.Threading.Tasks;
using Unity.Collections;

namespace _Absorber.Infrastructure.Network.Components
{
    public partial class NetworkImageContainer
    {
        /// <summary>
        /// Every peer follows the networked URL: an empty URL drops the current texture, any other
        /// URL is downloaded (IsDownloadingTexture is true meanwhile) and handed to
        /// onTextureDownloaded. The download stops when the container despawns.
        /// </summary>
        private void OnUrlUpdated(FixedString4096Bytes previous, FixedString4096Bytes url)
        {
            if (string.IsNullOrEmpty(url.ToString()))
            {
                ResetTexture();
                return;
            }

            DownloadForUrl(_cts.Token).Forget();
        }

        private async UniTaskVoid DownloadForUrl(CancellationToken token)
        {
            IsDownloadingTexture = true;
            try
            {
                await DownloadTexture(token);
            }
            finally
            {
                IsDownloadingTexture = false;
            }
        }
    }
}
