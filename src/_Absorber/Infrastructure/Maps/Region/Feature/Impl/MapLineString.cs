/*
 * Asset type for line features; it adds nothing to MapFeature beyond its entry in the asset create
 * menu.
 */
using _Absorber.Infrastructure.Maps.Region.Feature.Abstract;
using UnityEngine;

namespace _Absorber.Infrastructure.Maps.Region.Feature.Impl
{
    [CreateAssetMenu(fileName = "LineFeatureData", menuName = "ScriptableObjects/Map/LineFeatureData", order = 4)]
    public class MapLineString : MapFeature
    {
        
    }
}
