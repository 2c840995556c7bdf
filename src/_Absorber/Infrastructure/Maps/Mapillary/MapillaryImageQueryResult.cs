/*
 * Data shapes that Newtonsoft.Json fills from a Mapillary image query: a list under "data", where
 * each image has an id and a computed geometry made of a type string and a flat list of coordinate
 * numbers.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Sirenix.Serialization;

namespace _Absorber.Infrastructure.Maps.Mapillary
{
    [Serializable]
    public class MapillaryImageQueryResult
    {
        [JsonProperty("data")] public List<MapillaryImage> Data { get; set; }
    }

    [Serializable]
    public class MapillaryImage
    {
        [JsonProperty("id")] public string Id { get; set; }

        [JsonProperty("computed_geometry")] public MapillaryComputedGeometry ComputedGeometry { get; set; }
    }

    [Serializable]
    public class MapillaryComputedGeometry
    {
        [JsonProperty("type")]
        [OdinSerialize]
        public string Type { get; set; }

        /// <summary>
        /// OdinSerialize lets Odin serialize these properties, which Unity's own serializer skips.
        /// </summary>
        [JsonProperty("coordinates")]
        [OdinSerialize]
        public IList<double> Coordinates { get; set; }
    }
}
