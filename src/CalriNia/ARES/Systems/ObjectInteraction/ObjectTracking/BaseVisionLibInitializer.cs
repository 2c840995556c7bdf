/*
 * Base classes for components that set up VisionLib model tracking. The non-generic class keeps
 * the mediator and declares the lifecycle, and the generic one owns a helper GameObject that
 * carries a T component. Initialize must run before SetCustomAugmentationReference, since that
 * call uses the helper it caches.
 */
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking
{
    public abstract class BaseVisionLibInitializer : MonoBehaviour
    {
        public VisionLibModelTrackingMediator Mediator;

        public virtual void Initialize(VisionLibModelTrackingMediator mediator)
        {
            Mediator = mediator;
        }
        
        public abstract void Deinitialize();
        public abstract void SetCustomAugmentationReference(GameObject reference, AresTrackingStateProvider provide);
        public abstract void SetLearningFinished(bool value);
        public virtual  void ActivateDebugView()                                  { }
        public abstract void PrepareCustomAugmentationReference();
    }
    
    public abstract class BaseVisionLibInitializer<T> : BaseVisionLibInitializer where T : TrackingCameraHelper
    {
        protected   T        TrackingCameraHelper;
        
        private     GameObject _trackingCameraHelperGameObject;
        protected   Camera     MainCamera;

        public override void Deinitialize()
        {
            DestroyImmediate(_trackingCameraHelperGameObject);
        }

        public override void Initialize(VisionLibModelTrackingMediator mediator)
        {
            base.Initialize(mediator);
            MainCamera = Microsoft.MixedReality.Toolkit.Utilities.CameraCache.Main;

            // Unity's null check also treats a helper destroyed by Deinitialize as missing, so
            // initializing again creates a fresh one.
            if (!_trackingCameraHelperGameObject)
            {
                _trackingCameraHelperGameObject = new GameObject("TrackingCameraHelper", typeof(T));
            }

            // The helper becomes a sibling of this component's GameObject rather than a child.
            _trackingCameraHelperGameObject.transform.SetParent(transform.parent);
            this.TrackingCameraHelper = _trackingCameraHelperGameObject.GetComponent<T>();
        }
        
        public override void SetLearningFinished(bool value)
        {
            // Before Initialize or after Deinitialize, this call does nothing.
            if (!_trackingCameraHelperGameObject)
            {
                return;
            }

            _trackingCameraHelperGameObject.GetComponent<T>().SetLearningFinished(value);
        }

        public override void SetCustomAugmentationReference(GameObject referenceModel,
                                                            AresTrackingStateProvider provider)
        {
            this.TrackingCameraHelper.Initialize(referenceModel, provider);
            // The subclass preparation runs only after the helper has received the reference model
            // and the provider.
            PrepareCustomAugmentationReference();
        }
    }
}
