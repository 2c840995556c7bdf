/*
 * Every frame shows the parent UnityDevice's latest battery status as a whole-number percentage,
 * e.g. 87.6 shows "88%"; until a battery message is present the text stays as it was.
 */
using Absorber.Protocol;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Unity;
using System;
using UnityEngine;

namespace _Absorber.App.Components.UI.Legacy

{
    [Obsolete]
    public class SetTextToBattery : MonoBehaviour
    {
        private TMPro.TextMeshPro _textMesh;
        private UnityDevice _device;
        private UnityDeviceData _data;

        private void Start()
        {
            _textMesh = GetComponent<TMPro.TextMeshPro>();
            _device = GetComponentInParent<UnityDevice>();
            // Device data is fetched once here, so a UnityDevice must be on this object or a
            // parent when Start runs.
            _data = _device.DeviceData;
        }

        private void Update()
        {
            if (_data.CurrentMessageDictionary.ContainsKey(MessageId.OsprotoBatteryStatus))
            { 
                var messageData = _data.CurrentMessageDictionary[MessageId.OsprotoBatteryStatus] as global::Absorber.Protocol.BatteryStatus;
                _textMesh.text = messageData.RemainingPercentage.ToString("0") + "%";
            }
        }

    }
}
