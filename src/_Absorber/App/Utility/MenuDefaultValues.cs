/*
 * Whenever this component is enabled, it sets each listed component's enabled flag to the value
 * stored for it in the serialized map.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace _Absorber.App.Utility {
    public class MenuDefaultValues : SerializedMonoBehaviour {
        [SerializeField] Dictionary<MonoBehaviour, bool> initStatus = new Dictionary<MonoBehaviour, bool>();

        void OnEnable() {
            foreach (var pair in initStatus) pair.Key.enabled = pair.Value;
        }
    }
}
