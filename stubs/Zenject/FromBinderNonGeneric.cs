// Stand-in for Zenject's Zenject.FromBinderNonGeneric: untyped From... choices (BindInterfacesTo, Bind(Type)).
using System;

namespace Zenject
{
    public class FromBinderNonGeneric : FromBinder
    {
        public FromBinderNonGeneric(DiContainer container, BindInfo bindInfo) : base(container, bindInfo)
        {
        }

        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromMethod<TConcrete>(Func<InjectContext, TConcrete> method)
        {
            BindInfo.Creator = (c, ctx, args) => method(ctx ?? new InjectContext(c, typeof(TConcrete)));
            return this;
        }

        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromMethod<TConcrete>(Func<TConcrete> method)
        {
            BindInfo.Creator = (c, ctx, args) => method();
            return this;
        }
    }
}
