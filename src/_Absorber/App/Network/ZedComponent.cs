/*
 * On Awake, finds a ZedVisualsAlignment in the scene and, if there is one, registers this object's
 * first child transform with it.
 */
using UnityEngine;

namespace _Absorber.App.Network
{
    public class ZedComponent : MonoBehaviour
    {
        public void Awake()
        {
            var alignment = FindObjectOfType<ZedVisualsAlignment>();
            if (alignment)
            {
                alignment.RegisterZed(transform.GetChild(0));
            }
        }
    }
}
