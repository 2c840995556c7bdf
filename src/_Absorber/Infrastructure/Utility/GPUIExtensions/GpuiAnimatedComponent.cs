/*
 * Map-locatable component holding a serialized prefab reference and a per-class logger. ZLog
 * builds the logger lazily on first use, and it is renewed at runtime startup when one already
 * exists.
 */
using System;
using System.Runtime.CompilerServices;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using Cysharp.Threading.Tasks;
using GPUInstancer;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Unity.Mathematics;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Serialization;
using Quaternion = UnityEngine.Quaternion;
using UCollections = Unity.Collections;
using UInputSystem = UnityEngine.InputSystem;
using UPhysics = UnityEngine.Physics;
using Vector3 = UnityEngine.Vector3;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;

namespace _Absorber.Infrastructure.Utility.GPUIExtensions
{
    public class GpuiAnimatedComponent : MapLocatableComponent
    {
        [SerializeField] private GameObject backupManagerPrefab;  

        #region OverrideMethods

        public override void InitComponent(MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable mapLocatable)
        {
        }
        #endregion

        private static ILogger Logger => _loggerLazy.Value;
        /// <summary>
        /// Created on first access through ZLog, so an instance that never logs never builds a
        /// logger.
        /// </summary>
        private static System.Lazy<ILogger> _loggerLazy = new System.Lazy<ILogger>(() => ZLog.GetLogger<GpuiAnimatedComponent>());
        
        #region AutoClear ILogger Support
        /// <summary>
        /// Runs before the first scene loads. If a logger was already built, the Lazy is replaced,
        /// so the next Logger access creates a new instance rather than reusing one left over from
        /// an earlier run.
        /// </summary>
        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            // Refresh the lazy logger to make sure it's not unset
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new System.Lazy<ILogger>(() => ZLog.GetLogger<GpuiAnimatedComponent>());
        }
        #endregion
    }
}
