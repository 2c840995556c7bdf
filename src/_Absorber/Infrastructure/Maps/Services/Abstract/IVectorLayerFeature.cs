using System.Collections.Generic;
using System.Threading;
using _Absorber.Core.Maps.Features;
using Cysharp.Threading.Tasks;

namespace _Absorber.Infrastructure.Maps.Services.Abstract
{
    /// <summary>
    /// A vector layer service as the networked feature collections see it: it loads its named
    /// feature collections, says whether they change over time (dynamic layers are refreshed), and
    /// can be told to update its autosave.
    /// </summary>
    public interface IVectorLayerFeature
    {
        UniTask<List<IExternalVectorLayerProvider.NamedFeatureCollection>> GetFeatures(CancellationToken token);
        bool IsDynamic { get; }
        void UpdateAutosave();
    }
}
