/*
 * Narrows generic component initialisation to devices. The base InitComponent accepts any
 * blueprint and locatable, but it forwards to the abstract device overload only when both
 * arguments are the device subtypes. Otherwise it logs an error and does nothing. The logger is
 * created lazily and replaced at subsystem registration.
 */
using System;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Universal;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Blueprint;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
using ZLogger;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract
{
    [AbsLog("")]
    public abstract class DeviceComponent : MapLocatableComponent
    {
        private static ILogger Logger => _loggerLazy.Value;
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<DeviceComponent>());
        
        /// <summary>
        /// Concrete device components implement this, and it is reached only through the
        /// type-checked override below, so both arguments already have the device types.
        /// </summary>
        public abstract void InitComponent(DeviceFactoryBlueprint deviceBlueprint , UniversalDevice device);

        
        public override void InitComponent(MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable mapLocatable)
        {
            // Both casts must succeed: a device blueprint on a plain locatable, or the reverse,
            // goes to the error branch.
            if (blueprint is DeviceFactoryBlueprint deviceBlueprint &&
                mapLocatable is UniversalDevice device)
            {
                InitComponent(deviceBlueprint, device);
            }
            else
            {
                Logger.ZLogError($"Attempted to build a Device Blueprint on a non device");

            }
        }

        /// <summary>
        /// If a logger was already created (statics survive when the domain is not reloaded), a new
        /// Lazy replaces it so the next access builds a fresh one.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new(() => ZLog.GetLogger<DeviceComponent>());
            }
        }
    }
}
