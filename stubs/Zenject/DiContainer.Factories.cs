// Stand-in for Zenject's Zenject.DiContainer (factory part): BindFactory binds a PlaceholderFactory type whose values come from a second, private binding.
using System.Collections.Generic;

namespace Zenject
{
    public partial class DiContainer
    {
        /// <summary>
        /// This stub gives BindFactory for zero to three factory parameters only; Zenject also has
        /// overloads for factories that take more parameters.
        /// </summary>
        public FactoryFromBinder<TContract> BindFactory<TContract, TFactory>() where TFactory : PlaceholderFactory<TContract>
            => BindFactoryCore<TContract, TFactory>();

        public FactoryFromBinder<TContract> BindFactory<TParam1, TContract, TFactory>() where TFactory : PlaceholderFactory<TParam1, TContract>
            => BindFactoryCore<TContract, TFactory>();

        public FactoryFromBinder<TContract> BindFactory<TParam1, TParam2, TContract, TFactory>()
            where TFactory : PlaceholderFactory<TParam1, TParam2, TContract>
            => BindFactoryCore<TContract, TFactory>();

        public FactoryFromBinder<TContract> BindFactory<TParam1, TParam2, TParam3, TContract, TFactory>()
            where TFactory : PlaceholderFactory<TParam1, TParam2, TParam3, TContract>
            => BindFactoryCore<TContract, TFactory>();

        FactoryFromBinder<TContract> BindFactoryCore<TContract, TFactory>() where TFactory : PlaceholderFactoryBase<TContract>
        {
            // The values' binding: not registered, used only by the factory (FromNew by default).
            var contractInfo = new BindInfo();
            contractInfo.ContractTypes.Add(typeof(TContract));

            var factoryInfo = NewBinding(typeof(TFactory));
            factoryInfo.IsCached = true;
            factoryInfo.Creator = (container, ctx, args) =>
            {
                var factory = (TFactory)container.Instantiate(typeof(TFactory), new List<object>());
                factory.Setup(container, contractInfo);
                return factory;
            };
            return new FactoryFromBinder<TContract>(this, contractInfo, factoryInfo);
        }
    }
}
