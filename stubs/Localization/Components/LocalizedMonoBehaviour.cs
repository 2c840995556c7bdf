// Stand-in for Unity's UnityEngine.Localization.Components.LocalizedMonoBehaviour (Unity Localization): base of the localization components.
namespace UnityEngine.Localization.Components
{
    public abstract class LocalizedMonoBehaviour : MonoBehaviour
    {
    }
}
