// Stand-in for the Bing Maps SDK's Microsoft.Maps.Unity.TextureTile (map SDK): the image data of one map tile.
using System;
using UnityEngine;

namespace Microsoft.Maps.Unity
{
    public class TextureTile
    {
        private TextureTile(TextureFormat format, int width, int height, byte[] rawData, byte[] imageData)
        {
            Format = format;
            Width = width;
            Height = height;
            RawData = rawData;
            ImageData = imageData;
        }

        public TextureFormat Format { get; }
        public int Width { get; }
        public int Height { get; }
        public byte[] RawData { get; }
        public byte[] ImageData { get; }

        /// <summary>A tile from uncompressed pixels of <paramref name="format"/>.</summary>
        public static TextureTile FromRawData(TextureFormat format, int width, int height, byte[] rawData)
        {
            if (rawData == null) throw new ArgumentNullException(nameof(rawData));
            return new TextureTile(format, width, height, rawData, null);
        }

        /// <summary>A tile from encoded image bytes (PNG or JPEG).</summary>
        public static TextureTile FromImageData(byte[] imageData)
        {
            if (imageData == null) throw new ArgumentNullException(nameof(imageData));
            return new TextureTile(TextureFormat.RGBA32, 0, 0, null, imageData);
        }
    }
}
