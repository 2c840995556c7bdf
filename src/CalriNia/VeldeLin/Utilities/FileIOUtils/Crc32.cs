/*
 * Computes the standard reflected CRC-32 with a 256-entry lookup table built once at type load,
 * and formats the result as text; GetAsHash is the only public entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace CalriNia.VeldeLin.Utilities.FileIOUtils
{
	public static class Crc32
	{

		private const uint GENERATOR_POLY = 0xedb88320;

		/// <summary>
		/// Entry i is the register after shifting byte i through eight rounds, XORing in the
		/// polynomial whenever the low bit was set.
		/// </summary>
		private static readonly uint[] _checksumTable = Enumerable.Range(0, 256)
		                                                          .Select(i =>
		                                                          {
			                                                          uint tableEntry = (uint)i;

			                                                          for (int j = 0; j < 8; j++)
				                                                          tableEntry =
					                                                          (tableEntry & 1) != 0u
						                                                          ? GENERATOR_POLY ^ (tableEntry >> 1)
						                                                          : (tableEntry >> 1);

			                                                          return tableEntry;
		                                                          })
		                                                          .ToArray();

		private static uint Get<T>(IEnumerable<T> byteStream)
		{
			// Starts from all ones and complements the result; each element passes through
			// Convert.ToByte, which throws for values outside 0 to 255. The bytes of ASCII
			// "123456789" give CBF43926.
			return ~byteStream.Aggregate(0xFFFFFFFF,
			                             (checksumRegister, currentByte) =>
				                             _checksumTable[(checksumRegister & 0xFF) ^ Convert.ToByte(currentByte)] ^ (checksumRegister >> 8));
		}

		public static string GetAsHash<T>(IEnumerable<T> byteStream, string format = "X8")
		{
			return Get(byteStream)
				.ToString(format);
		}
	}
}
