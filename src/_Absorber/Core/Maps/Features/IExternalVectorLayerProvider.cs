/*
 * Declares a service that hands out named GeoJSON feature collections whose contents arrive later.
 * LoadFeatureCollections resolves to a list of NamedFeatureCollection entries, and each entry
 * pairs a layer name with a promise for its DynamicFeatureCollection, so the name is readable
 * before that promise resolves.
 */
using System.Collections.Generic;
using System.Threading;
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Core.Maps.GeoJson.Core;
using _Absorber.Core.Services.Definition;
using _Absorber.Core.Utility.Extensions;
using Cysharp.Threading.Tasks;

namespace _Absorber.Core.Maps.Features
{
    public interface IExternalVectorLayerProvider : IServiceProvider
    {
        public class NamedFeatureCollection
        {
            public string Name { get; }
            
            private readonly UniPromise<DynamicFeatureCollection> _collectionDownloadTask;

            public NamedFeatureCollection(string name, UniPromise<DynamicFeatureCollection> collectionTask)
            {
                Name = name;
                _collectionDownloadTask = collectionTask;
            }

            public UniPromise<DynamicFeatureCollection> GetFeatureCollectionPromise()
            {
                return _collectionDownloadTask;
            }
        }
        
        public UniTask<List<NamedFeatureCollection>> LoadFeatureCollections(CancellationToken token);

        /// <summary>
        /// Default interface member, so an implementer that does not override it reports false.
        /// </summary>
        public bool IsDynamic => false;
    }
}
