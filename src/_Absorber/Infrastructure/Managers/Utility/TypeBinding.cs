/*
 * A ScriptableObject asset that holds one System.Type, relying on Odin's serialized base class to
 * store the Type.
 */
using System;
using System.Collections;
using UnityEngine;
using Sirenix.OdinInspector;

namespace _Absorber.Infrastructure.Managers.Utility
{
    [CreateAssetMenu(fileName = "TypeBinding", menuName = "TypeBinding")]
    public class TypeBinding : SerializedScriptableObject
    {
        [SerializeField] public Type BindedType;

        static IEnumerable INetworkSerializableValues()
        {
            return null;
        }
    }
}
