using System.Collections.Generic;
using _Absorber.App.Components.Virtual.Keyboard;
using _Absorber.App.Network.Components;
using _Absorber.App.Utility.Events;
using UnityEditor.Events;
using UnityEngine;

namespace Absorber.Player
{
    /// <summary>
    /// The start scene's lobby (006): LobbyPicker spawns the lobby of the player's platform, where the user types the
    /// server's address on the virtual keyboard and presses "Host" or "Connect" (the bootstrapper starts no session while
    /// the debug GUI is shown, so this is how the XR client starts one then).
    /// </summary>
    internal static class AbsorberLobby
    {
        public static void AddToStart()
        {
            var prefab = Engine.CreatePrefab("Lobby");
            var lobby = prefab.AddComponent<Lobby>();
            var address = AbsorberScenes.Child(prefab, "Address").AddComponent<VirtualInputField>();
            address.layout = KeyboardLayouts.Full;
            AbsorberScenes.Set(address, "_openKeyboardEvent", true);
            Call(prefab, "Host", "HostCall");
            Call(prefab, "Connect", "ConnectCall");

            var picker = new GameObject("LobbyPicker");
            picker.SetActive(false);
            AbsorberScenes.Set(picker.AddComponent<LobbyPicker>(), "lobbies", new Dictionary<RuntimePlatform, Lobby> { [RuntimePlatform.LinuxPlayer] = lobby });
            picker.SetActive(true);
        }

        /// <summary>A button whose press raises the UI event of that name through its event trigger (a persistent call of the
        /// prefab, which the spawned lobby keeps).</summary>
        static void Call(GameObject lobby, string name, string eventName)
        {
            var button = AbsorberXrButtons.Plain(lobby, name, null);
            var trigger = button.gameObject.AddComponent<AbsorberUIEventTrigger>();
            UnityEventTools.AddStringPersistentListener(button.OnClick, trigger.InvokeEvent, eventName);
        }
    }
}
