using System;
using CalriNia.VeldeLin.Core.GUI;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Localization.Components;
using UnityEngine.Localization;

namespace CalriNia.ARES.Systems.SpatialAwareness.ImageTracking
{
    /// <summary>
    /// Describes the Controller and the Actions of the ImageTracking GUI reticule 
    /// that is used, during the detection of the image target, to let the 
    /// user know that the detection process could be cancelled by double tapping.
    /// </summary>
    public class ImageTrackingGUIReticule : CalriNiaGUIElement, IImageTrackingGUIReticule
    {
        /// <summary>
        /// The localized text event of the reticule.
        /// </summary>
        [SerializeField] 
        private LocalizeStringEvent _text;
        [SerializeField]
        private LocalizedString _tapText;
        [SerializeField]
        private LocalizedString _doubleTapText;
        
        /// <summary>
        /// This number describes how many taps a user has to perform 
        /// to cancel the tracking process.
        /// </summary>
        [SerializeField] 
        private int _numberOfTaps;
        
        /// <summary>
        /// Counts clicks since Start and is not reset anywhere in this class. The cancel request
        /// fires once, when the count equals _numberOfTaps exactly. With zero or a negative number
        /// it never fires, and raising NumberOfTaps after the count has passed it also means it
        /// never fires.
        /// </summary>
        private int _tapsCounter;

        /// <summary>
        /// This events is triggered when a tap is performed
        /// and the rquired number of taps is reached for the 
        /// tracking process to be cancelled.
        /// </summary>
        public event EventHandler<EventArgs> RequestTrackingCanceled;

        /// <summary>
        /// Specifies the required number of taps a user has to perform.
        /// </summary>
        public int NumberOfTaps
        {
            get => _numberOfTaps;
            set => _numberOfTaps = value;
        }

        /// <summary>
        /// Sets the taps counter to zero and registers the pointer handler.
        /// </summary>
        public void Start()
        {
            _tapsCounter = 0;
            // Registered as a global pointer handler, so clicks count whatever the pointer is
            // focused on.
            CoreServices.InputSystem.RegisterHandler<IMixedRealityPointerHandler>(this);
        }

        /// <summary>
        /// Unregisters the handler from the input system.
        /// </summary>
        public override void OnDestroy()
        {
            // The input system may already be unavailable when this object is destroyed, hence the
            // null-conditional call.
            CoreServices.InputSystem?.UnregisterHandler<IMixedRealityPointerHandler>(this);
        }

        /// <summary>
        /// Marks the requested pointer event as handled, plus checks
        /// if the required taps counter has been reached.
        /// </summary>
        /// <param name="eventData">The object tho wich belongs the event trigger.</param>
        public override void OnPointerClicked(MixedRealityPointerEventData eventData)
        {
            // The click is counted before the base handler runs and before the event is marked
            // used.
            _tapsCounter++;
            base.OnPointerClicked(eventData);
            //Mark the event as being used.
            eventData.Use();

            //If enough taps are done, the widgets tracking is canceled.
            if (_tapsCounter == _numberOfTaps)
            {
               InvokeTrackingCanceledRequest();
            }
        }
        
        /// <summary>
        /// Mark the requested pointer event as handled from the base.
        /// </summary>
        /// <param name="eventData">The object tho wich belongs the event trigger.</param>
        public override void OnActionEnded(BaseInputEventData eventData)
        {
            base.OnActionEnded(eventData);
            // Marking the event as used makes later handlers in the same dispatch skip it.
            eventData.Use();
        }

        /// <summary>
        /// Executes the action associated with the TrackingCanceled event.
        /// </summary>
        private void InvokeTrackingCanceledRequest()
        {
            EventArgs args = new EventArgs();

            RequestTrackingCanceled?.Invoke(this, args);
        }

        public void SupportedDevice(bool isSupported)
        {
            // Only the prompt changes here: true selects the double-tap text. The required count
            // still comes from NumberOfTaps, so the two have to be kept consistent.
            _text.StringReference = isSupported ? _doubleTapText : _tapText;
            _text.RefreshString();
        }
    }
}
