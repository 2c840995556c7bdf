/*
 * Applies each batched compressed rotation to its NetworkRotationSync target, choosing between a
 * smooth blend and an instant snap.
 */
using _Absorber.Core.Network;
using _Absorber.Infrastructure.Managers.Network.Utility;
using static UnityNetcodePerformanceTools.NetcodeTypes;

namespace _Absorber.Infrastructure.Managers.Network.MapLocatable
{
    public class NetworkRotationSyncManager : AbsorberBatchedVariableSingleton<NetworkRotationSyncManager, NetworkRotationSync, QuaternionNetcodeEulerByte4>
    {
        protected override void OnValueChangeEvent(NetworkRotationSync target, QuaternionNetcodeEulerByte4 data, bool isAdd = false)
        {
            var smoothlyLerp = !isAdd;
            // A new value added to the batch snaps, and so does every value the server receives
            // for a target it does not own; other updates blend smoothly.
            if (IsServer && !target.IsOwner)
            {
                smoothlyLerp = false;
            }

            target.OnRotationChanged(data, smoothlyLerp);
        }
    }
}
