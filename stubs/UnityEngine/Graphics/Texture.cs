// Stand-in for Unity's UnityEngine.Texture (core module): size and sampling settings of a texture; no GPU upload.
using System;
using UnityEngine.Experimental.Rendering;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;

        protected Texture() { }

        public virtual int width { get => m_Width; set => m_Width = value; }
        public virtual int height { get => m_Height; set => m_Height = value; }
        public virtual TextureDimension dimension { get; set; } = TextureDimension.Tex2D;
        public virtual bool isReadable => true;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public int anisoLevel { get; set; } = 1;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
        /// <summary>
        /// U, V and W all share wrapMode, so setting one sets all three; in Unity each axis keeps
        /// its own mode.
        /// </summary>
        public TextureWrapMode wrapModeU { get => wrapMode; set => wrapMode = value; }
        public TextureWrapMode wrapModeV { get => wrapMode; set => wrapMode = value; }
        public TextureWrapMode wrapModeW { get => wrapMode; set => wrapMode = value; }
        public float mipMapBias { get; set; }
        public virtual int mipmapCount => 1;
        public Vector2 texelSize => new Vector2(width > 0 ? 1f / width : 0, height > 0 ? 1f / height : 0);
        public uint updateCount { get; protected set; }
        public Hash128 imageContentsHash { get; set; }
        public virtual GraphicsFormat graphicsFormat { get; set; } = GraphicsFormat.R8G8B8A8_UNorm;
        public bool isDataSRGB => graphicsFormat.ToString().Contains("SRGB");
        public static int masterTextureLimit { get; set; }
        public static ulong totalTextureMemory => 0;
        public static bool allowThreadedTextureCreation { get; set; } = true;

        public IntPtr GetNativeTexturePtr() => IntPtr.Zero;

        public void IncrementUpdateCount() => updateCount++;
    }
}
