// Stand-in for Unity's UnityEngine.Rendering.AsyncGPUReadback / AsyncGPUReadbackRequest (core module): no GPU, so every request ends with hasError.
using System;

namespace UnityEngine.Rendering
{
    public struct AsyncGPUReadbackRequest
    {
        public bool done => true;
        public bool hasError => true;
        public int layerCount => 0;
        public int layerDataSize => 0;
        public int width => 0;
        public int height => 0;
        public int depth => 0;

        public void Update() { }
        public void WaitForCompletion() { }
        public Unity.Collections.NativeArray<T> GetData<T>(int layer = 0) where T : struct => throw new InvalidOperationException("AsyncGPUReadback: the request has an error (no GPU in this player).");
    }

    public static class AsyncGPUReadback
    {
        public static AsyncGPUReadbackRequest Request(Texture src, int mipIndex = 0, Action<AsyncGPUReadbackRequest> callback = null)
        {
            var r = new AsyncGPUReadbackRequest();
            // The callback runs at once, inside Request, with a request that reports done and
            // hasError, unlike Unity, which calls it on a later frame once the GPU copy finishes.
            callback?.Invoke(r);
            return r;
        }

        public static AsyncGPUReadbackRequest Request(Texture src, int mipIndex, TextureFormat dstFormat, Action<AsyncGPUReadbackRequest> callback = null) => Request(src, mipIndex, callback);

        public static AsyncGPUReadbackRequest Request(GraphicsBuffer src, Action<AsyncGPUReadbackRequest> callback = null)
        {
            var r = new AsyncGPUReadbackRequest();
            callback?.Invoke(r);
            return r;
        }

        public static AsyncGPUReadbackRequest Request(ComputeBuffer src, Action<AsyncGPUReadbackRequest> callback = null)
        {
            var r = new AsyncGPUReadbackRequest();
            callback?.Invoke(r);
            return r;
        }

        public static void WaitAllRequests() { }

        public static AsyncGPUReadbackRequest RequestIntoNativeArray<T>(ref Unity.Collections.NativeArray<T> output, ComputeBuffer src, Action<AsyncGPUReadbackRequest> callback = null) where T : struct
        {
            var r = new AsyncGPUReadbackRequest();
            callback?.Invoke(r);
            return r;
        }

        public static AsyncGPUReadbackRequest RequestIntoNativeArray<T>(ref Unity.Collections.NativeArray<T> output, GraphicsBuffer src, Action<AsyncGPUReadbackRequest> callback = null) where T : struct
        {
            var r = new AsyncGPUReadbackRequest();
            callback?.Invoke(r);
            return r;
        }

        public static AsyncGPUReadbackRequest RequestIntoNativeArray<T>(ref Unity.Collections.NativeArray<T> output, Texture src, int mipIndex = 0, Action<AsyncGPUReadbackRequest> callback = null) where T : struct
        {
            var r = new AsyncGPUReadbackRequest();
            callback?.Invoke(r);
            return r;
        }
    }
}
