using _Absorber.Core.Utility.PriorityHelper;
using System.Collections.Generic;


namespace System.Runtime.CompilerServices
{
	/// <summary>
	/// Declared so init-only setters, which the positional record struct needs, compile on a
	/// runtime that lacks this type.
	/// </summary>
	public static class IsExternalInit { }
}

namespace _Absorber.Infrastructure.Groups
{
	using UnityEngine;

	/// <summary>
	/// GroupIdentifier represents a unique group with a name and a priority.
	/// </summary>
	public readonly record struct GroupIdentifier(string name, GroupPriority GroupPriority, Sprite icon);

	/// <summary>
	/// GroupIdentifierComparer is a comparer class for GroupIdentifier objects.
	/// It implements the IComparer&lt;T&gt; interface with the type GroupIdentifier.
	/// The class compares two GroupIdentifier objects based on their Priority property.
	/// </summary>
	public class GroupIdentifierComparer : IComparer<GroupIdentifier>
	{
		/// <summary>
		/// Compares two GroupIdentifier objects based on their Priority property.
		/// </summary>
		/// <param name="x">The first GroupIdentifier object to compare.</param>
		/// <param name="y">The second GroupIdentifier object to compare.</param>
		/// <returns>
		/// A negative integer if x.Priority is greater than y.Priority,
		/// a positive integer if x.Priority is less than y.Priority,
		/// zero if x.Priority is equal to y.Priority.
		/// </returns>
		public int Compare(GroupIdentifier x, GroupIdentifier y)
		{
			// Sorts in descending priority: with priorities 5 and 2, the 5 group comes first.
			if (x.GroupPriority.Value > y.GroupPriority.Value) return -1;
			if (x.GroupPriority.Value < y.GroupPriority.Value) return 1;
			// Only priority is compared, so groups with equal priority but different names count
			// as equal and their order is not set by this comparer.
			return 0;
		}
	}
}
