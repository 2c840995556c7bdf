using Microsoft.MixedReality.Toolkit.UI;

namespace _Absorber.MRTK2App.Interactables.Abstract
{
    /// <summary>
    /// An object the user handles with the MRTK manipulator: told when a hand hovers it and when
    /// a manipulation starts and ends.
    /// </summary>
    public interface IAbsorberInteractable
    {
        void OnManipulationStart(ManipulationEventData data);
        void OnManipulationEnd(ManipulationEventData data);
        void OnHoverStart(ManipulationEventData data);
        void OnHoverEnd(ManipulationEventData data);
    }
}
