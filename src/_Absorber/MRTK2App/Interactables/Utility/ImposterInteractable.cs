/*
 * Logs manipulation start and end without acting on them, and passes pointer down and up events to
 * whatever handlers are assigned to PointerDownEvent and PointerUpEvent. SpoofPointerDown lets
 * other code push a pointer-down event into manipulator directly, so a drag can start without a
 * real press on this object.
 */
using System;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using _Absorber.MRTK2App.Interactables.Impl;
using _Absorber.Core.Extensions.Logging;

namespace _Absorber.MRTK2App.Interactables.Utility
{
    [AbsLog("")]
    public class ImposterInteractable : AbsorberInteractable
    {
        /// <summary>
        /// Both actions are raised from OnPointerDown and OnPointerUp; when nothing is assigned,
        /// the null-conditional call skips them.
        /// </summary>
        public Action<MixedRealityPointerEventData> PointerDownEvent;
        public Action<MixedRealityPointerEventData> PointerUpEvent;

        public override void OnManipulationStart(ManipulationEventData data)
        {
            Logger.Debug(this, "Got Manip Start");
        }

        public override void OnManipulationEnd(ManipulationEventData data)
        {
            Logger.Debug(this, "Got Manip End");
        }

        public void SpoofPointerDown(MixedRealityPointerEventData eventData)
        {
            // The event goes straight to manipulator; this class's own OnPointerDown is not called
            // here, so PointerDownEvent does not fire.
            manipulator.OnPointerDown(eventData);
        }

        public override void OnPointerDown(MixedRealityPointerEventData eventData)
        {
            Logger.Debug(this, "Got Pointer Down");
            PointerDownEvent?.Invoke(eventData);
        }

        public override void OnPointerUp(MixedRealityPointerEventData eventData)
        {
            Logger.Debug(this, "Got Pointer Up");
            PointerUpEvent?.Invoke(eventData);
        }
        
        /// <summary>
        /// Created lazily; OnRuntimeInitializeOnLoadMethod recreates it at subsystem registration
        /// once it has been used, so a logger from an earlier play session is not reused.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy = new (() => ZLog.GetLogger<ImposterInteractable>());
        private static ILogger Logger => _loggerLazy.Value;
        
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<ImposterInteractable>());
            
        }
    }
}
