/*
 * MarkerProperties is a read-only value giving a marker's model, its type, and whether
 * RegenerateMarkers rebuilds it. MarkerData pairs it with a fixed ID and holds the changeable
 * location and free-form metadata.
 */
using System.Collections.Generic;
using _Absorber.Core.Maps.Locations;

namespace _Absorber.Infrastructure.Managers.Marker
{
    public struct MarkerProperties
    {
        public MarkerProperties(UnityEngine.GameObject markerModel, MarkerType type, bool autoRegenerate)
        {
            MarkerModel = markerModel;
            Type = type;
            AutoRegenerate = autoRegenerate;
        }

        public UnityEngine.GameObject MarkerModel { get; private set; }
        public MarkerType Type { get; private set; }
        public bool AutoRegenerate { get; private set; }
    }

    public class MarkerData
    {
        public MarkerProperties MarkerProperties { get; private set; }
        public string MarkerID { get; private set; }
        /// <summary>
        /// Public field that Marker updates whenever its map coordinates change.
        /// </summary>
        public Location MarkerLocation;
        public Dictionary<string, object> MarkerMetaData = new();

        public MarkerData(MarkerProperties markerProperties, string markerID)
        {
            MarkerProperties = markerProperties;
            MarkerID = markerID;
        }
    }
}
