/*
 * Colors a visual component of type T according to the device that owns it, with subclasses
 * deciding how. Awake caches the T component on the same GameObject. OnEnable looks up the nearest
 * UniversalDevice among this object and its parents and, if one is found, calls ApplyColor with
 * it. OnDisable calls ResetColor whether or not a device was found, so implementations must handle
 * a null _device.
 */
using System;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Universal;
using _Absorber.Infrastructure.Utility.ColorMaps;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using UnityEngine;
using UnityEngine.Events;

namespace _Absorber.App.ColorPicking
{
    [AbsLog("")]
    public abstract class ColoredDeviceComponent<T> : MonoBehaviour, IColoredDeviceComponent
        where T : Component
    {
        /// <summary>
        /// Serialized so the inspector can assign it; subclasses read it when choosing a color.
        /// </summary>
        [SerializeField, UsedImplicitly]
        protected ColorMap colorMap;
        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;
        /// <summary>
        /// Built on first access to Logger and not before.
        /// </summary>
        private static Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy =
            new Lazy<Microsoft.Extensions.Logging.ILogger>(() => ZLog.GetLogger<ColoredDeviceComponent<T>>());
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            // Replaces the lazy only if a logger was already created, so the next access after a
            // scene load builds a fresh one.
            if (_loggerLazy.IsValueCreated )
                _loggerLazy = new Lazy<Microsoft.Extensions.Logging.ILogger>(() => ZLog.GetLogger<ColoredDeviceComponent<T>>());
        }

        
        protected UniversalDevice _device;
        protected T visualComponent;

        /// <summary>
        /// OnEnable discards the returned Color; only the side effect on the visual component is
        /// used there.
        /// </summary>
        public abstract Color ApplyColor(UniversalDevice deviceID);
        public abstract void ResetColor();
        
        private void Awake() {
            // Stays null if the component is missing; the error is logged but execution continues,
            // so subclasses should not assume it is set.
            visualComponent  = GetComponent<T>();
            if (visualComponent == null) {
                Logger.Error(this, $"{gameObject.name} using ColoredDeviceComponent could not find visual component of type T");
            }
        }

        /// <summary>
        /// Overrides should call the base method, or _device is never looked up and no color is
        /// applied.
        /// </summary>
        protected virtual void OnEnable()
        {
            _device = GetComponentInParent<UniversalDevice>();
            // With no device in the parent chain, _device stays null and the object keeps whatever
            // color it already had.
            if (_device == null)
            {
                return;
            }
            
            ApplyColor(_device);
        }

        protected virtual void OnDisable() {
            ResetColor(); 
        }
    }
}
