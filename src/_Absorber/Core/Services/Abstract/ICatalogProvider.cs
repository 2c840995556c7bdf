using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;

namespace _Absorber.Core.Services.Abstract
{
    /// <summary>
    /// Reads a catalog and returns one service definition per layer it lists.
    /// </summary>
    public interface ICatalogProvider<TServiceDefinition> : Definition.IServiceProvider
    {
        UniTask<IEnumerable<TServiceDefinition>> GetCatalogServices(CancellationToken token);
    }
}
