/*
 * Holds a per-sensor map of fallback blueprints as an Odin-serialized ScriptableObject. Odin is
 * needed because Unity's own serializer cannot store a Dictionary. The loaded asset answers one
 * query, returning the default blueprint for a protocol sensor type.
 */
using System;
using System.Collections.Generic;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.Devices.Converters;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Blueprint;
using Absorber.Protocol;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.DataModels
{
    /// <summary>
    /// Created from the asset menu as "DeviceInfoSettings". Entries for each sensor are filled in
    /// the inspector.
    /// </summary>
    [AbsLog]
    [CreateAssetMenu(fileName = "DeviceInfoSettings", menuName = "ScriptableObjects/DeviceInfoSettings", order = 1)]
    public class AddressableDeviceDataModelDefaults : SerializedScriptableObject
    {
        /// <summary>
        /// The logger is created on first use and re-created after a play session in which it was
        /// already built.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<AddressableDeviceDataModelDefaults>);

        private static ILogger Logger => _loggerLazy.Value;

        [OdinSerialize]
        private Dictionary<DeviceSensor, DeviceFactoryBlueprint> _defaultBlueprints = new();

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<AddressableDeviceDataModelDefaults>);
        }

        public DeviceFactoryBlueprint GetDefaultForSensorType(SensorType sensorType)
        {
            // The protocol SensorType is converted to the DeviceSensor key used by the dictionary.
            // A sensor with no entry yields null.
            return _defaultBlueprints.GetValueOrDefault(sensorType.ToDeviceSensor());
        }
    }
}
