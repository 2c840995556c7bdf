// Stand-in for Unity's UnityEngine.CanvasGroup (UI module): alpha and interaction flags as data.
namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour, ICanvasRaycastFilter
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }

        public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) => blocksRaycasts;
    }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }
}
