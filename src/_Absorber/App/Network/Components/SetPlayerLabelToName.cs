/*
 * Shows a player's name on a TextMeshPro label and replicates it through an owner-written network
 * variable. On spawn, the owner takes the name from application settings, or "ID" plus its client
 * id when that is empty. It writes the name to the variable and listens for name-change UI events.
 * Other clients display the current replicated value. Every peer updates its label whenever the
 * variable changes.
 */
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Network.Utils;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
using TMPro;

namespace _Absorber.App.Network.Components
{
    public class SetPlayerLabelToName : SerializedNetworkBehaviour
    {
        /// <summary>
        /// A fixed 32-byte string that everyone can read but only the owning client can write.
        /// </summary>
        NetworkVariable<FixedString32Bytes> playerName = new("", NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission.Owner);

        [SerializeField] TextMeshPro textMesh;

        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();
            playerName.OnValueChanged += OnValueChanged;
            if (IsOwner)
            {
                var playerNameFromSettings = MonoBehaviourSingleton<ApplicationSettingsManager>.Instance.Settings.PlayerSettings.PlayerName;
                if (string.IsNullOrEmpty(playerNameFromSettings))
                    playerNameFromSettings = "ID " + OwnerClientId;
                
                var fixedName = new FixedString32Bytes();
                // Names longer than the fixed string's capacity are truncated, not rejected.
                fixedName.CopyFromTruncated(playerNameFromSettings);
                // The owner sets its own label directly, since this write happens before any
                // change callback runs locally.
                textMesh.text = fixedName.ToString();
                playerName.Value = fixedName;
                MonoBehaviourSingleton<AbsorberUIEventHandler>.Instance.SubscribeToEvent(EventUIType.PlayerNameChange,
                    UpdateName);
            }
            else
            {
                // Non-owners show the value present at spawn. Later changes arrive through
                // OnValueChanged.
                textMesh.text = playerName.Value.ToString();
            }
        }

        public override void OnNetworkDespawn()
        {
            base.OnNetworkDespawn();
            MonoBehaviourSingleton<AbsorberUIEventHandler>.Instance.UnsubscribeToEvent(EventUIType.PlayerNameChange,
                UpdateName);
        }

        private void UpdateName(AbsorberUIEventData data)
        {
            // Event payloads that are not strings are ignored.
            if (data.Data is not string name) return;
            
            UpdateName(name);
        }

        public void UpdateName(string value)
        {
            // Only the owner may write the variable. On other peers this call does nothing.
            if (IsOwner)
            {
                var fixedName = new FixedString32Bytes();
                fixedName.CopyFromTruncated(value);
                playerName.Value = fixedName;
            }
        }

        private void OnValueChanged(FixedString32Bytes o, FixedString32Bytes n)
        {
            // Guards against a label that is missing or already destroyed.
            if (textMesh == null) return;
            textMesh.text = n.ToString();
        }
    }
}
