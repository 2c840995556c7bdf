using Sirenix.OdinInspector;
using Unity.Netcode;
using UnityEngine;

namespace _Absorber.App.Devices
{
    /// <summary>
    /// Has no behaviour of its own.
    /// </summary>
    public class UniversalNetworkedDevice : SerializedMonoBehaviour
    {
        void Start()
        {
   
        }

        // Update is called once per frame
        void Update()
        {
        
        }
    }
}
