/*
 * A serialized MonoBehaviour taking part in the killable-component contract. The only logic it
 * carries is a static logger that ZLog builds on first use and that is rebuilt at runtime startup
 * if it was already created.
 */
using System;
using System.Buffers;
using _Absorber.Core.Maps;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Infrastructure.Managers.Map;
using _Absorber.Infrastructure.Maps.ActiveMap;
using Cysharp.Threading.Tasks;
using GPUInstancer;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Newtonsoft.Json;
using Sirenix.OdinInspector;
using Unity.Burst;
using UnityEngine;
using _Absorber.Core.Extensions.Logging;

namespace _Absorber.Infrastructure.Utility.GPUIExtensions
{
    public class GpuiCrowdInjector : SerializedMonoBehaviour, IKillableComponent
    {
        private static ILogger Logger => _loggerLazy.Value;
        private static System.Lazy<ILogger> _loggerLazy = new System.Lazy<ILogger>(() => ZLog.GetLogger<GpuiCrowdInjector>());
        
        #region AutoClear ILogger Support
        /// <summary>
        /// Before any scene loads, a logger left from an earlier run is dropped by replacing the
        /// Lazy, so the next access builds a fresh one.
        /// </summary>
        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            // Refresh the lazy logger to make sure it's not unset
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new System.Lazy<ILogger>(() => ZLog.GetLogger<GpuiCrowdInjector>());
        }
        #endregion
    }
}
