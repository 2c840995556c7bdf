/*
 * Drives a device's severity aura from networked severity messages. Each accepted update records
 * the new SeverityState, picks that severity's material from the SeverityAura list and applies it
 * to every SeveritySwapperBase found under the Owner once the device is fully built. An update is
 * accepted only if its severity is above the current state by enum value or it is flagged timed
 * out. On the server, each accepted update restarts a timer. When the timer runs out, ToDefault
 * hides the aura and publishes a timed-out Debug value through MessageDataNetworkVariable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.SeveritySwapper.Abstract;
using Microsoft.Extensions.Logging;
using Unity.Netcode;
using UnityEngine;
using Severity = _Absorber.Core.Devices.Messages.MessageStructs.Severity;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Notification
{
    [AbsLog]
    public class DeviceNotificationMessageReceiver
        : DeviceMessageReceiver<NetworkedSeverity, DeviceNotificationMessageHandler>
    {
        /// <summary>
        /// Inspector entry that pairs one severity with the aura material shown for it;
        /// GetSeverityAuraMaterial uses the first entry whose SeverityType matches.
        /// </summary>
        [System.Serializable]
        public struct SeverityAuraModel
        {
            public Severity SeverityType;
            public Material AuraMaterial;
        }

        /// <summary>
        /// Outline width that SetAuraWidth pushes to every controller after each accepted update.
        /// </summary>
        [SerializeField] [Range(0.001f, 1f)] protected float outlineWidth = 0.002f;
        public Severity SeverityState { get; private set; }

        protected override void ProcessMessageUpdate(NetworkedSeverity previousValue, NetworkedSeverity newValue)
        {
            // An update whose severity is not above the current SeverityState by enum value is
            // ignored, so a repeated severity neither changes the aura nor restarts the timer.
            // IsTimedOut bypasses this check, which is how the Debug value written by ToDefault
            // can lower the state.
            if (!newValue.IsTimedOut && SeverityState >= newValue.severity)
            {
                return;
            }
            SeverityState = newValue.severity;
            var selectedMat = GetSeverityAuraMaterial(newValue.severity);

            switch (newValue.severity)
            {
                // Only Critical flashes; Warning and Error show a steady aura, and any other
                // value hides the aura.
                case Severity.Critical:
                    severityControllers.ForEach(x => x.SetAura(selectedMat, true, true));
                    break;
                case Severity.Warning:
                    severityControllers.ForEach(x => x.SetAura(selectedMat, isFlash: false, isEnabled: true));
                    break;
                case Severity.Error:
                    severityControllers.ForEach(x => x.SetAura(selectedMat, isFlash: false, isEnabled: true));
                    break;
                default:
                    severityControllers.ForEach(x => x.SetAura(selectedMat, isFlash: false, isEnabled: false));
                    break;
            }

            // Restarting the timer here means the aura reverts _delayToDefault seconds after the
            // last accepted update rather than the first.
            StartTimer();
            SetAuraWidth();
        }

        protected override void OnFullyBuilt()
        {
            base.OnFullyBuilt();
            // Until this runs the list is empty, and every ForEach in this class does nothing.
            severityControllers = Owner.GetComponentsInChildren<SeveritySwapperBase>().ToList();
        }

        public Material AuraDefaultMat;

        public Material GetSeverityAuraMaterial(Severity severityType)
        {
            // With no matching entry, FirstOrDefault yields a default struct whose AuraMaterial is
            // null, which takes the fallback below.
            var material = SeverityAura.Where(x => x.SeverityType == severityType).FirstOrDefault().AuraMaterial;

            if (material == null)
            {
                Logger.Error(this, $"no Material for {severityType}");
                return this.AuraDefaultMat;
            }

            return material;
        }

        public void SetAuraWidth()
        {
            severityControllers.ForEach(x => x.SetAuraWidth(outlineWidth));
        }

        [SerializeField] private float _delayToDefault = 5f;
        private Coroutine messageTimer;
        private List<SeveritySwapperBase> severityControllers = new();
        public List<SeverityAuraModel> SeverityAura = new();

        public void StartTimer()
        {
            // Only the server runs the timer, because ToDefault writes the shared network value.
            if(NetworkManager.Singleton.LocalClientId != NetworkManager.ServerClientId)
                return;

            // Stopping the earlier coroutine keeps a single countdown, so an older timer cannot
            // reset the aura early.
            if (messageTimer != null)
            {
                StopTimer();
            }

            messageTimer = StartCoroutine(LastMessageTimer());
        }

        public void StopTimer()
        {
            StopCoroutine(messageTimer);
        }

        public void ToDefault()
        {
            if(NetworkManager.Singleton.LocalClientId != NetworkManager.ServerClientId)
                return;
            
            // Hides the aura locally before publishing the timed-out Debug value.
            severityControllers.ForEach(x => x.SetAura(AuraDefaultMat, isFlash: false, isEnabled: false));
            MessageDataNetworkVariable.Value = new NetworkedSeverity
            {
                severity = Severity.Debug,
                IsTimedOut = true
            };
        }

        /// <summary>
        /// Waits _delayToDefault seconds (5 by default) and then calls ToDefault; StopTimer cancels
        /// it if called before that.
        /// </summary>
        private IEnumerator LastMessageTimer()
        {
            yield return new WaitForSeconds(_delayToDefault);
            ToDefault();
        }
    }
}
