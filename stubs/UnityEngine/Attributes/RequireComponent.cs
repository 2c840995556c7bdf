// Stand-in for Unity's UnityEngine.RequireComponent (core module): AddComponent adds the required components first.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public Type m_Type1;
        public Type m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }

        /// <summary>
        /// Yields every set type from each RequireComponent on the type, inherited ones included,
        /// so a type named by two attributes is yielded twice.
        /// </summary>
        internal static System.Collections.Generic.IEnumerable<Type> RequiredTypes(Type componentType)
        {
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (r.m_Type0 != null) yield return r.m_Type0;
                if (r.m_Type1 != null) yield return r.m_Type1;
                if (r.m_Type2 != null) yield return r.m_Type2;
            }
        }
    }
}
