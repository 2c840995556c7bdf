// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.EyeTrackingTarget: an object that can be looked at with the eyes.
using UnityEngine;
using UnityEngine.Events;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public class EyeTrackingTarget : MonoBehaviour
    {
        [SerializeField]
        private bool eyeCursorSnapToTargetCenter = false;

        public UnityEvent OnLookAtStart = new UnityEvent();

        public UnityEvent OnLookAway = new UnityEvent();

        /// <summary>The target currently looked at; set by whoever tracks the eyes (no eye tracker here).</summary>
        public static EyeTrackingTarget LookedAtEyeTarget { get; set; }

        public bool EyeCursorSnapToTargetCenter
        {
            get => eyeCursorSnapToTargetCenter;
            set => eyeCursorSnapToTargetCenter = value;
        }
    }
}
