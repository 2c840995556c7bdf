/*
 * Keeps two named place lists, recent searches and favourites, each capped at five entries, with
 * the oldest dropped first. The lists are read from SavedPlaces.json on Awake and written back on
 * OnDestroy or whenever SavePlaces is called. Public methods choose a queue by SaveList and hand
 * off to private overloads. Lookups return a new Location copy, or null or an empty string when
 * nothing matches.
 */
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Utility.Enum.Place;
using _Absorber.Settings.Json;
using _Absorber.Settings.Raw;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System;
using _Absorber.Core.Managers.Absorber;

namespace _Absorber.Core.Managers.Place
{
    public class PlacesManager : AbsorberManager<PlacesManager>
    {
        #region Data

        /// <summary>
        /// The coordinate pair written to JSON as the value for each saved name.
        /// </summary>
        [Serializable]
        public struct LocatableData
        {
            public double Latitude;
            public double Longitude;
        }

        /// <summary>
        /// In-memory entry; Name becomes the dictionary key when the lists are saved.
        /// </summary>
        public struct LocationData
        {
            public string Name;
            public LocatableData Data;
        }

        [Serializable]
        public struct SavableData
        {
            public Dictionary<string, LocatableData> RecentSearches;
            public Dictionary<string, LocatableData> Favourites;
        }

        #endregion

        /// <summary>
        /// Queue order is insertion order: index 0 is the oldest entry and is the next one to be
        /// dropped.
        /// </summary>
        Queue<LocationData> _recentSearches = new();
        Queue<LocationData> _favourites = new();

        /// <summary>
        /// Cap applied on every insert, including loading, so a saved file with more entries keeps
        /// only the last five enumerated.
        /// </summary>
        int maxSavableLocations = 5;

        #region Unity Life Cycle

        public override void Awake()
        {
            base.Awake();
            LoadPlaces();
        }

        /// <summary>
        /// Writing on destroy keeps changes made during the session.
        /// </summary>
        void OnDestroy()
        {
            SavePlaces();
        }

        #endregion

        public void AddLocation(string name, Location location, SaveList list)
        {
            LocatableData data = new()
            {
                Latitude = location.Latitude,
                Longitude = location.Longitude,
            };

            LocationData locationData = new()
            {
                Name = name,
                Data = data
            };

            // A list value other than these two adds nothing.
            switch (list)
            {
                case SaveList.Recent:
                    AddLocation(locationData, _recentSearches);
                    break;
                case SaveList.Favourites:
                    AddLocation(locationData, _favourites);
                    break;
            }
        }

        void AddLocation(LocationData data, Queue<LocationData> list)
        {
            // Duplicate names are rejected even when the coordinates differ; the existing entry
            // keeps its place and does not move to the newest slot.
            foreach (var listData in list)
            {
                if (listData.Name == data.Name)
                {
                    return;
                }
            }

            list.Enqueue(data);
            // Trims from the front: with five entries, adding a sixth dequeues the oldest,
            // bringing Count back to five.
            while (list.Count > maxSavableLocations)
            {
                list.Dequeue();
            }
        }

        public Location GetLocationByName(string name, SaveList list)
        {
            switch (list)
            {
                case SaveList.Recent:
                    return GetLocationByName(name, _recentSearches);
                case SaveList.Favourites:
                    return GetLocationByName(name, _favourites);
            }
            return null;
        }

        /// <summary>
        /// Names are unique within a queue, so the first match is the only one. A new Location is
        /// built each time, so changing it leaves the stored data unchanged.
        /// </summary>
        Location GetLocationByName(string name, Queue<LocationData> list)
        {
            foreach (var data in list)
            {
                LocationData typedData = data;
                if (typedData.Name == name)
                {
                    return new Location()
                    {
                        Latitude = typedData.Data.Latitude,
                        Longitude = typedData.Data.Longitude,
                    };
                }
            }

            return null;
        }

        public string GetLocationNameByIndex(int index, SaveList list)
        {
            switch (list)
            {
                case SaveList.Recent:
                    return GetLocationNameByIndex(index, _recentSearches);
                case SaveList.Favourites:
                    return GetLocationNameByIndex(index, _favourites);
            }
            return string.Empty;
        }

        string GetLocationNameByIndex(int index, Queue<LocationData> list)
        {
            // ElementAt walks from the oldest entry, so index 0 is the oldest. Indexes at or past
            // Count give an empty string.
            if (index < list.Count)
            {
                return list.ElementAt(index).Name;
            }

            return string.Empty;
        }
        public Location GetLocationIndex(int index, SaveList list)
        {
            switch (list)
            {
                case SaveList.Recent:
                    return GetLocationByIndex(index, _recentSearches);
                case SaveList.Favourites:
                    return GetLocationByIndex(index, _favourites);
            }
            return null;
        }
        Location GetLocationByIndex(int index, Queue<LocationData> list)
        {
            // Same indexing as the name lookup: 0 is the oldest entry, and an index at or past
            // Count gives null.
            if (index >= list.Count)
            {
                return null;
            }
            LocationData typedData = list.ElementAt(index);

            return new Location()
            {
                Latitude = typedData.Data.Latitude,
                Longitude = typedData.Data.Longitude,
            };
        }

        #region Loading & Saving

        void LoadPlaces()
        {
            // Same path that SavePlaces writes; if the file is absent, both queues stay empty.
            string path = DataPath.CachedDataPath + "/SavedPlaces.json";
            if (File.Exists(path))
            {
                SavableData data = JsonSerializer.LoadFromJson<SavableData>(path);

                // Loaded entries go through AddLocation, so the duplicate-name and five-entry
                // rules apply to file data too.
                foreach (var loadedData in data.RecentSearches)
                {
                    {
                        AddLocation(new LocationData()
                        {
                            Name = loadedData.Key,
                            Data = loadedData.Value
                        }, _recentSearches);
                    }
                }

                foreach (var loadedData in data.Favourites)
                {
                    {
                        AddLocation(new LocationData()
                        {
                            Name = loadedData.Key,
                            Data = loadedData.Value
                        }, _favourites);
                    }
                }
            }
        }

        public void SavePlaces()
        {
            // AddLocation rejects duplicate names, so Add never meets an existing key here.
            Dictionary<string, LocatableData> recentSearches = new();
            foreach (var data in _recentSearches)
            {
                recentSearches.Add(data.Name, data.Data);
            }

            Dictionary<string, LocatableData> favourites = new();
            foreach (var data in _favourites)
            {
                favourites.Add(data.Name, data.Data);
            }

            SavableData saveData = new SavableData()
            {
                RecentSearches = recentSearches,
                Favourites = favourites
            };

            // Writes the current contents of both queues, replacing what was saved before.
            JsonSerializer.SaveToJson(DataPath.CachedDataPath + "/SavedPlaces.json", saveData);
        }
        #endregion
    }
}
