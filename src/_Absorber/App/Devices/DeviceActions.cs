/*
 * Builds one button per configured action as children of a grid collection when the object starts.
 * Toggle actions use the toggle prefab and the rest use the plain button prefab. Each click raises
 * that action's event type, with a null payload, on the AbsorberEventHandler found in the parents.
 * The grid layout is refreshed once every button exists.
 */
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using _Absorber.Core.Events;
using _Absorber.Core.Events.Absorber;
using _Absorber.Core.Network;
using _Absorber.Infrastructure.Managers.Network;
using _Absorber.Infrastructure.Visual.Abstractions;

namespace _Absorber.App.Devices
{
    [RequireComponent(typeof(GridObjectCollection))]
    public class DeviceActions : MonoBehaviour
    {
        [Serializable]
        public struct ActionData
        {
            public _Absorber.Core.Events.EventType EventType;
            public string ButtonLabel;
            public Texture Icon;
            public bool IsToggle;
        }
        
        [SerializeField] private GameObject buttonPrefab;
        [SerializeField] private GameObject togglePrefab;
        [SerializeField] private List<ActionData> actions = new();

        private void Start()
        {
            foreach (var action in actions)
            {
                var button = Instantiate(action.IsToggle ? togglePrefab : buttonPrefab, transform);
                var config = button.GetComponent<ButtonConfigHelper>();
                config.SetQuadIcon(action.Icon);
                config.GetComponentInChildren<TMP_Text>().text = action.ButtonLabel;
                button.GetComponent<Microsoft.MixedReality.Toolkit.UI.Interactable>().OnClick.AddListener(() =>
                {
                    // The handler is looked up on each click rather than cached. The action copy
                    // captured by the lambda belongs to this loop iteration.
                    GetComponentInParent<AbsorberEventHandler>().InvokeEvent(action.EventType, null);
                });

                // When there is no network manager instance, the default of true keeps the button
                // enabled. Buttons are disabled only when a manager exists and this peer is not
                // the server host.
                if (!(AbsorberNetworkManager.Instance?.IsServerHost ?? true))
                {
                    button.GetComponent<IGenericButton>().Disable();
                }
            }

            // Runs after all buttons are added so the layout includes every one of them.
            GetComponent<GridObjectCollection>().UpdateCollection();
        }
    }
}
