/*
 * Declares a class whose only member is a parameterless constructor with an empty body.
 */
using UnityEngine;

namespace _Absorber.Core.ObjectPool
{
    public class PrefabPool
    {
        public PrefabPool()
        {
            
        }
    }
}
