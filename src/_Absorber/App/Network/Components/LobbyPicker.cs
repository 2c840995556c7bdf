/*
 * Spawns, on Awake, a copy of the Lobby prefab mapped to the running platform. If the dictionary
 * has no entry for that platform, nothing is spawned.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace _Absorber.App.Network.Components
{
    public class LobbyPicker : SerializedMonoBehaviour
    {
        [SerializeField] private Dictionary<RuntimePlatform, Lobby> lobbies;
        private RuntimePlatform _currentLobbyType;
        
        private void Awake()
        {
            _currentLobbyType = Application.platform;
            if(lobbies.ContainsKey(_currentLobbyType))
                Instantiate(lobbies[_currentLobbyType].gameObject);
        }
    }
}
