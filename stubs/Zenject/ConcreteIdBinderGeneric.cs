// Stand-in for Zenject's Zenject.ConcreteIdBinderGeneric<TContract>: what Bind<T>() returns (WithId, To, From..., scope).
using System;
using System.Linq;

namespace Zenject
{
    public class ConcreteIdBinderGeneric<TContract> : FromBinderGeneric<TContract>
    {
        public ConcreteIdBinderGeneric(DiContainer container, BindInfo bindInfo) : base(container, bindInfo)
        {
        }

        public ConcreteIdBinderGeneric<TContract> WithId(object identifier)
        {
            BindInfo.Identifier = identifier;
            return this;
        }

        /// <summary>The contract is made as this concrete type.</summary>
        public FromBinderGeneric<TConcrete> To<TConcrete>() where TConcrete : TContract
        {
            BindInfo.ConcreteType = typeof(TConcrete);
            return new FromBinderGeneric<TConcrete>(Container, BindInfo);
        }

        public FromBinderNonGeneric To(params Type[] concreteTypes)
        {
            // Keeps only the first type, where Zenject binds the contract to every listed concrete
            // type.
            BindInfo.ConcreteType = concreteTypes.First();
            return new FromBinderNonGeneric(Container, BindInfo);
        }
    }
}
