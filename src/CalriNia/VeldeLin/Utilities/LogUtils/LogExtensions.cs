using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CalriNia.VeldeLin.Utilities.LogUtils
{
	/// <summary>
	/// Offers some useful extension methods for <see cref="System.Collections.Generic.List{T}"/>
	/// </summary>
	public static class LogExtensions
	{
		/// <summary>
		/// Converts the collection to a string with elements separated by the separator.
		/// </summary>
		/// <param name="enumerable">The collection in question.</param>
		/// <param name="separator">The separator between the elements. ", " by default</param>
		/// <typeparam name="T">The elements' type.</typeparam>
		/// <returns>The representing string.</returns>
		public static string ConvertToReadableString<T>(this IEnumerable<T> enumerable, string separator = ", ")
		{
			// Each element goes through ToString, and null elements appear as empty text. A null
			// collection throws.
			return string.Join(separator, enumerable);
		}

		/// <summary>
		/// Converts the collection to a string with elements separated by the separator.
		/// </summary>
		/// <param name="list">The collection in question.</param>
		/// <param name="separator">The separator between the elements. ", " by default</param>
		/// <typeparam name="T">The elements' type.</typeparam>
		/// <returns>The representing string.</returns>
		public static string ConvertToReadableString<T>(this IList<T> list, string separator = ", ")
		{
			// Lists and arrays bind to this overload rather than the IEnumerable one, so a null
			// list yields null instead of throwing.
			return list?.AsEnumerable().ConvertToReadableString(separator);
		}

		/// <summary>
		/// Converts the dictionary to a string with every element's readable string separated by the separator.
		/// </summary>
		/// <param name="dictionary">The collection in question.</param>
		/// <param name="separator">The separator between the elements. ", " by default</param>
		/// <typeparam name="Key">The key type.</typeparam>
		/// <typeparam name="Value">The value type.</typeparam>
		/// <returns>The representing string.</returns>
		public static string ConvertToReadableString<Key, Value>(this Dictionary<Key, Value> dictionary, string separator = ", ")
		{
			// The bold tags are rich text, which the Unity console renders. A null dictionary
			// throws.
			return string.Join(separator, dictionary.Select(item => $"<b>Key:</b> {item.Key}, <b>Value</b>: {item.Value}"));
		}

		/// <summary>
		/// Converts the collection to a string with every element's name separated by the separator.
		/// </summary>
		/// <param name="list">The collection in question.</param>
		/// <param name="separator">The separator between the elements. ", " by default</param>
		/// <returns>The representing string.</returns>
		public static string ConvertNamesToReadableString(this IEnumerable<Object> list, string separator = ", ")
		{
			// A null or destroyed element throws when its name is read.
			return string.Join(separator, list.Select(item => item.name));
		}


		/// <summary>
		/// Converts the collection to a string with every element's name separated by the separator.
		/// </summary>
		/// <param name="list">The collection in question.</param>
		/// <param name="separator">The separator between the elements. ", " by default</param>
		/// <returns>The representing string.</returns>
		public static string ConvertNamesToReadableString(this IList<GameObject> list, string separator = ", ")
		{
			// Unlike the array overload, a null list is not guarded and throws.
			return list.AsEnumerable().ConvertNamesToReadableString(separator);
		}

		/// <summary>
		/// Converts the collection to a string with every element's name separated by the separator.
		/// </summary>
		/// <param name="list">The collection in question.</param>
		/// <param name="separator">The separator between the elements. ", " by default</param>
		/// <returns>The representing string.</returns>
		public static string ConvertNamesToReadableString(this GameObject[] list, string separator = ", ")
		{
			return list?.AsEnumerable().ConvertNamesToReadableString(separator);
		}
	}
}
