/*
 * Service provider that searches places by text and returns a result asynchronously, with
 * cancellation.
 */
using System.Threading;
using Cysharp.Threading.Tasks;

namespace _Absorber.Core.Maps.Places
{
    public interface IPlacesSearchProvider : Services.Definition.IServiceProvider
    {
        UniTask<PlacesSearchResult> SearchForPlaces(string search, CancellationToken token);
    }
}
