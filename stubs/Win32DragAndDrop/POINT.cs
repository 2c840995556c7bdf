// Stand-in for the Win32 drag-and-drop hook plug-in's POINT (Win32 interop): screen position of a drop, as Win32 reports it.
namespace CalriNia.ARES.Systems.MixedReality.MixedRealityToolkit.DragAndDrop.Services
{
    public struct POINT
    {
        public int x;
        public int y;

        public POINT(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public override string ToString() => $"({x}, {y})";
    }
}
