// Stand-in for Unity's UnityEngine.Networking.DownloadedTextureParams / DownloadedTextureFlags (web request texture module): how a downloaded texture is built.
namespace UnityEngine.Networking
{
    [System.Flags]
    public enum DownloadedTextureFlags : uint
    {
        None = 0,
        Readable = 1,
        MipmapChain = 2,
        LinearColorSpace = 4
    }

    public struct DownloadedTextureParams
    {
        public DownloadedTextureFlags flags;
        public int mipmapCount;

        public static DownloadedTextureParams Default => new DownloadedTextureParams
        {
            flags = DownloadedTextureFlags.Readable | DownloadedTextureFlags.MipmapChain,
            mipmapCount = -1
        };

        public bool readable
        {
            get => (flags & DownloadedTextureFlags.Readable) != 0;
            set => flags = value ? flags | DownloadedTextureFlags.Readable : flags & ~DownloadedTextureFlags.Readable;
        }

        public bool mipmapChain
        {
            get => (flags & DownloadedTextureFlags.MipmapChain) != 0;
            set => flags = value ? flags | DownloadedTextureFlags.MipmapChain : flags & ~DownloadedTextureFlags.MipmapChain;
        }

        public bool linearColorSpace
        {
            get => (flags & DownloadedTextureFlags.LinearColorSpace) != 0;
            set => flags = value ? flags | DownloadedTextureFlags.LinearColorSpace : flags & ~DownloadedTextureFlags.LinearColorSpace;
        }
    }
}
