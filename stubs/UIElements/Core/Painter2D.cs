// Stand-in for Unity's UnityEngine.UIElements.Painter2D (UI Toolkit): vector drawing API; the stand-in records nothing.
namespace UnityEngine.UIElements
{
    public class Painter2D
    {
        public float lineWidth { get; set; } = 1f;
        public Color strokeColor { get; set; } = Color.black;
        public Color fillColor { get; set; } = Color.white;

        public void BeginPath() { }
        public void ClosePath() { }
        public void MoveTo(Vector2 pos) { }
        public void LineTo(Vector2 pos) { }
        public void Arc(Vector2 center, float radius, Angle startAngle, Angle endAngle) { }
        public void Stroke() { }
        public void Fill() { }
    }
}
