// Stand-in for Unity's UnityEngine.RenderTextureDescriptor (core module): render target settings, data only.
using UnityEngine.Experimental.Rendering;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public struct RenderTextureDescriptor
    {
        public RenderTextureDescriptor(int width, int height) : this(width, height, RenderTextureFormat.Default, 0) { }

        public RenderTextureDescriptor(int width, int height, RenderTextureFormat colorFormat) : this(width, height, colorFormat, 0) { }

        public RenderTextureDescriptor(int width, int height, RenderTextureFormat colorFormat, int depthBufferBits)
        {
            this.width = width;
            this.height = height;
            this.colorFormat = colorFormat;
            this.depthBufferBits = depthBufferBits;
            volumeDepth = 1;
            msaaSamples = 1;
            useMipMap = false;
            autoGenerateMips = true;
            sRGB = false;
            enableRandomWrite = false;
            bindMS = false;
            memoryless = RenderTextureMemoryless.None;
            // graphicsFormat stays None instead of being derived from colorFormat, and the two
            // properties are set independently below; in Unity the constructor and the colorFormat
            // setter fill graphicsFormat from colorFormat.
            graphicsFormat = GraphicsFormat.None;
            depthStencilFormat = GraphicsFormat.None;
            dimension = TextureDimension.Tex2D;
            mipCount = -1;
        }

        public RenderTextureDescriptor(int width, int height, RenderTextureFormat colorFormat, int depthBufferBits, int mipCount, RenderTextureReadWrite readWrite)
            : this(width, height, colorFormat, depthBufferBits)
        {
            this.mipCount = mipCount;
            useMipMap = mipCount != 1;
            sRGB = readWrite != RenderTextureReadWrite.Linear;
        }

        public int width { get; set; }
        public int height { get; set; }
        public int msaaSamples { get; set; }
        public int volumeDepth { get; set; }
        public RenderTextureFormat colorFormat { get; set; }
        public int depthBufferBits { get; set; }
        public bool useMipMap { get; set; }
        public bool autoGenerateMips { get; set; }
        public bool sRGB { get; set; }
        public bool enableRandomWrite { get; set; }
        public bool bindMS { get; set; }
        public RenderTextureMemoryless memoryless { get; set; }
        public GraphicsFormat graphicsFormat { get; set; }
        public GraphicsFormat depthStencilFormat { get; set; }
        public TextureDimension dimension { get; set; }
        public int mipCount { get; set; }
        public VRTextureUsage vrUsage { get; set; }
        public ShadowSamplingMode shadowSamplingMode { get; set; }
    }
}
