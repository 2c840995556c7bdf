/*
 * Asset holding a dictionary from string keys to locatable factory blueprints, editable in the
 * inspector through Odin's serialized ScriptableObject.
 */
using System.Collections.Generic;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using Sirenix.OdinInspector;
using UnityEngine;

namespace _Absorber.Infrastructure.Maps.Region.Feature.Impl
{
    [CreateAssetMenu(fileName = "MapRegionMapper", menuName = "ScriptableObjects/Map/MapRegionMapper")]
    public class MapRegionMapper : SerializedScriptableObject
    {
        public Dictionary<string, MapLocatableFactoryBlueprint> mapRegionMap = new Dictionary<string, MapLocatableFactoryBlueprint>();
    }
}
