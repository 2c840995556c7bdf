using _Absorber.App.Network;
using _Absorber.Infrastructure.Managers.MapLocatables.Match;
using _Absorber.Infrastructure.Managers.Network.Utility;
using Plugins;
using Unity.Netcode;
using UnityEngine;

namespace Absorber.Player
{
    /// <summary>
    /// AbsorberMain's ZED stereo camera (006, 008): the shared ZED visuals (a network object whose owner shows them while
    /// its rig runs, raised by the tethered-map toggle), the ZED rig (ZEDManager, with the camera the visuals follow) and
    /// its ready check, which switches the rig off where the ZED plug-in is missing and shows the alignment helpers.
    /// </summary>
    internal static class AbsorberZed
    {
        public static void AddToMain()
        {
            var shared = new GameObject("ZedVisuals");
            shared.SetActive(false);
            shared.AddComponent<NetworkObject>();
            shared.AddComponent<NetworkObjectOwnershipManager>();
            var alignment = shared.AddComponent<ZedVisualsAlignment>();
            var visuals = AbsorberScenes.Child(shared, "Visuals");
            visuals.AddComponent<MatchPosition>();
            visuals.AddComponent<MatchRotation>();
            AbsorberScenes.Set(alignment, "visualsInstance", visuals);
            AbsorberScenes.Set(alignment, "mesh", AbsorberScenes.Child(visuals, "ZedMesh"));
            shared.SetActive(true);

            var rig = new GameObject("ZED_Rig");
            rig.SetActive(false);
            var manager = rig.AddComponent<ZEDManager>();
            AbsorberScenes.Child(rig, "ZedCamera");
            rig.AddComponent<ZedComponent>();
            rig.SetActive(true);

            var check = new GameObject("ZedReadyCheck");
            check.SetActive(false);
            var readyCheck = check.AddComponent<ZedReadyCheck>();
            AbsorberScenes.Set(readyCheck, "manager", manager);
            AbsorberScenes.Set(readyCheck, "alignmentComponents", new[] { AbsorberScenes.Child(check, "AlignmentHelpers") });
            AbsorberScenes.Set(readyCheck, "errorObject", AbsorberScenes.Child(check, "ZedError"));
            AbsorberScenes.Set(readyCheck, "OnReadyCheckBegin", new UnityEngine.Events.UnityEvent());
            AbsorberScenes.Set(readyCheck, "OnReadyCheckCompleted", new UnityEngine.Events.UnityEvent());
            check.SetActive(true);
        }
    }
}
