/*
 * Provides one shared asset, created from the editor's asset menu, that keeps a dictionary of map
 * regions looked up by string key.
 */
using _Absorber.Core.Services.Definition;
using _Absorber.Core.Services.IO;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Maps.Region.Feature.Impl;
using System.Collections.Generic;
using UnityEngine;

namespace _Absorber.Infrastructure.Maps.Region
{
    [CreateAssetMenu(fileName = "NewRegionMapper", menuName = "ScriptableObjects/Map/RegionMapper")]
    public class RegionMapper : ScriptableObjectSingleton<RegionMapper>
    {
        /// <summary>
        /// This starts empty. Lookups for keys that were never added find nothing.
        /// </summary>
        public Dictionary<string, MapRegion>                                    map              = new Dictionary<string, MapRegion>();
    }
}
