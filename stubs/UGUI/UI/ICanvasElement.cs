// Stand-in for Unity's UnityEngine.UI.ICanvasElement (uGUI): an element rebuilt by the canvas update.
namespace UnityEngine.UI
{
    public interface ICanvasElement
    {
        void Rebuild(CanvasUpdate executing);
        Transform transform { get; }
        void LayoutComplete();
        void GraphicUpdateComplete();
        bool IsDestroyed();
    }
}
