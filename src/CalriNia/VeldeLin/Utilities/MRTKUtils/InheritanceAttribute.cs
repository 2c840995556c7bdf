using System;
using Microsoft.MixedReality.Toolkit.Utilities;
using Microsoft.MixedReality.Toolkit;

namespace CalriNia.VeldeLin.Utilities.MRTKUtils
{
	/// <summary>
	/// Implements support for inheritable types in Application Profile
	/// </summary>
	public sealed class InheritanceAttribute : SystemTypeAttribute
	{
		/// <summary>
		/// The specific class type being limited to or inherited from.
		/// </summary>
		public Type ClassType { get; private set; }

		/// <summary>
		/// Constructs a attribute multi-type attribute to enable inheritance support.
		/// </summary>
		/// <param name="classType">The specific class type being limited to or inherited from.</param>
		/// <param name="grouping">What is being limited, Default is "Limited, Shows one type then all inherited from it.</param>
		public InheritanceAttribute(Type classType, TypeGrouping grouping) : base(classType, grouping)
		{
			ClassType = classType;
		}


		public override bool IsConstraintSatisfied(Type type)
		{
			// Accepts ClassType and types derived from it. IsSubclassOf follows base classes only,
			// so interfaces that implement ClassType don't match.
			return (type.IsClass || AllowAbstract || !type.IsAbstract) && (type.IsSubclassOf(ClassType) || type == ClassType);
		}
	}
}
