/*
 * A UI Toggle that flips its value when the pointer goes down, not on click. OnPointerDown flips
 * isOn first and then runs the base press handling, and the empty OnPointerClick override stops
 * the base click handler from flipping the value back.
 */
using System;
using _Absorber.Core.Extensions.Logging;
using Microsoft.Extensions.Logging;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ZLogger;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.App.Components.Utility
{
    [AbsLog(ExcludeDefaultMethodLogs = true)]
    public class ARToggleHandler : Toggle
    {
        public override void OnPointerDown(PointerEventData eventData)
        {
            // An inactive or non-interactable toggle ignores the press entirely, so its value
            // stays unchanged.
            if (!IsActive() || !IsInteractable())
                return;

            isOn = !isOn;
            base.OnPointerDown(eventData);
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            // Dont Invoke onValueChanged.
        }
        #region Logger
        /// <summary>
        /// The logger is created on first use, and the before-scene-load hook rebuilds it only if
        /// it was already created.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<ARToggleHandler>);
        private static ILogger Logger => _loggerLazy.Value;
        
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if(_loggerLazy.IsValueCreated)
                _loggerLazy = new(ZLog.GetLogger<ARToggleHandler>); // Refresh logger if unity context was destroyed.
        }
        #endregion
    }
}
