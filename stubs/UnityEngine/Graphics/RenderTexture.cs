// Stand-in for Unity's UnityEngine.RenderTexture (core module): a render target's size and format; holds no GPU memory.
using UnityEngine.Experimental.Rendering;

namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width;
            m_Height = height;
            this.depth = depth;
            this.format = format;
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite) : this(width, height, depth, format) { }

        /// <summary>
        /// The GraphicsFormat argument is dropped and the texture gets RenderTextureFormat.Default,
        /// while Unity builds the texture in the given graphics format.
        /// </summary>
        public RenderTexture(int width, int height, int depth, GraphicsFormat format) : this(width, height, depth, RenderTextureFormat.Default) { }

        public RenderTexture(int width, int height, GraphicsFormat colorFormat, GraphicsFormat depthStencilFormat) : this(width, height, 0, RenderTextureFormat.Default)
        {
            graphicsFormat = colorFormat;
            this.depthStencilFormat = depthStencilFormat;
        }

        public RenderTexture(RenderTextureDescriptor desc) : this(desc.width, desc.height, desc.depthBufferBits, desc.colorFormat)
        {
            volumeDepth = desc.volumeDepth;
            antiAliasing = desc.msaaSamples;
            dimension = desc.dimension;
            depthStencilFormat = desc.depthStencilFormat;
            if (desc.graphicsFormat != GraphicsFormat.None) graphicsFormat = desc.graphicsFormat;
        }

        public RenderTexture(RenderTexture textureToCopy) : this(textureToCopy.width, textureToCopy.height, textureToCopy.depth, textureToCopy.format) { }

        public static RenderTexture active { get; set; }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public GraphicsFormat depthStencilFormat { get; set; }
        public int volumeDepth { get; set; } = 1;
        public int antiAliasing { get; set; } = 1;
        public bool useMipMap { get; set; }
        public bool autoGenerateMips { get; set; } = true;
        public bool enableRandomWrite { get; set; }
        public bool sRGB => false;
        public bool isPowerOfTwo { get; set; }
        public bool useDynamicScale { get; set; }
        /// <summary>
        /// Only size, format and depth go into the descriptor, so msaaSamples, volumeDepth,
        /// dimension and the graphics formats come back at the descriptor's defaults rather than
        /// this texture's values, unlike Unity.
        /// </summary>
        public RenderTextureDescriptor descriptor => new RenderTextureDescriptor(width, height, format, depth);
        bool m_Created;

        public bool Create() { m_Created = true; return true; }
        public void Release() { m_Created = false; }
        public bool IsCreated() => m_Created;
        public void DiscardContents() { }
        public void MarkRestoreExpected() { }
        public void GenerateMips() { }

        /// <summary>
        /// Each call allocates a new texture and ReleaseTemporary only marks it not created, unlike
        /// Unity, which pools temporaries and reuses them.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height) => new RenderTexture(width, height, 0);
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) => new RenderTexture(width, height, depthBuffer);
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) => new RenderTexture(width, height, depthBuffer, format);
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite) => new RenderTexture(width, height, depthBuffer, format);
        public static RenderTexture GetTemporary(RenderTextureDescriptor desc) => new RenderTexture(desc);
        public static void ReleaseTemporary(RenderTexture temp) { if (temp != null) temp.Release(); }
    }
}
