/*
 * Service provider that fetches a named layer's features inside a map bounding box as a
 * NetTopologySuite collection. It raises StateChanged with the new service state and carries an
 * enabled flag.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using Microsoft.Geospatial;
using NetTopologySuite.Features;

namespace _Absorber.Core.Maps.Features
{
    public interface IFeatureRequester : Services.Definition.IServiceProvider
    {
        event System.Action<Services.Abstract.ServiceState> StateChanged;

        string LayerName { get; }
        
        bool Enabled { get; set; }

        UniTask<FeatureCollection> PerformRequest(GeoBoundingBox mapBounds, CancellationToken token);
    }
}
