using System;
using UnityEngine;

namespace CalriNia.VeldeLin.Utilities.TypeUtils
{
	/// <summary>
	/// Used to indicate what types can be assigned to this public field. Used in the inspector.
	/// </summary>
	/// <example>
	/// [TypeConstraint(typeof(IInterface))]
	/// public SerializeReference myInterface;
	/// </example>
	public class TypeConstraintAttribute : PropertyAttribute
	{
		/// <summary>
		/// Only stores the type; nothing here checks the field against it.
		/// </summary>
		public TypeConstraintAttribute(Type type)
		{
			_type = type;
		}

		public Type Type => _type;
		private Type _type;
	}
}
