/*
 * Each frame, while the tracker runs, learning is finished and the object is tracked, copies this
 * GameObject's world rotation and position onto Augmentation.
 */
namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking
{
    public class TrackingCameraHololensHelper : TrackingCameraHelper
    {
        private void Update()
        {
            if (IsRunning && LearningFinished && TrackingStateFound)
            {
                Augmentation.transform.rotation = transform.rotation;
                Augmentation.transform.position = transform.position;
            }
        }
    }
}
