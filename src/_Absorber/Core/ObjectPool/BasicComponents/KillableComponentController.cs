using System;
using System.Collections.Generic;
using System.Linq;
using _Absorber.Core.ObjectPool.Abstract;
using Microsoft.Extensions.Logging;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using Sirenix.Utilities;
using UnityEngine;

namespace _Absorber.Core.ObjectPool.BasicComponents
{
    /// <summary>
    /// Method of resetting the object back to a default state
    /// </summary>
    [AbsLog]
    public class KillableComponentController : SerializedMonoBehaviour, ISelfValidator
    {
        [OdinSerialize] private List<IKillableComponent> _components = new();

        [OdinSerialize][HideInInspector] private HashSet<(Type, IKillableComponent)> _typeLookup = new();

        private void Awake()
        {
            // Auto-discovery happens only when the serialized list is empty; either way the type
            // lookup is filled from the list, so a list filled in the inspector is found by type too.
            if (_components.Count == 0)
            {
                _components = GetComponentsInChildren<IKillableComponent>().ToList();
            }
            foreach (var component in _components)
            {
                _typeLookup.Add((component.GetType(), component));
            }
        }

        public void AddIKillableAtRuntime(IKillableComponent component)
        {
            _components.Add(component);
            _typeLookup.Add((component.GetType(), component));
        }
        
        public void RemoveIKillableAtRuntime(IKillableComponent component)
        {
            _components.Remove(component);
            // Removal matches by reference so that other entries of the same type are kept.
            _typeLookup.RemoveWhere(x => x.Item2 == component);
        }

        public T GetComponentByType<T>() where T : class, IKillableComponent
        {
            // Takes the first match in HashSet order, which is not defined when several components
            // fit T; with no match, Item2 is null and the result is null.
            return _typeLookup.FirstOrDefault(x => x.Item1.InheritsFrom(typeof(T))).Item2 as T;
        }
        
        internal void KillableAwake()
        {
            _components.ForEach(x => x.KillableAwake());
        }
        
        internal void KillableStart()
        {
            _components.ForEach(x => x.KillableStart());
        }

        internal void KillableDestroy()
        {
            _components.ForEach(x => x.KillableDestroy());
        }
        
        public void OnValidate()
        {
        }

        public void Validate(SelfValidationResult result)
        {
        }
    }
}
