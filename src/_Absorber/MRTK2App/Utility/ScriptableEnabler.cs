/*
 * Holds an inspector-set list of ScriptableObjects and defines no behaviour of its own.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace _Absorber.MRTK2App.Utility
{
    public class ScriptableEnabler : SerializedMonoBehaviour
    {
        [SerializeField] private List<ScriptableObject> _scriptables;
    }
}
