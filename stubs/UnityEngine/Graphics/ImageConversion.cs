// Stand-in for Unity's UnityEngine.ImageConversion (image conversion module): real PNG/JPG decode and encode via StbImageSharp/StbImageWriteSharp.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public static class ImageConversion
    {
        public static bool LoadImage(this Texture2D tex, byte[] data) => LoadImage(tex, data, false);

        /// <summary>
        /// markNonReadable is ignored and the pixels stay readable; Unity, when it is true, drops
        /// the CPU copy of the pixels after upload.
        /// </summary>
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable)
        {
            if (tex == null) throw new ArgumentNullException(nameof(tex));
            if (data == null || data.Length == 0) return false;
            try
            {
                var img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                tex.SetDecoded(img.Width, img.Height, img.Data);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            using var ms = new MemoryStream();
            new ImageWriter().WritePng(tex.ToRgbaTopDown(), tex.width, tex.height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
            return ms.ToArray();
        }

        public static byte[] EncodeToJPG(this Texture2D tex) => EncodeToJPG(tex, 75);

        public static byte[] EncodeToJPG(this Texture2D tex, int quality)
        {
            using var ms = new MemoryStream();
            new ImageWriter().WriteJpg(tex.ToRgbaTopDown(), tex.width, tex.height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms, Math.Max(1, Math.Min(100, quality)));
            return ms.ToArray();
        }

        public static byte[] EncodeToTGA(this Texture2D tex)
        {
            using var ms = new MemoryStream();
            new ImageWriter().WriteTga(tex.ToRgbaTopDown(), tex.width, tex.height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
            return ms.ToArray();
        }

        /// <summary>
        /// Always throws, whereas Unity encodes float textures to EXR.
        /// </summary>
        public static byte[] EncodeToEXR(this Texture2D tex) => throw new NotSupportedException("EXR encoding is not available in this player.");
    }
}
