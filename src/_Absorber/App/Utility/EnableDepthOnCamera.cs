/*
 * Turns on depth texture rendering for the assigned camera whenever this component is enabled, in
 * edit mode as well because of ExecuteAlways.
 */
using System;
using _Absorber.Core.Extensions.Logging;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;

namespace _Absorber.App.Utility
{
    [AbsLog]
    [ExecuteAlways]
    public class EnableDepthOnCamera : MonoBehaviour
    {
        [SerializeField] private Camera targetCam;

        private void OnEnable()
        {
            // The assignment replaces the whole flag set, so any other depth texture modes already
            // set on this camera are cleared.
            targetCam.depthTextureMode = DepthTextureMode.Depth;
        }
        
        //Generated
        private static ILogger Logger => _loggerLazy.Value;

        [global::UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Swaps in a new Lazy only when a logger was already created, so the next Logger
            // access builds a fresh one.
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<EnableDepthOnCamera>());
      }

        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<EnableDepthOnCamera>());
    }
}
