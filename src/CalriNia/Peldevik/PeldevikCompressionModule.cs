/*
 * Wraps a byte array in a single-entry zip archive and unpacks it again, using SharpZipLib streams
 * over memory. The segment overloads first copy the segment's window into a fresh array, because
 * the array overloads read the whole array. The segment Decompress can also skip a prefix of the
 * unpacked output.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;

namespace CalriNia.Peldevik
{
    /// <summary>
    /// This module compresses and decompresses bytes.
    /// </summary>
    public static class PeldevikCompressionModule
    {
        /// <summary>
        /// Compresses the given bytes.
        /// </summary>
        /// <param name="compressionLevel">Values [0-9].</param>
        public static byte[] Compress(byte[] input, int compressionLevel = 3)
        {
            byte[] returnData;

            using (var outputStream = new MemoryStream())
            {
                using (var inputStream = new MemoryStream(input))
                {
                    using (var zipStream = new ZipOutputStream(outputStream))
                    {
                        zipStream.SetLevel(compressionLevel);      //0 - store only to 9 - means best compression
                        var fileName = "peldevik file";

                        var entry = new ZipEntry(fileName) 
                        { 
                            DateTime = DateTime.Now 
                        };

                        zipStream.PutNextEntry(entry);

                        var buffer = new byte[4096];
                        StreamUtils.Copy(inputStream, zipStream, buffer);
                        zipStream.CloseEntry();

                        // Keeps outputStream open when zipStream is disposed; disposing zipStream
                        // finishes the archive, and the Position and ToArray calls below then read
                        // that complete archive from a stream that is still open.
                        zipStream.IsStreamOwner = false;
                    }
                }

                outputStream.Position = 0;
                returnData = outputStream.ToArray();
            }
            
            return returnData;
        }

        public static ArraySegment<byte> Compress(ArraySegment<byte> input)
        {
            // Only Count bytes from Offset are compressed, at the default level 3; for example, a
            // segment with offset 8 and count 100 yields a zip of exactly those 100 bytes.
            var bytes = new byte[input.Count];
            Buffer.BlockCopy(input.Array, input.Offset, bytes, 0, input.Count);
            var output = Compress(bytes);

            return new ArraySegment<byte>(output);
        }

        public static ArraySegment<byte> Decompress(ArraySegment<byte> input, int startOffset = 0)
        {
            var inputBytes = new byte[input.Count];
            Buffer.BlockCopy(input.Array, input.Offset, inputBytes, 0, input.Count);
            var decompressedBytes = Decompress(inputBytes);

            // Skips the first startOffset decompressed bytes; an offset greater than the unpacked
            // length makes the ArraySegment constructor throw.
            return new ArraySegment<byte>(decompressedBytes, startOffset, decompressedBytes.Length - startOffset);
        }

        /// <summary>
        /// Decompresses the given bytes.
        /// </summary>
        public static byte[] Decompress(byte[] input)
        {
            byte[] returnData;

            using (var outputStream = new MemoryStream())
            {
                using (var inputStream = new MemoryStream(input))
                {
                    using (var zipStream = new ZipInputStream(inputStream))
                    {
                        // Appends every entry's content to outputStream in archive order, so a
                        // multi-entry archive comes back concatenated and an archive with no
                        // entries yields an empty array.
                        while (true)
                        {
                            var entry = zipStream.GetNextEntry();
                            if (entry == null) break;

                            var fileName = entry.Name;

                            var buffer = new byte[4096];
                            StreamUtils.Copy(zipStream, outputStream, buffer);
                        }
                    }
                }

                outputStream.Position = 0;
                returnData = outputStream.ToArray();
            }
            
            return returnData;
        }
    }
}
