/*
 * A singleton hub that routes UI events to UnityEvent listeners by EventUIType and keeps the last
 * payload sent for each type. Each enum value gets its own UnityEvent, built once, either in Awake
 * or on the first subscription if that comes earlier. Invoking an event stores its payload before
 * calling the listeners. A listener that subscribes later can pass autoInit to receive the stored
 * payload at once. Awake seeds default payloads for MuteToggle and QRAlignment and broadcasts only
 * QRAlignment.
 */
using System;
using System.Collections.Generic;
using _Absorber.Core.Extensions;
using _Absorber.Core.Singleton;
using UnityEngine;
using UnityEngine.Events;

namespace _Absorber.Core.Events.AbsorberUI
{
    public class AbsorberUIEventHandler : MonoBehaviourSingleton<AbsorberUIEventHandler>
    {
        /// <summary>
        /// Holds one UnityEvent for every EventUIType value once built, so indexing with a defined
        /// value finds an entry.
        /// </summary>
        private Dictionary<EventUIType, UnityEvent<AbsorberUIEventData>> _eventDict = new();
        /// <summary>
        /// Holds the last payload for each type, written by InvokeEvent or the defaults. A type
        /// that was never invoked or seeded has no entry.
        /// </summary>
        private Dictionary<EventUIType, AbsorberUIEventData> _eventStoredData = new();

        public bool IsEventDictionaryEmpty()
        {
            return _eventDict.Count == 0;
        }

        public override void Awake()
        {
            base.Awake();

            InitEventDict();
            InitDefaultState();
        }

        public void SubscribeToEvent(EventUIType type, UnityAction<AbsorberUIEventData> action, bool autoInit = false)
        {
            // If a subscription comes before Awake, the table is built here so the indexer below
            // finds the type.
            if (_eventDict.Count == 0)
            {
                InitEventDict();
            }

            _eventDict[type].AddListener(action);
            
            // A stored payload is replayed only to this new listener. For example, after Awake a
            // MuteToggle subscriber with autoInit gets Data = true at once.
            if (autoInit && TryGetMetadata(type, out var metadata))
            {
                action.Invoke(metadata);
            }
        }

        public void UnsubscribeToEvent(EventUIType type, UnityAction<AbsorberUIEventData> action)
        {
            _eventDict[type].RemoveListener(action);
        }

        public void InvokeEvent(EventUIType type, AbsorberUIEventData metadata)
        {
            // The payload is stored first, so a listener that calls TryGetMetadata during the
            // callback sees the new value.
            _eventStoredData[type] = metadata;
            _eventDict[type].Invoke(metadata);
        }

        public void InvokeEvent(EventUIType type, object data = null)
        {
            var metadata = new AbsorberUIEventData()
            {
                Type = type,
                Data = data
            };

            InvokeEvent(type, metadata);
        }

        public void InvokeEvent(EventUIType type, bool status)
        {
            var metadata = new AbsorberUIEventData()
            {
                Type = type,
                Data = status
            };

            InvokeEvent(type, metadata);
        }

        private void InitEventDict()
        {
            // Awake and SubscribeToEvent can both call this. Without the guard, the second call's
            // Add would throw on duplicate keys.
            if (_eventDict.Count != 0)
            {
                return;
            }

            foreach (EventUIType evt in Enum.GetValues(typeof(EventUIType)))
            {
                _eventDict.Add(evt, new UnityEvent<AbsorberUIEventData>());
            }
        }

        private void InitDefaultState()
        {
            _eventStoredData[EventUIType.MuteToggle] = new AbsorberUIEventData()
            {
                Data = true,
                Type = EventUIType.MuteToggle,
            };

            _eventStoredData[EventUIType.QRAlignment] = new AbsorberUIEventData()
            {
                Data = true,
                Type = EventUIType.QRAlignment
            };

            // MuteToggle's default is only stored; it reaches listeners through autoInit or
            // TryGetMetadata.
            InvokeEvent(EventUIType.QRAlignment, _eventStoredData[EventUIType.QRAlignment]);
        }

        public bool TryGetMetadata(EventUIType type, out AbsorberUIEventData metadata)
        {
            return _eventStoredData.TryGetValue(type, out metadata);
        }
    }
}
