// Stand-in for the Isar streaming SDK's Calrinia.RemixedReality.IsarStreaming.IIsarLiveStreamingHandler (streaming SDK): receives the camera whose view is streamed.
using UnityEngine;

namespace Calrinia.RemixedReality.IsarStreaming
{
    public interface IIsarLiveStreamingHandler
    {
        void SetStreamingCamera(Camera streamingCamera);
    }
}
