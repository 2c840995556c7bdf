/*
 * Eases the owner's render container toward each received rotation instead of snapping to it.
 * Every update cancels the running ease and starts a new one from the current local rotation, so
 * two eases never run at once.
 */
using System.Threading;
using _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Abstract;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Rotation
{
    public class DeviceRotationMessageReceiver : DeviceMessageReceiver<NetworkedQuaternion, DeviceRotationMessageHandler>
    {
        [SerializeField] [Tooltip("in Hz")] private float updateFrequencey = 2.0f;

        private CancellationTokenSource cts = new();

        protected override void ProcessMessageUpdate(NetworkedQuaternion previousValue, NetworkedQuaternion newValue)
        {
            // Cancel comes before Dispose so the running SmoothRotation sees the request. Linking
            // the new source to destroyCancellationToken also stops the ease when the component is
            // destroyed.
            cts.Cancel();
            cts.Dispose();
            cts = CancellationTokenSource.CreateLinkedTokenSource(destroyCancellationToken);

            SmoothRotation(newValue.rotation, cts.Token).Forget();
        }

        private async UniTaskVoid SmoothRotation(Quaternion rotation, CancellationToken cancelToken)
        {
            float time = 0;

            Quaternion oldRotation = Owner.RenderContainer.transform.localRotation;

            while (time <= 1f && !cancelToken.IsCancellationRequested)
            {
                // At the default 2 Hz, time reaches 1 after about 0.5 seconds; Slerp clamps its
                // parameter, so an overshoot on the last frame lands on the target.
                time += Time.deltaTime * updateFrequencey;

                Quaternion slerpedRot = Quaternion.Slerp(oldRotation, rotation, time);

                Owner.RenderContainer.transform.localRotation = slerpedRot;

                await UniTask.NextFrame(cancelToken);
            }

            if (cancelToken.IsCancellationRequested)
            {
                return;
            }

            // Sets the exact target once the ease finishes without being cancelled.
            Owner.RenderContainer.transform.localRotation = rotation;
        }
    }
}
