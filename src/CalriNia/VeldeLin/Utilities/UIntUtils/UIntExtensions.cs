/*
 * Builds a random uint from 30 random high bits and 2 random low bits, so results span 0 to
 * uint.MaxValue.
 */
using System;

namespace CalriNia.VeldeLin.Utilities.UIntUtils
{
	public static class UIntExtensions
	{
		private static readonly Random _random = new Random();
		public static uint GetRandomUInt()
		{
			var rand1 = (uint)_random.Next(1 << 30);
			var rand2 = (uint)_random.Next(1 << 2);

			return ( rand1 << 2 ) | rand2;
		}
	}
}
