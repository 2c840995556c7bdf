// Stand-in for Zenject's Zenject.PlaceholderFactoryBase<TValue>: a factory whose making is set by the container's BindFactory.
using System.Collections.Generic;

namespace Zenject
{
    public abstract class PlaceholderFactoryBase<TValue> : IFactory
    {
        DiContainer container;
        BindInfo contractInfo;

        internal void Setup(DiContainer container, BindInfo contractInfo)
        {
            this.container = container;
            this.contractInfo = contractInfo;
        }

        /// <summary>Makes a value as the factory binding says, the parameters used first for its injection.</summary>
        protected TValue CreateInternal(List<object> extraArgs)
        {
            if (container == null)
            {
                throw new ZenjectException("Factory '" + GetType().Name + "' was not bound with Container.BindFactory.");
            }
            return (TValue)container.GetInstance(contractInfo, new InjectContext(container, typeof(TValue)) { ObjectType = GetType() }, extraArgs);
        }
    }
}
