// Stand-in for Unity's UnityEngine.Rendering.RenderPipeline (core module): render requests are accepted and render nothing (no GPU).
namespace UnityEngine.Rendering
{
    public abstract class RenderPipeline
    {
        public bool disposed { get; private set; }

        public static bool SupportsRenderRequest<RequestData>(Camera camera, RequestData data) => false;

        public static void SubmitRenderRequest<RequestData>(Camera camera, RequestData data) { }
    }
}
