// Stand-in for Zenject's Zenject.FromBinderGeneric<TContract>: typed From... choices (instance, method).
using System;

namespace Zenject
{
    public class FromBinderGeneric<TContract> : FromBinder
    {
        public FromBinderGeneric(DiContainer container, BindInfo bindInfo) : base(container, bindInfo)
        {
        }

        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromInstance(TContract instance) => base.FromInstance(instance);

        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromMethod(Func<TContract> method)
        {
            BindInfo.Creator = (c, ctx, args) => method();
            return this;
        }

        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromMethod(Func<InjectContext, TContract> method)
        {
            BindInfo.Creator = (c, ctx, args) => method(ctx ?? new InjectContext(c, typeof(TContract)));
            return this;
        }

        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromResolveGetter<TObj>(Func<TObj, TContract> getter)
        {
            BindInfo.Creator = (c, ctx, args) => getter(c.Resolve<TObj>());
            return this;
        }
    }
}
