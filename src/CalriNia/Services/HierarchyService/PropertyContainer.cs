/*
 * Batches hierarchy property change events by the runtime type of their result and delivers them
 * to callbacks in groups. OnPropertyChanged only queues an event under its concrete type. Nothing
 * is delivered until UpdateContainer runs. Each type's queued events then go first to callbacks
 * registered for that exact type, then to callbacks registered for the IHierarchyElementProperty
 * base type. Destroy drops both listeners and undelivered changes.
 */
using System;
using System.Collections.Generic;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using UnityEngine;
using Object = UnityEngine.Object;

namespace CalriNia.Services.HierarchyService
{
    internal class PropertyContainer<T>
    {
        /// <summary>
        /// Catch-all key: callbacks registered for the base interface receive every type's batch in
        /// addition to the type-specific callbacks.
        /// </summary>
        private readonly Type _defaultProperty = typeof(IHierarchyElementProperty);

        /// <summary>
        /// Callbacks keyed by the exact type argument given at registration.
        /// </summary>
        private readonly Dictionary<Type, List<Action<object, PropertyMultipleEventArgs>>> _actionMap =
            new Dictionary<Type, List<Action<object, PropertyMultipleEventArgs>>>();

        /// <summary>
        /// Queued changes keyed by the concrete runtime type of each event's result, waiting for
        /// the next UpdateContainer.
        /// </summary>
        private readonly Dictionary<Type, List<PropertyEventArgs>> _stackedPropertyChanges =
            new Dictionary<Type, List<PropertyEventArgs>>();

        internal void UpdateContainer(object sender)
        {
            if (_stackedPropertyChanges.Count == 0)
            {
                return;
            }

            // The pending changes are moved out first so the dictionary is not being enumerated
            // while listener callbacks run. Changes queued during the flush wait for the next one.
            var pending = new Dictionary<Type, List<PropertyEventArgs>>(_stackedPropertyChanges);
            _stackedPropertyChanges.Clear();

            foreach (var pair in pending)
            {
                var key = pair.Key;
                var result = pair.Value;
                if (result.Count == 0)
                {
                    continue;
                }

                try
                {
                    // Type-specific callbacks run before catch-all ones. For example, three queued
                    // changes of type A and one of type B give A's callbacks one batch of three,
                    // and the catch-all callbacks two calls, one with three entries and one with
                    // one.
                    Invoke(sender, key, result);
                    Invoke(sender, _defaultProperty, result);
                }
                catch (Exception e)
                {
                    // An exception stops the remaining callbacks for this type, including the
                    // catch-all call, while other types still flush.
                    Debug.LogException(e);
                }
            }

        }

        private void Invoke(object sender, Type type, List<PropertyEventArgs> result)
        {
            // Types with no registered callbacks are skipped, so their queued changes are dropped
            // in this flush.
            if (!_actionMap.ContainsKey(type) || _actionMap[type] == null)
            {
                return;
            }

            // One args object wraps the list and is shared by every callback for this type.
            var arg = new PropertyMultipleEventArgs(result, type);

            foreach (var entry in _actionMap[type])
            {
                entry.Invoke(sender, arg);
            }
        }

        internal void Register<TPropertyType>(Action<object, PropertyMultipleEventArgs> callback)
            where TPropertyType : IHierarchyElementProperty
        {
            var type = typeof(TPropertyType);

            if (!_actionMap.ContainsKey(type))
            {
                _actionMap[type] = new List<Action<object, PropertyMultipleEventArgs>>();
            }

            // Adding the same callback twice makes it fire twice per flush; Unregister removes one
            // occurrence per call.
            _actionMap[type].Add(callback);
        }

        internal void Unregister<TPropertyType>(Action<object, PropertyMultipleEventArgs> callback)
            where TPropertyType : IHierarchyElementProperty
        {
            var type = typeof(TPropertyType);

            if (!_actionMap.ContainsKey(type) || _actionMap[type] == null)
            {
                return;
            }

            var entries = _actionMap[type];

            // Unknown callbacks and unregistered types are ignored.
            if (entries.Contains(callback))
            {
                entries.Remove(callback);
            }
        }

        internal void OnPropertyChanged(object sender, PropertyEventArgs e)
        {
            // Keyed by the concrete runtime type of e.Result, not by a registration argument. A
            // result whose type is a subclass therefore reaches only that subclass's callbacks and
            // the catch-all ones.
            var propertyType = e.Result.GetType();

            if (!_stackedPropertyChanges.ContainsKey(propertyType) || _stackedPropertyChanges[propertyType] == null)
            {
                _stackedPropertyChanges[propertyType] = new List<PropertyEventArgs>();
            }

            _stackedPropertyChanges[propertyType].Add(e);
        }

        internal void Destroy()
        {
            _actionMap.Clear();
            _stackedPropertyChanges.Clear();
        }
    }
}
