using _Absorber.Infrastructure.Managers.AlignmentAdjustment.Rooms;
using Dissonance;
using Dissonance.Integrations.Unity_NFGO;
using Plugins.UnityClientPlugins.Dissonance.Integrations.Unity_NFGO;
using Unity.Netcode;
using UnityEngine;

namespace Absorber.Player
{
    /// <summary>
    /// Voice chat (008's Dissonance glue): the start scene's voice session, the player prefab's voice identity with its talk
    /// toggle and speaking indicator, and AbsorberMain's alignment-space membership the toggle mutes rooms by.
    /// </summary>
    internal static class AbsorberVoice
    {
        public static void AddToStart(GameObject playerPrefab)
        {
            new GameObject("DissonanceSetup").AddComponent<DissonanceComms>();
            var voice = playerPrefab.AddComponent<NfgoPlayer>();
            var toggle = playerPrefab.AddComponent<DissonanceTalkToggle>();
            AbsorberScenes.Set(toggle, "player", voice);
            AbsorberScenes.Set(toggle, "speakingVisuals", AbsorberScenes.Child(playerPrefab, "SpeakingIndicator"));
        }

        public static void AddToMain() =>
            AbsorberScenes.SceneObject("AlignmentSpaceMembershipManager", typeof(NetworkObject), typeof(AlignmentSpaceMembershipManager));
    }
}
