using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace _Absorber.App.Components.UI.EyeTracking
{
    public class FollowEyeGaze : MonoBehaviour
    {
        [Tooltip("Display the game object along the eye gaze ray at a default distance (in meters).")]
        [SerializeField] private float defaultDistanceInMeters = 2f;
        
        private void Update()
        {
            // Without an input system or eye gaze provider the cursor is left where it was.
            var eyeTrackingProvider = CoreServices.InputSystem?.EyeGazeProvider;
            if (eyeTrackingProvider != null)
            {
                // We have a default focus point at a custom distance in front of the user 
                // In case we don't hit any fixation targets
                gameObject.transform.position = eyeTrackingProvider.GazeOrigin + eyeTrackingProvider.GazeDirection.normalized * defaultDistanceInMeters;

                EyeTrackingTarget lookedAtEyeTarget = EyeTrackingTarget.LookedAtEyeTarget;

                if (lookedAtEyeTarget != null)
                {
                    // Targets that ask for snapping get the cursor on the surface point hit by a
                    // ray from the camera towards the target centre.
                    if (lookedAtEyeTarget.EyeCursorSnapToTargetCenter)
                    {
                        // Raycast from the camera towards the center of the looked-at eye target
                        Physics.Raycast(new Ray(CameraCache.Main.transform.position, lookedAtEyeTarget.transform.position - CameraCache.Main.transform.position), out RaycastHit rayResult);
                        // And we will set the game object to the position we hit on the eye target
                        gameObject.transform.position = rayResult.point;
                    }
                    else
                    {
                        // we put the cursor in the normal visualization position
                        gameObject.transform.position = eyeTrackingProvider.GazeOrigin + eyeTrackingProvider.GazeDirection.normalized * defaultDistanceInMeters;
                    }
                }
                else
                {
                    // in case we hit nothing, we want to put the cursor in the normal visualization position
                    gameObject.transform.position = eyeTrackingProvider.GazeOrigin + eyeTrackingProvider.GazeDirection.normalized * defaultDistanceInMeters;
                } 
            }
        }
    }
}
