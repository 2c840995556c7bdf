// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Utilities.ITransformSmoothingLogic: how a moved transform eases toward its goal.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Utilities
{
    public interface ITransformSmoothingLogic
    {
        Vector3 SmoothPosition(Vector3 source, Vector3 goal, float lerpTime, float deltaTime);
    }
}
