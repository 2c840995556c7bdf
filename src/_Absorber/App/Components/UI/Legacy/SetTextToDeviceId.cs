using Absorber.Protocol;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Unity;
using System;
using UnityEngine;

namespace _Absorber.App.Components.UI.Legacy

{
    [Obsolete]
    public class SetTextToDeviceId : MonoBehaviour
    {
        private TMPro.TextMeshPro _textMesh;
        private UnityDevice _device;

        private void Awake()
        {
            _textMesh = GetComponent<TMPro.TextMeshPro>();
            _device = GetComponentInParent<UnityDevice>();
        }

        /// <summary>
        /// Refreshed every frame from the latest Identification message; until one arrives, the
        /// text is left as it was.
        /// </summary>
        private void Update()
        {
            if (!_device.DeviceData.CurrentMessageDictionary.TryGetValue(MessageId.OsprotoIdentification, out var message))
                return;
            var messageData = message as global::Absorber.Protocol.Identification;
            // An empty name falls back to the device id.
            _textMesh.text = messageData.Name == "" ? _device.DeviceId : messageData.Name;
        }
    }
}
