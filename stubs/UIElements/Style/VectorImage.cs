// Stand-in for Unity's UnityEngine.UIElements.VectorImage (UI Toolkit): a vector image asset (no drawing).
namespace UnityEngine.UIElements
{
    public sealed class VectorImage : ScriptableObject
    {
        public float width { get; set; }
        public float height { get; set; }
    }
}
