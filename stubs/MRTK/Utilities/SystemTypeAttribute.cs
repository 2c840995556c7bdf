// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Utilities.SystemTypeAttribute: base of the attributes that limit which types a SystemType field accepts.
using System;

namespace Microsoft.MixedReality.Toolkit.Utilities
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public abstract class SystemTypeAttribute : Attribute
    {
        protected SystemTypeAttribute(Type type, TypeGrouping grouping = TypeGrouping.ByNamespaceFlat)
        {
            Grouping = grouping;
        }

        public TypeGrouping Grouping { get; protected set; }

        public bool AllowAbstract { get; set; }

        public virtual bool IsConstraintSatisfied(Type type)
        {
            return AllowAbstract || !type.IsAbstract;
        }
    }
}
