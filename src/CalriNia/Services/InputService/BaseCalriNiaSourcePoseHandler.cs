/*
 * Narrows MRTK source pose callbacks down to one pose type T and re-raises them as CalriNia
 * events. MRTK calls one OnSourcePoseChanged overload per pose data type, and each overload casts
 * to SourcePoseEventData<T> and forwards only when the cast succeeds. For example, with T =
 * MixedRealityPose, Vector3 and Quaternion updates are dropped. Detection and loss pass through
 * for every source, and subclasses can override the protected virtual steps to alter or suppress
 * events before subscribers see them.
 */
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Definitions.InputService;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.Services.InputService {
    public abstract class BaseCalriNiaSourcePoseHandler<T> : BaseCalnoDexMediator, IMixedRealitySourcePoseHandler, ICalriNiaSourcePoseHandler<T> {

        #region parent class implementation
        public event CalriNiaSourcePoseEventHandler OnSourceDetectedEvent;

        public event CalriNiaSourcePoseEventHandler OnSourceLostEvent;

        public event CalriNiaSourcePoseEventHandler<T> OnSourcePoseChangedEvent;

        public void OnSourceDetected(SourceStateEventData eventData) {
            SourceDetected(eventData);
        }

        public void OnSourceLost(SourceStateEventData eventData) {
            SourceLost(eventData);
        }

        public void OnSourcePoseChanged(SourcePoseEventData<TrackingState> eventData) {
            // The pattern match succeeds only when T is this overload's type argument, so for a T
            // matching one of these five types, only its own overload forwards.
            if (eventData is not SourcePoseEventData<T> typedEventData) {
                return;
            }
            SourcePoseChanged(typedEventData);
        }

        public void OnSourcePoseChanged(SourcePoseEventData<Vector2> eventData) {
            if (eventData is not SourcePoseEventData<T> typedEventData) {
                return;
            }
            SourcePoseChanged(typedEventData);
        }

        public void OnSourcePoseChanged(SourcePoseEventData<Vector3> eventData) {
            if (eventData is not SourcePoseEventData<T> typedEventData) {
                return;
            }
            SourcePoseChanged(typedEventData);
        }

        public void OnSourcePoseChanged(SourcePoseEventData<Quaternion> eventData) {
            if (eventData is not SourcePoseEventData<T> typedEventData) {
                return;
            }
            SourcePoseChanged(typedEventData);
        }

        public void OnSourcePoseChanged(SourcePoseEventData<MixedRealityPose> eventData) {
            if (eventData is not SourcePoseEventData<T> typedEventData) {
                return;
            }
            SourcePoseChanged(typedEventData);
        }
        #endregion

        #region protected methods
        /// <summary>
        /// Detection and loss both wrap the state data in the non-generic SourcePoseEventArgs.
        /// </summary>
        protected virtual void SourceDetected(SourceStateEventData eventData) {
            OnSourceDetectedEvent?.Invoke(this, new SourcePoseEventArgs(eventData));
        }

        protected virtual void SourceLost(SourceStateEventData eventData) {
            OnSourceLostEvent?.Invoke(this, new SourcePoseEventArgs(eventData));
        }

        protected virtual void SourcePoseChanged(SourcePoseEventData<T> eventData) {
            OnSourcePoseChangedEvent?.Invoke(this, new SourcePoseEventArgs<T>(eventData));
        }
        #endregion
    }
}
