using _Absorber.Core.Singleton;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace _Absorber.MRTK2App.Interactables.Utility
{
    /// <summary>
    /// Scene singleton that knows the user's dominant hand. RawDominantHand is the tracked MRTK hand
    /// of that side as the input system reports it, or null while that hand is not tracked.
    /// </summary>
    public class GodHandManager : MonoBehaviourSingleton<GodHandManager>
    {
        [SerializeField] private Handedness dominantHandedness = Handedness.Right;

        public IMixedRealityHand RawDominantHand => HandJointUtils.FindHand(dominantHandedness);
    }
}
