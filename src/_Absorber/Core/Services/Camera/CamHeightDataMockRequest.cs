/*
 * Stands in for the GPU request in headless or disabled runs. Its depth array is zero-filled, it
 * always reports done, and RunRequest records the given state and frame and raises
 * OnRequestFinished synchronously.
 */
using _Absorber.Core.Maps.Jobs;
using Unity.Collections;

namespace _Absorber.Core.Services.Camera
{
    public class CamHeightDataMockRequest : CamHeightDataRequest
    {
        private static readonly string mockingPath = "Assets/Resources/MockHeightMap.data";
        
        public CamHeightDataMockRequest(int res) : base(null,  res)
        {
            // The base constructor already allocates _resolution squared entries, so the
            // reallocation only runs if the lengths differ.
            float[] heights = new float[_resolution * _resolution];
            if (localDepthPoints.Length != heights.Length)
            {
                localDepthPoints.Dispose();
                localDepthPoints = new NativeArray<float>(heights.Length, Allocator.Persistent, NativeArrayOptions.ClearMemory);
            }
            localDepthPoints.CopyFrom(heights);
        }

        public override MapJobStruct HistoricalData {get;protected set;}
        public override MapFrameVars HistoricalFrame {get;protected set;}
        public override bool IsDone => true;

        public override void RunRequest(MapJobStruct state, MapFrameVars frame)
        {
            HistoricalData = state;
            HistoricalFrame = frame;
            OnRequestFinished?.Invoke();
        }
    }
}
