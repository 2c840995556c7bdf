// Stand-in for Zenject's Zenject.IdScopeConcreteIdArgConditionCopyNonLazyBinder: the binder BindInstance returns (adds WithId).
namespace Zenject
{
    public class IdScopeConcreteIdArgConditionCopyNonLazyBinder : ScopeConcreteIdArgConditionCopyNonLazyBinder
    {
        public IdScopeConcreteIdArgConditionCopyNonLazyBinder(DiContainer container, BindInfo bindInfo) : base(container, bindInfo)
        {
        }

        public ScopeConcreteIdArgConditionCopyNonLazyBinder WithId(object identifier)
        {
            BindInfo.Identifier = identifier;
            return this;
        }
    }
}
