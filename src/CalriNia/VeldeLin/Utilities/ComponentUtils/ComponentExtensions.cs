/*
 * Returns a component of the requested type on a GameObject, adding one only when none is found;
 * the Component overload forwards to its GameObject.
 */
using UnityEngine;

namespace CalriNia.VeldeLin.Utilities.ComponentUtils
{
	public static class ComponentExtensions
	{
		public static T EnsureComponent<T>(this GameObject gameObject) where T : Component
		{
			var existingComponent = gameObject.GetComponent<T>();
			if (existingComponent) return existingComponent;

			T addedComponent = gameObject.AddComponent<T>();
			return addedComponent;
		}

		public static T EnsureComponent<T>(this Component component) where T : Component => component.gameObject.EnsureComponent<T>();
	}
}
