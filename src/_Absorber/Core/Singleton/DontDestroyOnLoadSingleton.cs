/*
 * Keeps its game object alive across scene loads through the singleton base; as a session
 * component, cleanup destroys that object and initialization does nothing.
 */
using _Absorber.Core.Managers.Session;
using UnityEngine;

namespace _Absorber.Core.Singleton
{
    public class DontDestroyOnLoadSingleton : MonoBehaviourSingleton<DontDestroyOnLoadSingleton>, ISessionComponent
    {
        public override void Awake()
        {
            base.Awake();
            DontDestroyOnLoad(gameObject);
        }

        public void CleanUp()
        {
           Destroy(gameObject);
        }

        public void Init()
        {
            //not used
        }
    }
}
