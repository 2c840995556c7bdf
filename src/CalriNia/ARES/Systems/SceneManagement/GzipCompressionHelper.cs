/*
 * Compresses and decompresses whole byte arrays in memory with GZipStream. The two-argument
 * overloads pick a variant that logs elapsed time through Unity's Debug.Log.
 * TryDecompressBytesAsync checks the gzip magic bytes and returns other input unchanged, so
 * callers can pass compressed or plain data.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace CalriNia.ARES.Systems.SceneManagement
{
	public static class GzipCompressionHelper
	{
		public static async Task<byte[]> CompressBytesAsync(byte[] uncompressedData, bool enableLogging)
		{
			if (enableLogging)
			{
				return await CompressBytesWithLoggingAsync(uncompressedData);
			}
			else
			{
				return await CompressBytesAsync(uncompressedData);
			}
		}

		public static async Task<byte[]> CompressBytesAsync(byte[] uncompressedData)
		{
			var compressedStream = new MemoryStream();

			try
			{
				// The GZipStream must be disposed before ToArray so the gzip trailer is flushed;
				// reading the buffer inside the using would give truncated output.
				using (var zipStream = new GZipStream(compressedStream, CompressionMode.Compress))
				{
					await zipStream.WriteAsync(uncompressedData, 0, uncompressedData.Length);
				}

				return compressedStream.ToArray();
			}
			finally
			{
				compressedStream?.Dispose();
			}
		}

		private static async Task<byte[]> CompressBytesWithLoggingAsync(byte[] uncompressedData)
		{

			var stopWatch = Stopwatch.StartNew();
			byte[] compressedData = await CompressBytesAsync(uncompressedData);
			stopWatch.Stop();


			// For 1000 bytes compressed to 250 this gives 75.00; incompressible data gives a
			// negative value, and empty input gives 0/0, which is NaN.
			double reduction = ((double)
					uncompressedData.Length - (double)compressedData.Length) / (double)uncompressedData.Length * 100;

			Debug.Log($"Compression took '{stopWatch.ElapsedMilliseconds}' ms, resulting in '{reduction:0.00}%' reduction in size.");

			return compressedData;
		}

		public static async Task<byte[]> DecompressBytesAsync(byte[] compressedBytes, bool enableLogging)
		{
			if (enableLogging)
			{
				return await DecompressBytesWithLoggingAsync(compressedBytes);
			}
			else
			{
				return await DecompressBytesAsync(compressedBytes);
			}
		}

		public static async Task<byte[]> DecompressBytesAsync(byte[] compressedBytes)
		{
			var decompressedStream = new MemoryStream();

			try
			{
				using (var compressedStream = new MemoryStream(compressedBytes))
				using (var zipStream = new GZipStream(compressedStream, CompressionMode.Decompress))
				{
					// Copies until the end of the gzip stream, so the whole payload is held in
					// memory.
					await zipStream.CopyToAsync(decompressedStream);
				}

				return decompressedStream.ToArray();
			}
			finally
			{
				decompressedStream?.Dispose();
			}
		}

		private static async Task<byte[]> DecompressBytesWithLoggingAsync(byte[] compressedBytes)
		{

			var stopWatch = Stopwatch.StartNew();
			byte[] decompressedBytes = await DecompressBytesAsync(compressedBytes);
			stopWatch.Stop();

			Debug.Log($"Decompressing Bytes took '{stopWatch.ElapsedMilliseconds}' ms..");

			return decompressedBytes;
		}

		public static async Task<byte[]> TryDecompressBytesAsync(byte[] compressedBytes, bool enableLogging = false)
		{
			// For bytes 1F 8B ... the data is decompressed; arrays shorter than two bytes, or with
			// other leading bytes, are returned as the same array.
			if (compressedBytes.IsCompressedAsGzip())
			{
				return await DecompressBytesAsync(compressedBytes, enableLogging);
			}
			else
			{
				return compressedBytes;
			}
		}

		/// <summary>
		/// Returns true if the byte-array first two bytes is the gzip magic numbers.
		/// </summary>
		private static bool IsCompressedAsGzip(this IReadOnlyList<byte> data)
		{
			return data.Count >= 2 && data[0] == 0x1F && data[1] == 0x8B;
		}

	}
}
