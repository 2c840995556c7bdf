// Stand-in for Zenject's Zenject.ConcreteIdBinderNonGeneric: what Bind(Type...) returns.
using System;
using System.Linq;

namespace Zenject
{
    public class ConcreteIdBinderNonGeneric : FromBinderNonGeneric
    {
        public ConcreteIdBinderNonGeneric(DiContainer container, BindInfo bindInfo) : base(container, bindInfo)
        {
        }

        public ConcreteIdBinderNonGeneric WithId(object identifier)
        {
            BindInfo.Identifier = identifier;
            return this;
        }

        public FromBinderNonGeneric To<TConcrete>()
        {
            BindInfo.ConcreteType = typeof(TConcrete);
            return this;
        }

        public FromBinderNonGeneric To(params Type[] concreteTypes)
        {
            // Keeps only the first type; Zenject binds every listed one.
            BindInfo.ConcreteType = concreteTypes.First();
            return this;
        }

        public FromBinderNonGeneric ToSelf() => this;
    }
}
