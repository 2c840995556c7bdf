/*
 * Extension helpers for ArraySegment: Shift narrows a segment in place over the same array, and
 * both Slice overloads copy elements into a new array.
 */
using System;

namespace CalriNia.VeldeLin.Utilities.ArraySegmentUtils
{
	public static class ArraySegmentExtensions
	{
		public static void Shift<T>(this ref ArraySegment<T> segment, int offset)
		{
			segment = new ArraySegment<T>(segment.Array, segment.Offset + offset, segment.Count - offset);
		}

		public static ArraySegment<T> Slice<T>(this ArraySegment<T> origin, int startIndex, int count)
		{
			var newElements = new T[count];
			// startIndex counts from the start of origin.Array, not from origin.Offset.
			Array.Copy(origin.Array, startIndex, newElements, 0, count);

			return new ArraySegment<T>(newElements, 0, count);
		}

		public static ArraySegment<T> Slice<T>(this ArraySegment<T> origin, int startIndex)
		{
			return origin.Slice(startIndex, origin.Array.Length - startIndex);
		}
	}
}
