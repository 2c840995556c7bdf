// Stand-in for Zenject's Zenject.FromBinder: the From... choices of where a bound object comes from (plain types; the engine part is in FromBinder.Unity.cs).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenject
{
    public partial class FromBinder : ScopeConcreteIdArgConditionCopyNonLazyBinder
    {
        public FromBinder(DiContainer container, BindInfo bindInfo) : base(container, bindInfo)
        {
        }

        /// <summary>A new object of the concrete type, built with constructor injection.</summary>
        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromNew()
        {
            BindInfo.Creator = null;
            return this;
        }

        /// <summary>The object is resolved again from the container under its concrete type.</summary>
        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromResolve(object subIdentifier = null)
        {
            var concrete = BindInfo.EffectiveConcreteType;
            BindInfo.Creator = (c, ctx, args) => c.ResolveId(concrete, subIdentifier);
            return this;
        }

        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromInstance(object instance)
        {
            Container.SetInstance(BindInfo, instance);
            return this;
        }

        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromMethodUntyped(Func<InjectContext, object> method)
        {
            BindInfo.Creator = (c, ctx, args) => method(ctx ?? new InjectContext(c, BindInfo.EffectiveConcreteType));
            return this;
        }

        protected static List<object> ArgsOf(List<object> args) => args ?? new List<object>();
    }
}
