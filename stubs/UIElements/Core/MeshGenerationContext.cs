// Stand-in for Unity's UnityEngine.UIElements.MeshGenerationContext (UI Toolkit): passed to generateVisualContent; the stand-in draws nothing.
namespace UnityEngine.UIElements
{
    public class MeshGenerationContext
    {
        internal MeshGenerationContext(VisualElement visualElement)
        {
            this.visualElement = visualElement;
            painter2D = new Painter2D();
        }

        public VisualElement visualElement { get; }

        public Painter2D painter2D { get; }
    }
}
