/*
 * Reflection helpers that list the interfaces a class declares itself. The private overload starts
 * from all interfaces of the type, optionally drops those already implemented by its base class,
 * and optionally drops interfaces that are merely inherited by other listed interfaces; the public
 * generic overload then keeps only entries whose own inherited interfaces include T.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CalriNia.VeldeLin.Utilities.InterfaceUtils
{
	public static class InterfaceUtilities
	{
		public static bool HasInterface<T>(Type type)
		{
			// For an interface type GetInterfaces returns only the interfaces it extends, so an
			// interface never counts as having itself.
			HashSet<Type> typeInterfaces = new HashSet<Type>(type.GetInterfaces());

			if (typeInterfaces.Contains(typeof(T)))
			{
				return true;
			}

			return false;
		}

		public static Type[] GetImplementedInterfaces<T>(this Type type, bool includeInterfacesOfInputParentTypes = false,
		                                                 bool includeParentInterfaces = false)
		{
			if (!type.IsClass)
			{
				throw new NotSupportedException($"{type} must be a class but it is not!");
			}

			Type[] implementedInterfaces = GetImplementedInterfaces(type, includeInterfacesOfInputParentTypes, includeParentInterfaces);
			HashSet<Type> interfaceSet = new HashSet<Type>(implementedInterfaces);
			HashSet<Type> removeList = new HashSet<Type>();

			foreach (var Interface in implementedInterfaces)
			{
				if (!HasInterface<T>(Interface))
				{
					removeList.Add(Interface);
				}
			}

			interfaceSet.ExceptWith(removeList);

			// Example: for class C : IA, IB with IA : IBase and T = IBase, the list {IA, IB} keeps
			// only IA.
			return interfaceSet.ToArray();
		}

		private static Type[] GetImplementedInterfaces(this Type type, bool includeInterfacesOfInputParentTypes = false,
		                                               bool includeParentInterfaces = false)
		{
			if (!type.IsClass)
			{
				throw new NotSupportedException($"{type} must be a class but it is not!");
			}

			HashSet<Type> interfaceSet = new HashSet<Type>(type.GetInterfaces());
			Type parentInterface = type.BaseType;

			if (parentInterface != null && !includeInterfacesOfInputParentTypes)
			{
				interfaceSet.ExceptWith(parentInterface.GetInterfaces());
			}

			if (!includeParentInterfaces)
			{
				HashSet<Type> parentInterfaces = new HashSet<Type>();

				foreach (Type currentInterface in interfaceSet)
				{
					foreach (var interfaces in currentInterface.GetInterfaces())
					{
						parentInterfaces.Add(interfaces);
					}
				}

				interfaceSet.ExceptWith(parentInterfaces);
			}

			return interfaceSet.ToArray();
		}
	}
}
