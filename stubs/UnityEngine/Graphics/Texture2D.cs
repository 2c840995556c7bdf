// Stand-in for Unity's UnityEngine.Texture2D (core module): CPU-side RGBA pixels (origin bottom-left as in Unity); PNG/JPG via ImageConversion.
using System;
using UnityEngine.Experimental.Rendering;

namespace UnityEngine
{
    public sealed unsafe class Texture2D : Texture
    {
        byte* m_RawNative;
        int m_RawNativeLength;

        internal Color32[] m_Pixels;
        TextureFormat m_Format;
        bool m_MipChain;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true, false) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            Init(width, height, textureFormat, mipChain);
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear, bool createUninitialized)
        {
            Init(width, height, textureFormat, mipChain);
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, int mipCount, bool linear)
        {
            Init(width, height, textureFormat, mipCount != 1);
        }

        public Texture2D(int width, int height, GraphicsFormat format, TextureCreationFlags flags)
        {
            Init(width, height, TextureFormat.RGBA32, (flags & TextureCreationFlags.MipChain) != 0);
        }

        public Texture2D(int width, int height, GraphicsFormat format, int mipCount, TextureCreationFlags flags)
        {
            Init(width, height, TextureFormat.RGBA32, mipCount != 1);
        }

        Texture2D() { Init(4, 4, TextureFormat.RGBA32, false); }

        void Init(int w, int h, TextureFormat format, bool mipChain)
        {
            if (w < 0 || h < 0) throw new UnityException("Failed to create texture because of invalid parameters.");
            m_Width = w;
            m_Height = h;
            m_Format = format;
            m_MipChain = mipChain;
            m_Pixels = new Color32[w * h];
            for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = new Color32(205, 205, 205, 255);
        }

        internal override void CopyAssetStateTo(Object copy)
        {
            var t = (Texture2D)copy;
            t.m_Width = m_Width;
            t.m_Height = m_Height;
            t.m_Format = m_Format;
            t.m_Pixels = (Color32[])m_Pixels.Clone();
        }

        public TextureFormat format => m_Format;

        /// <summary>A texture over a native GPU texture; with no GPU here it is a plain CPU texture of that size (the native pointer is kept, not read).</summary>
        public static Texture2D CreateExternalTexture(int width, int height, TextureFormat format, bool mipChain, bool linear, IntPtr nativeTex)
        {
            var t = new Texture2D(width, height, format, mipChain, linear);
            t.m_External = nativeTex;
            return t;
        }

        public void UpdateExternalTexture(IntPtr nativeTex)
        {
            m_External = nativeTex;
            IncrementUpdateCount();
        }

        IntPtr m_External;

        public override int mipmapCount => m_MipChain ? 1 + (int)Math.Floor(Math.Log(Math.Max(1, Math.Max(width, height)), 2)) : 1;

        public bool alphaIsTransparency { get; set; }

        public int requestedMipmapLevel { get; set; }

        /// <summary>
        /// Each read makes a new 4x4 texture, so two reads give different objects; Unity returns
        /// one shared built-in texture.
        /// </summary>
        public static Texture2D whiteTexture => Solid(new Color32(255, 255, 255, 255));
        public static Texture2D blackTexture => Solid(new Color32(0, 0, 0, 255));
        public static Texture2D grayTexture => Solid(new Color32(128, 128, 128, 255));
        public static Texture2D redTexture => Solid(new Color32(255, 0, 0, 255));
        public static Texture2D normalTexture => Solid(new Color32(128, 128, 255, 255));
        public static Texture2D linearGrayTexture => Solid(new Color32(188, 188, 188, 255));

        static Texture2D Solid(Color32 c)
        {
            var t = new Texture2D(4, 4, TextureFormat.RGBA32, false);
            for (int i = 0; i < t.m_Pixels.Length; i++) t.m_Pixels[i] = c;
            return t;
        }

        int Index(int x, int y)
        {
            if (wrapMode == TextureWrapMode.Clamp)
            {
                x = Math.Max(0, Math.Min(width - 1, x));
                y = Math.Max(0, Math.Min(height - 1, y));
            }
            else
            {
                x = ((x % width) + width) % width;
                y = ((y % height) + height) % height;
            }
            return y * width + x;
        }

        public Color GetPixel(int x, int y) => width == 0 || height == 0 ? Color.clear : (Color)m_Pixels[Index(x, y)];

        /// <summary>
        /// The mip level is ignored here and in the other mip overloads, so level 0 is always read
        /// or written; Unity addresses the given mip.
        /// </summary>
        public Color GetPixel(int x, int y, int mipLevel) => GetPixel(x, y);

        public Color GetPixelBilinear(float u, float v)
        {
            float fx = u * width - 0.5f, fy = v * height - 0.5f;
            int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
            float tx = fx - x0, ty = fy - y0;
            Color a = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx);
            Color b = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx);
            return Color.Lerp(a, b, ty);
        }

        public Color GetPixelBilinear(float u, float v, int mipLevel) => GetPixelBilinear(u, v);

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            m_Pixels[y * width + x] = color;
        }

        public void SetPixel(int x, int y, Color color, int mipLevel) => SetPixel(x, y, color);

        public Color[] GetPixels() => GetPixels(0, 0, width, height);

        public Color[] GetPixels(int miplevel) => GetPixels();

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    result[j * blockWidth + i] = m_Pixels[(y + j) * width + x + i];
            return result;
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight, int miplevel) => GetPixels(x, y, blockWidth, blockHeight);

        public Color32[] GetPixels32() => (Color32[])m_Pixels.Clone();

        public Color32[] GetPixels32(int miplevel) => GetPixels32();

        public void SetPixels(Color[] colors) => SetPixels(0, 0, width, height, colors);

        public void SetPixels(Color[] colors, int miplevel) => SetPixels(colors);

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors == null) throw new ArgumentNullException(nameof(colors));
            if (colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    m_Pixels[(y + j) * width + x + i] = colors[j * blockWidth + i];
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors, int miplevel) => SetPixels(x, y, blockWidth, blockHeight, colors);

        public void SetPixels32(Color32[] colors) => SetPixels32(0, 0, width, height, colors);

        public void SetPixels32(Color32[] colors, int miplevel) => SetPixels32(colors);

        public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors)
        {
            if (colors == null) throw new ArgumentNullException(nameof(colors));
            for (int j = 0; j < blockHeight; j++)
                Array.Copy(colors, j * blockWidth, m_Pixels, (y + j) * width + x, blockWidth);
        }

        public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors, int miplevel) => SetPixels32(x, y, blockWidth, blockHeight, colors);

        public void Apply()
        {
            // Writes through the array from GetRawTextureData reach the pixels only here, and only
            // when the buffer holds a whole image; in Unity that array is the texture's own
            // memory, so pixel reads see the writes before Apply. Unity also uploads to the GPU
            // here, which this stub does not.
            if (m_RawNative != null)
            {
                var bytes = new byte[m_RawNativeLength];
                System.Runtime.InteropServices.Marshal.Copy((IntPtr)m_RawNative, bytes, 0, bytes.Length);
                if (bytes.Length >= width * height * BytesPerPixel(m_Format)) LoadRawTextureData(bytes);
            }
            IncrementUpdateCount();
        }

        /// <summary>A view of the texture's raw data (as Unity: writes show after Apply). The memory lives until the texture is destroyed.</summary>
        public Unity.Collections.NativeArray<T> GetRawTextureData<T>() where T : struct
        {
            byte[] raw = GetRawTextureData();
            if (m_RawNative == null || m_RawNativeLength != raw.Length)
            {
                if (m_RawNative != null) System.Runtime.InteropServices.NativeMemory.Free(m_RawNative);
                m_RawNative = (byte*)System.Runtime.InteropServices.NativeMemory.Alloc((nuint)Math.Max(1, raw.Length));
                m_RawNativeLength = raw.Length;
            }
            System.Runtime.InteropServices.Marshal.Copy(raw, 0, (IntPtr)m_RawNative, raw.Length);
            int size = System.Runtime.CompilerServices.Unsafe.SizeOf<T>();
            return new Unity.Collections.NativeArray<T>(m_RawNative, IntPtr.Zero, 0, raw.Length / size, Unity.Collections.Allocator.None);
        }

        public void LoadRawTextureData<T>(Unity.Collections.NativeArray<T> data) where T : struct
        {
            int size = System.Runtime.CompilerServices.Unsafe.SizeOf<T>();
            var bytes = new byte[data.Length * size];
            var src = Unity.Collections.LowLevel.Unsafe.NativeArrayUnsafeUtility.GetUnsafeReadOnlyPtr(data);
            System.Runtime.InteropServices.Marshal.Copy((IntPtr)src, bytes, 0, bytes.Length);
            LoadRawTextureData(bytes);
        }

        internal override void DestroyNow()
        {
            if (m_RawNative != null)
            {
                System.Runtime.InteropServices.NativeMemory.Free(m_RawNative);
                m_RawNative = null;
            }
            base.DestroyNow();
        }

        public void Apply(bool updateMipmaps) => Apply();

        /// <summary>
        /// makeNoLongerReadable is ignored and the pixels stay readable; in Unity it frees the CPU
        /// copy, so later pixel reads fail.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) => Apply();

        public bool Reinitialize(int width, int height) => Reinitialize(width, height, m_Format, m_MipChain);

        public bool Reinitialize(int width, int height, TextureFormat format, bool hasMipMap)
        {
            Init(width, height, format, hasMipMap);
            return true;
        }

        /// <summary>
        /// The GraphicsFormat is dropped and RGBA32 is used, as in the GraphicsFormat constructors;
        /// Unity keeps the requested format.
        /// </summary>
        public bool Reinitialize(int width, int height, GraphicsFormat format, bool hasMipMap) => Reinitialize(width, height, TextureFormat.RGBA32, hasMipMap);

        [Obsolete] public bool Resize(int width, int height) => Reinitialize(width, height);

        [Obsolete] public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) => Reinitialize(width, height, format, hasMipMap);

        public void LoadRawTextureData(byte[] data)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            // Formats other than RGB24, Alpha8 and R8 count as four bytes per pixel in RGBA order,
            // including compressed, 16-bit and float formats, which Unity lays out at their own
            // sizes.
            int bpp = BytesPerPixel(m_Format);
            if (data.Length < width * height * bpp) throw new UnityException("LoadRawTextureData: not enough data provided (will result in overread).");
            for (int i = 0; i < width * height; i++)
            {
                int o = i * bpp;
                m_Pixels[i] = m_Format switch
                {
                    TextureFormat.RGB24 => new Color32(data[o], data[o + 1], data[o + 2], 255),
                    TextureFormat.ARGB32 => new Color32(data[o + 1], data[o + 2], data[o + 3], data[o]),
                    TextureFormat.BGRA32 => new Color32(data[o + 2], data[o + 1], data[o], data[o + 3]),
                    TextureFormat.Alpha8 => new Color32(255, 255, 255, data[o]),
                    TextureFormat.R8 => new Color32(data[o], 0, 0, 255),
                    _ => new Color32(data[o], data[o + 1], data[o + 2], data[o + 3])
                };
            }
        }

        public void LoadRawTextureData(IntPtr data, int size)
        {
            var bytes = new byte[size];
            System.Runtime.InteropServices.Marshal.Copy(data, bytes, 0, size);
            LoadRawTextureData(bytes);
        }

        public byte[] GetRawTextureData()
        {
            int bpp = BytesPerPixel(m_Format);
            var data = new byte[width * height * bpp];
            for (int i = 0; i < width * height; i++)
            {
                var c = m_Pixels[i];
                int o = i * bpp;
                switch (m_Format)
                {
                    case TextureFormat.RGB24: data[o] = c.r; data[o + 1] = c.g; data[o + 2] = c.b; break;
                    case TextureFormat.ARGB32: data[o] = c.a; data[o + 1] = c.r; data[o + 2] = c.g; data[o + 3] = c.b; break;
                    case TextureFormat.BGRA32: data[o] = c.b; data[o + 1] = c.g; data[o + 2] = c.r; data[o + 3] = c.a; break;
                    case TextureFormat.Alpha8: data[o] = c.a; break;
                    case TextureFormat.R8: data[o] = c.r; break;
                    default: data[o] = c.r; data[o + 1] = c.g; data[o + 2] = c.b; data[o + 3] = c.a; break;
                }
            }
            return data;
        }

        static int BytesPerPixel(TextureFormat f) => f switch
        {
            TextureFormat.RGB24 => 3,
            TextureFormat.Alpha8 => 1,
            TextureFormat.R8 => 1,
            _ => 4
        };

        /// <summary>
        /// Leaves the pixels and format as they are; Unity converts the texture to a compressed
        /// format.
        /// </summary>
        public void Compress(bool highQuality) { }

        /// <summary>
        /// Copies nothing, so the pixels are unchanged; Unity reads the rectangle from the active
        /// render target into the texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }

        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }

        internal void SetDecoded(int w, int h, byte[] rgbaTopDown)
        {
            m_Width = w;
            m_Height = h;
            m_Pixels = new Color32[w * h];
            for (int y = 0; y < h; y++)
            {
                int src = (h - 1 - y) * w * 4;
                for (int x = 0; x < w; x++)
                {
                    int o = src + x * 4;
                    m_Pixels[y * w + x] = new Color32(rgbaTopDown[o], rgbaTopDown[o + 1], rgbaTopDown[o + 2], rgbaTopDown[o + 3]);
                }
            }
            IncrementUpdateCount();
        }

        internal byte[] ToRgbaTopDown()
        {
            var data = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
            {
                int dst = (height - 1 - y) * width * 4;
                for (int x = 0; x < width; x++)
                {
                    var c = m_Pixels[y * width + x];
                    int o = dst + x * 4;
                    data[o] = c.r; data[o + 1] = c.g; data[o + 2] = c.b; data[o + 3] = c.a;
                }
            }
            return data;
        }
    }
}
