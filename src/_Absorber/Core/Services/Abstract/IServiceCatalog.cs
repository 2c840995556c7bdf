using System;
using _Absorber.Core.Services.Definition;

namespace _Absorber.Core.Services.Abstract
{
    /// <summary>
    /// A service that registers further services: it reads its catalog through the catalog
    /// provider and creates one layer service per listed definition.
    /// </summary>
    public interface IServiceCatalog<TCatalogDefinition, TServiceDefinition, TServiceLayerType> : IService<TCatalogDefinition>
        where TCatalogDefinition : CatalogDefinition<TServiceLayerType>
        where TServiceDefinition : ServiceDefinition
        where TServiceLayerType : Enum
    {
        ICatalogProvider<TServiceDefinition> CatalogProvider { get; }
    }
}
