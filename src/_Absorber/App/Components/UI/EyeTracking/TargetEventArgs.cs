/*
 * Event arguments carrying the eye tracking target that was hit; it is set by the constructor and
 * read-only from outside.
 */
using Microsoft.MixedReality.Toolkit.Input;

namespace _Absorber.App.Components.UI.EyeTracking
{
    public class TargetEventArgs : System.EventArgs
    {
        public EyeTrackingTarget HitTarget { get; private set; }

        public TargetEventArgs(EyeTrackingTarget hitTarget)
        {
            HitTarget = hitTarget;
        }
    }
}
