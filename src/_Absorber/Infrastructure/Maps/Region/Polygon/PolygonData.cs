using System.Collections.Generic;
using _Absorber.Core.Maps.Locations;
using Sirenix.OdinInspector;
using UnityEngine;

namespace _Absorber.Infrastructure.Maps.Region.Polygon
{
    /// <summary>
    /// Stores the world points for an editor-time defined polygon, this can be exported and loaded at runtime
    /// </summary>
    [CreateAssetMenu(fileName = "PolygonPointsTemplate", menuName = "Polygon/PolygonPointsTemplate")]
    public class PolygonData : SerializedScriptableObject
    {
        /// <summary>
        /// This is shared by reference. LoadSavedLocations hands out this same list, so edits to
        /// the loaded points change the asset.
        /// </summary>
        [SerializeField] private List<Location> locations;
        public List<Location> Locations { get => locations; private set => locations = value; }

        /// <summary>
        /// Save the current point data into this Scriptable Object
        /// </summary>
        /// <param name="newLocations">new points data</param>
        public void OverwriteSavedLocations(List<Location> newLocations)
        {
            // This copies before clearing, so passing this same list back keeps every point.
            var copy = new List<Location>(newLocations);
            locations.Clear();
            locations.AddRange(copy);
        }

        /// <summary>
        /// Loads the saved location data into the editor
        /// </summary>
        public List<Location> LoadSavedLocations() => locations;
    }
}
