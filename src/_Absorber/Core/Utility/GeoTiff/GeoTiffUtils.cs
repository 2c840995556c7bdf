/*
 * Decodes TIFF streams with LibTiff.Net into flat arrays. TaggedImageHeader collects the image
 * tags that size the output arrays. ExtractFloatGeoTiff byte-copies the first tile into a float
 * array. ExtractWmsStyledTiff byte-copies consecutive scanlines into a ushort array. Neither
 * method converts pixel formats: bytes land in the target array as stored.
 */
using System;
using System.IO;
using BitMiracle.LibTiff.Classic;
using _Absorber.Core.Extensions.Logging;
using Microsoft.Extensions.Logging;
using UnityEngine;
using ZLogger;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.Core.Utility.GeoTiff
{
    [AbsLog]
    public class GeotiffUtils
    {
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<GeotiffUtils>());
        private static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<GeotiffUtils>());
            }
        }
    
        /// <summary>
        /// Each tag missing from the file reads as 0, or as an empty string for Compression and
        /// PlanarConfig. A missing size therefore yields an empty output array.
        /// </summary>
        public record struct TaggedImageHeader : IEquatable<TaggedImageHeader>
        {
            public int BitsPerPixel { readonly get; private set; }
            public int Components { readonly get; private set; }
            public string Compression { readonly get; private set; }
            public int ImageHeight { readonly get; private set; }
            public int ImageWidth { readonly get; private set; }
            public string PlanarConfig { readonly get; private set; }
            public int TileHeight { readonly get; private set; }
            public int TileWidth { readonly get; private set; }

            internal static TaggedImageHeader Read(Tiff tiff)
            {
                FieldValue[]? imagewidth = tiff.GetField(TiffTag.IMAGEWIDTH);
                FieldValue[]? imagelength = tiff.GetField(TiffTag.IMAGELENGTH);
                FieldValue[]? bitspersample = tiff.GetField(TiffTag.BITSPERSAMPLE);
                FieldValue[]? samplesperpixel = tiff.GetField(TiffTag.SAMPLESPERPIXEL);
                FieldValue[]? tilewidth = tiff.GetField(TiffTag.TILEWIDTH);
                FieldValue[]? tilelength = tiff.GetField(TiffTag.TILELENGTH);
                FieldValue[]? compression = tiff.GetField(TiffTag.COMPRESSION);
                FieldValue[]? planarconfig = tiff.GetField(TiffTag.PLANARCONFIG);

                return new TaggedImageHeader()
                {
                    ImageWidth = imagewidth != null ? imagewidth[0].ToInt() : 0,
                    ImageHeight = imagelength != null ? imagelength[0].ToInt() : 0,
                    BitsPerPixel = bitspersample != null ? bitspersample[0].ToInt() : 0,
                    Components = samplesperpixel != null ? samplesperpixel[0].ToInt() : 0,
                    TileWidth = tilewidth != null ? tilewidth[0].ToInt() : 0,
                    TileHeight = tilelength != null ? tilelength[0].ToInt() : 0,
                    Compression = compression?[0].ToString() ?? string.Empty,
                    PlanarConfig = planarconfig?[0].ToString() ?? string.Empty,
                };
            }
        }
    
        /// <summary>
        /// Only the tile at origin, on plane 0, is read. The result always has width*height floats,
        /// and any part the tile does not cover stays zero. For a 256x256 image stored as one
        /// 256x256 tile of 32-bit samples, TileSize is 262144 bytes. That exactly fills the 65536
        /// floats.
        /// </summary>
        public static float[] ExtractFloatGeoTiff(Stream tiffStream)
        {
            using Tiff tiff = Tiff.ClientOpen("GeoTiffLoader", "r", tiffStream, new TiffStream());
            TaggedImageHeader header = TaggedImageHeader.Read(tiff);

            var width = header.ImageWidth;
            var height = header.ImageHeight;

            var tiffData = new float[width * height];
            var rows = tiff.TileSize();

            var data = new byte[rows];
            // ReadTile returns the number of bytes decoded, or a negative value on failure.
            int success = tiff.ReadTile(data, 0, 0, 0, 0, 0);

            if (success < 0)
            {
                Logger.ZLogWarning($"Failed to load tile");
                // On failure the caller still gets a correctly sized, all-zero array.
                return tiffData;
            }

            // The copy is clamped to the smallest of the buffer, the bytes read and the target's
            // capacity in bytes. A tile larger than the image therefore cannot overrun the array.
            var byteCount = Math.Min(Math.Min(rows, success), tiffData.Length * sizeof(float));
            Buffer.BlockCopy(data, 0, tiffData, 0, byteCount);

            return tiffData;
        }
    
        public static ushort[] ExtractWmsStyledTiff(Stream tiffStream)
        {
            using Tiff tiff = Tiff.ClientOpen("GeoTiffLoader", "r", tiffStream, new TiffStream());
            TaggedImageHeader header = TaggedImageHeader.Read(tiff);

            // The variable named width here holds the pixel count, height times width. count is
            // that count in bytes, at two bytes per ushort.
            var width = header.ImageHeight * header.ImageWidth;
            var count = width * 2;
            var tiffData = new ushort[width];

            // ScanlineSize gives the byte length of one decoded row. It sizes the reusable read
            // buffer.
            var rows = tiff.ScanlineSize();

            int y = 0;
            int j = 0;
            var data = new byte[rows];
            // j is the byte offset into the output. For example, with a 100x2 image of 16-bit
            // samples, each row is 200 bytes and count is 400. Row 0 lands at offset 0, row 1 at
            // offset 200, and then j reaches 400 and the loop stops. The loop also stops when
            // ReadScanline returns false.
            while (j < count && tiff.ReadScanline(data, y))
            {
                // The last row is clipped to the bytes left in the output, so a short output
                // cannot be overrun.
                var byteCount = Math.Min(rows, tiffData.Length * sizeof(ushort) - j);
                if (byteCount <= 0)
                {
                    break;
                }

                Buffer.BlockCopy(data, 0, tiffData, j, byteCount);
                // j advances by a full row even when the copy was clipped. The count test then
                // ends the loop.
                j += rows;
                y++;
            }

            return tiffData;
        }
    }
}
