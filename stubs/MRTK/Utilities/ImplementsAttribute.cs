// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Utilities.ImplementsAttribute: a SystemType field accepts only classes implementing an interface.
using System;

namespace Microsoft.MixedReality.Toolkit.Utilities
{
    public sealed class ImplementsAttribute : SystemTypeAttribute
    {
        public ImplementsAttribute(Type interfaceType, TypeGrouping grouping) : base(interfaceType, grouping)
        {
            InterfaceType = interfaceType;
        }

        public Type InterfaceType { get; private set; }

        public override bool IsConstraintSatisfied(Type type)
        {
            return base.IsConstraintSatisfied(type) && type.IsClass && InterfaceType.IsAssignableFrom(type);
        }
    }
}
