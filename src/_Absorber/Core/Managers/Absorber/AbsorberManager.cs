/*
 * Abstract manager base that adds nothing to MonoBehaviourSingleton<T> except limiting T to
 * SerializedMonoBehaviour.
 */
using _Absorber.Core.Singleton;
using Sirenix.OdinInspector;

namespace _Absorber.Core.Managers.Absorber
{
    public abstract class AbsorberManager<T> : MonoBehaviourSingleton<T> where T : SerializedMonoBehaviour
    {
        
    }
}
