/*
 * Maps device identification messages to spawn blueprints from data set up in the inspector, so it
 * is ready immediately and needs no initialization. Resolution goes through a list of
 * per-sensor-type mappings and then a plain dictionary of per-type defaults.
 */
using System;
using System.Collections.Generic;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.Devices.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Blueprint;
using Absorber.Protocol;
using Microsoft.Extensions.Logging;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.DataModels
{
    [CreateAssetMenu(fileName = "DeviceDataModel", menuName = "ScriptableObjects/DeviceDataModel", order = 1)]
    public class DeviceDataModel : SerializedScriptableObject, IDeviceDataModel
    {

        [FormerlySerializedAs("SensorBlueprintMappings")]
        public List<SensorBlueprintMap> sensorBlueprintMappings = new();
        public Dictionary<SensorType, DeviceFactoryBlueprint> DefaultBlueprints = new();

        /// <summary>
        /// Inspector data is present as soon as the asset loads, so readiness is constant and
        /// InitDataModel has nothing to do.
        /// </summary>
        public bool IsReady => true;

        public void InitDataModel()
        {
        }

        public DeviceFactoryBlueprint GetBlueprintFromIdentification(Identification message)
        {
            // List.Find returns the first mapping with this sensor type. When none exists it
            // returns a default struct whose list and default blueprint are null, so the
            // null-conditional chain falls through to the dictionary.
            SensorBlueprintMap match = sensorBlueprintMappings.Find(x => x.sensorType == message.SensorType);
            // Within the mapping, an exact English-name match for the model wins. Otherwise the
            // mapping's own default is used.
            DeviceFactoryBlueprint blueprint = match.blueprintLists?.Find(m => m.GetEnglishName == message.Model)
                                               ?? match.defaultBlueprint;
            if (blueprint != null)
                return blueprint;

            // This is the last resort and gives null when the sensor type has no entry either.
            return DefaultBlueprints.GetValueOrDefault(message.SensorType);
        }

        public void AddBlueprintToMap(DeviceFactoryBlueprint blueprint)
        {
            // The blueprint becomes the default of a new mapping with the enum's default sensor
            // type and an empty list. Because Find returns the first match, it is only used for
            // that sensor type when no earlier mapping has that type.
            var addMap = new SensorBlueprintMap()
            {
                sensorType = default,
                defaultBlueprint = blueprint,
                blueprintLists = new List<DeviceFactoryBlueprint>()
            };

            sensorBlueprintMappings.Add(addMap);
        }

        [Serializable]
        public struct SensorBlueprintMap
        {
            [FormerlySerializedAs("SensorType")] public SensorType sensorType;
            [FormerlySerializedAs("DefaultBlueprint")] public DeviceFactoryBlueprint defaultBlueprint;
            [FormerlySerializedAs("BlueprintLists")] public List<DeviceFactoryBlueprint> blueprintLists;
        }
    }
}
