/*
 * Requests a named layer's active features as one collection and honours a cancellation token. It
 * also exposes an enabled flag, a cap on visible features, a request delay and the AwakeInjection
 * setup hook.
 */
using System.Threading;
using _Absorber.Core.Maps.ActiveFeatures;
using Cysharp.Threading.Tasks;

namespace _Absorber.Core.Maps.Features
{
    public interface IActiveLayerRequester
    {
        string LayerName { get; }
        
        bool Enabled { get; set; }
        
        int MaxVisibleFeatures { get; }
        
        float RequestDelay { get; }

        void AwakeInjection();
        
        UniTask<ActiveFeatureCollection> PerformRequest(CancellationToken token);
    }
}
