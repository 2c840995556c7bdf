// Stand-in for Zenject's factory binder: what BindFactory returns; its From... choices say how the factory makes each value.
namespace Zenject
{
    public class FactoryFromBinder<TContract> : FromBinderGeneric<TContract>
    {
        public FactoryFromBinder(DiContainer container, BindInfo contractInfo, BindInfo factoryInfo) : base(container, contractInfo)
        {
            FactoryBindInfo = factoryInfo;
        }

        public BindInfo FactoryBindInfo { get; }

        public FactoryFromBinder<TContract> WithId(object identifier)
        {
            FactoryBindInfo.Identifier = identifier;
            return this;
        }
    }
}
