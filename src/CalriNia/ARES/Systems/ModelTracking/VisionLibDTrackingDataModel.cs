/*
 * Keeps tracking flags and state as bindable properties that the tracking controller and UI read
 * and write, each setter going through SetProperty with its backing field. The controller sets the
 * running flag from tracker events, TrackingState from anchor events, and
 * AnyTrackingPropertyEnabled on every frame.
 */
using CalriNia.ARES.Runtime.GlobalGUI.DataBinding;

using Sirenix.Serialization;


using UnityEngine;

namespace CalriNia.ARES.Systems.ModelTracking
{
    /// <summary>
    /// Bindable state shared by the tracking controller and the UI. The controller reacts to
    /// changes by property name.
    /// </summary>
    public class VisionLibDTrackingDataModel : SerializedBindableScriptableObject
    {
        private bool _isTrackingRunning;

        [OdinSerialize]
        public bool IsTrackingRunning
        {
            get { return _isTrackingRunning; }
            set
            {
                // TrackingState is cleared before the flag changes, so anything reacting to the
                // running flag already sees None.
                if (value == false)
                {
                    TrackingState = ModelTrackingState.None;
                }
                // The reset above also runs when the flag is already false, so a stop or pause
                // event arriving while stopped still clears a stale state.
                SetProperty(ref _isTrackingRunning, value);
            }
        }
        private bool _isGuiOpen;
        [OdinSerialize]


        public bool IsGuiOpen { get => _isGuiOpen; set => SetProperty(ref _isGuiOpen, value); }


        private bool _trackingLicenseAvailable;
        [OdinSerialize]
        public bool TrackingLicenseAvailable { get => _trackingLicenseAvailable; set => SetProperty(ref _trackingLicenseAvailable, value); }


        private ModelTrackingState _trackingState;
        [OdinSerialize]
        public ModelTrackingState TrackingState { get => _trackingState; set => SetProperty(ref _trackingState, value); }


        private bool _useKeepUpright;
        [OdinSerialize]
        public bool UseKeepUpright { get => _useKeepUpright; set => SetProperty(ref _useKeepUpright, value); }


        private bool _trackAllModels;
        [OdinSerialize]
        public bool TrackAllModels { get => _trackAllModels; set => SetProperty(ref _trackAllModels, value); }

        /// <summary>
        /// The controller writes this on every frame from whether any element is marked for
        /// tracking, not from which tracking meshes are registered.
        /// </summary>
        private bool _anyTrackingPropertyEnabled;
        [OdinSerialize]
        public bool AnyTrackingPropertyEnabled { get => _anyTrackingPropertyEnabled; set => SetProperty(ref _anyTrackingPropertyEnabled, value); }

    }
}
