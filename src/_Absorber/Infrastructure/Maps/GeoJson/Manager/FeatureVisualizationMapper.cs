/*
 * An editor-created singleton asset whose PrefabMap pairs pool keys, either custom feature tags or
 * geometry type names, with visualizer prefabs.
 */
using System.Collections.Generic;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Maps.GeoJson.Abstract;
using UnityEngine;

namespace _Absorber.Infrastructure.Maps.GeoJson.Manager
{
    [CreateAssetMenu(fileName = "FeatureVisualizationMapper", menuName = "FeatureVisualizationMapper")]
    public class FeatureVisualizationMapper : ScriptableObjectSingleton<FeatureVisualizationMapper>
    {
        public Dictionary<string, FeatureObjectVisualizer> PrefabMap = new ();
        public ITooltipFactory NatoTooltipLookup = null!;
    }
}
