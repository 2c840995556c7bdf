using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CalriNia.VeldeLin.Utilities.ListUtils
{
	/// <summary>
	/// Utility class that supports an event invocation when a list is changed
	/// </summary>
	/// <typeparam name="T">The type of the elements</typeparam>
	public class ListChangeObserver<T> : List<T>
	{
		/// <summary>
		/// Gets called when an element is added or removed from the list
		/// </summary>
		public event Action ElementsChanged;

		public ListChangeObserver()
		{
		}

		public ListChangeObserver(IEnumerable<T> elements)
		{
			AddRange(elements);
		}

		/// <summary>
		/// Reading at or past Count returns default instead of throwing; a negative index still
		/// throws.
		/// </summary>
		public new T this[int index]
		{
			get => index < Count ? base[index] : default;
			set
			{
				base[index] = value;
				OnListChanged();
			}
		}

		/// <summary>
		/// These members hide the List&lt;T&gt; ones, so calls made through a List&lt;T&gt; or
		/// interface reference raise no event.
		/// </summary>
		public new void AddRange(IEnumerable<T> elements)
		{
			base.AddRange(elements);
			OnListChanged();
		}

		public new void Add(T element)
		{
			base.Add(element);
			OnListChanged();
		}


		public new void Remove(T element)
		{
			// The event is raised even when nothing matched.
			base.Remove(element);
			OnListChanged();
		}

		public new void Clear()
		{
			base.Clear();
			OnListChanged();
		}

		private void OnListChanged()
		{
			// Handler exceptions are logged and not passed to the caller.
			try
			{
				ElementsChanged?.Invoke();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}
}
