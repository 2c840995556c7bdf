/*
 * A pose handler that forwards only MixedRealityPose source pose changes.
 */
using Microsoft.MixedReality.Toolkit.Utilities;

namespace CalriNia.Services.InputService {
    public class CalriNiaMixedRealityPoseHandler : BaseCalriNiaSourcePoseHandler<MixedRealityPose> {
    }
}
