/*
 * Fills a table of named locations in Awake. When the attached dropdown's value changes, it looks
 * up the selected option's text in that table and sends the entry's latitude, longitude and zoom
 * to the active map through a server RPC.
 */
using System.Collections.Generic;
using _Absorber.Infrastructure.Maps.ActiveMap;
using TMPro;
using UnityEngine;

namespace _Absorber.App.Map.Utility
{
    [RequireComponent(typeof(TMP_Dropdown))]

    public class SelectLocation : MonoBehaviour
    {
        /// <summary>
        /// Keys must equal the dropdown option texts exactly, since lookup is by the option's
        /// displayed text.
        /// </summary>
        Dictionary<string, LocationInfo> locations = new();
        
        public struct LocationInfo
        {
            public double Latitude;
            public double Longitude;
            public float Zoom;
        }
        private void Awake()
        {
            // The listener is attached before the table is filled; this works because Awake
            // finishes before any user selection can arrive.
            GetComponent<TMP_Dropdown>().onValueChanged.AddListener(OnLocationSelect);
            locations.Add("Meron", new LocationInfo()
            {
                Latitude = 32.981722258103034,
                Longitude = 35.44096699688114,
                Zoom = 17
            });
            locations.Add("New York City", new LocationInfo()
            {
                Latitude = 40.76985076122852,
                Longitude = -73.97435700855638,
                Zoom = 14
            });
            locations.Add("Jenin", new LocationInfo()
            {
                Latitude = 32.46167,
                Longitude = 35.28709,
                Zoom = 15
            });
            locations.Add("Latrun", new LocationInfo()
            {
                Latitude = 31.833086708794745,
                Longitude = 34.98013923194065,
                Zoom = 18
            });
            locations.Add("Madrid", new LocationInfo()
            {
                Latitude = 40.42710940600312,
                Longitude = -3.7075247290283793,
                Zoom = 15
            });
            locations.Add("Silwan", new LocationInfo()
            {
                Latitude = 31.7689904624868,
                Longitude = 35.2363401191512,
                Zoom = 17
            });
        }

        public void OnLocationSelect(int option)
        {
            // An option whose text is not one of the keys makes the indexer throw
            // KeyNotFoundException, and an index past the options list throws as well.
            var selectedLocation = locations[GetComponent<TMP_Dropdown>().options[option].text]; 
            ActiveMap.NetworkRPC.UpdateMapLocation_ServerRPC(selectedLocation.Latitude, selectedLocation.Longitude, selectedLocation.Zoom);
        }
    }
}
