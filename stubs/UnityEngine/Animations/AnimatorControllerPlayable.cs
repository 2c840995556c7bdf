// Stand-in for Unity's UnityEngine.Animations.AnimatorControllerPlayable (animation module): a playable handle value; nothing is evaluated.
namespace UnityEngine.Animations
{
    public struct AnimatorControllerPlayable
    {
        public static AnimatorControllerPlayable Null => default;

        public bool IsValid() => false;
    }
}
