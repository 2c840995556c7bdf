/*
 * Removes a device through DeviceManager when no heartbeat message arrives within timeoutDuration
 * seconds. InitComponent creates one TimeoutBehaviour per device, subscribes its reset to the
 * device's heartbeat message event and starts its countdown loop. The loop subtracts frame time
 * each frame, and any heartbeat restores the full duration. The device's destroy token or its kill
 * event stops the loop without a removal.
 */
using System.Threading;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.Device;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Universal;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Blueprint;
using Absorber.Protocol;
using Cysharp.Threading.Tasks;
using Google.Protobuf;
using Unity.Netcode;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Factory.Components
{
    [CreateAssetMenu(fileName = "TimeoutComponent", menuName = "ScriptableObjects/Factory/DeviceComponents/TimeoutComponent", order = 1)]
    public class TimeoutComponent : DeviceComponent
    {
        [SerializeField] private float timeoutDuration = 10f;


        public override void InitComponent(DeviceFactoryBlueprint deviceBlueprint, UniversalDevice device) {
            // Only pure clients skip; the component runs on the server and also when no
            // NetworkManager exists.
            if (NetworkManager.Singleton != null && !NetworkManager.Singleton.IsServer) {
                return;
            }
            TimeoutBehaviour timeOutBehaviour = new TimeoutBehaviour(timeoutDuration);
            device.DeviceData.MessageEventDictionary[MessageId.OsprotoHeartbeat] += timeOutBehaviour.IsAliveCheck;

            timeOutBehaviour.DeviceTimeout(device, device.destroyCancellationToken).Forget();
        }

        public class TimeoutBehaviour {
            private readonly float _timeoutDurationMax;
            private float _currentTimeout;

            public TimeoutBehaviour(float timeoutDurationMax) {
                this._timeoutDurationMax = timeoutDurationMax;
                this._currentTimeout = timeoutDurationMax;
            }

            public async UniTaskVoid DeviceTimeout(UniversalDevice currentDevice, CancellationToken token = default) {
                // A linked source, so either the device's destroy token or its OnKill event stops
                // the countdown.
                var cts = CancellationTokenSource.CreateLinkedTokenSource(token);
                currentDevice.OnKill += _ => cts.Cancel();
                await UniTask.NextFrame(cts.Token);
                while (_currentTimeout > 0 && !cts.IsCancellationRequested) {
                    await UniTask.NextFrame(cts.Token);
                    
                    // With a duration of 10 and steady 0.02 s frames, the time runs out after 500
                    // frames unless IsAliveCheck resets it.
                    _currentTimeout -= Time.deltaTime;
                }
                // Removal happens only when the time ran out without cancellation.
                if (cts.IsCancellationRequested) {
                    return;
                }
                MonoBehaviourSingleton<DeviceManager>.Instance.RemoveDeviceById(currentDevice.DeviceId);
            }

            public void IsAliveCheck(IMessage message) {
                // Any heartbeat restores the full duration, whatever its content.
                _currentTimeout = _timeoutDurationMax;
            }
        }
    }
}
