// Stand-in for Zenject's Zenject.InjectContext: what is being resolved, for whom, from which container.
using System;

namespace Zenject
{
    /// <summary>
    /// Unlike Zenject's InjectContext, this stub has no parent context or fallback value.
    /// </summary>
    public class InjectContext
    {
        public InjectContext()
        {
        }

        public InjectContext(DiContainer container, Type memberType, object identifier = null, bool optional = false)
        {
            Container = container;
            MemberType = memberType;
            Identifier = identifier;
            Optional = optional;
        }

        public DiContainer Container { get; set; }
        public Type MemberType { get; set; }
        public object Identifier { get; set; }
        public bool Optional { get; set; }
        public InjectSources SourceType { get; set; }
        public Type ObjectType { get; set; }
        public object ObjectInstance { get; set; }
        public string MemberName { get; set; }
    }
}
