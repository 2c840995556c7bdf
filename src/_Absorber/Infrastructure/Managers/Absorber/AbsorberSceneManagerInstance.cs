/*
 * Copies the scene's serialized object references into the AbsorberSceneManager singleton during
 * Awake, passing them to UpdateSceneRefs in the order that method expects.
 */
using _Absorber.Core.Singleton;
using UnityEngine;
using UnityEngine.Serialization;

namespace _Absorber.Infrastructure.Managers.Absorber
{
    /// <summary>
    /// An execution order of -10000 runs this Awake before scripts with default order in the scene,
    /// so they find the references already set.
    /// </summary>
    [DefaultExecutionOrder(-10000)]
    public class AbsorberSceneManagerInstance : MonoBehaviour
    {
        
        [SerializeField] private GameObject mapObject;
        [FormerlySerializedAs("roomObject")]
        [SerializeField] private GameObject alignmentSpaceObject;
        [SerializeField] private GameObject deviceObject;
        [SerializeField] private GameObject markerObject;
        [SerializeField] private GameObject worldObject;
        [SerializeField] private GameObject uiObject;

        
        private void Awake()
        {
            MonoBehaviourSingleton<AbsorberSceneManager>.Instance.UpdateSceneRefs(mapObject, deviceObject, markerObject, worldObject, uiObject, alignmentSpaceObject);
        }
    }
}
