/*
 * Keeps a networked list of on/off states for the UI event types named in sharedEvents and replays
 * those states into the local AbsorberUIEventHandler. On spawn the server or host seeds the list
 * with one false entry per shared type and then applies defaultStates, while a client waits until
 * the local UI event handler has entries and invokes each synced state as a UI event. Toggle
 * requests go through ToggleEvent, which forwards to a server RPC on clients and writes the list
 * directly on the server. SerializationWrapper and GUIToggleState are the payloads sent over the
 * network.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network;
using Unity.Netcode;
using UnityEngine;
using ILogger = Microsoft.Extensions.Logging.ILogger;


namespace _Absorber.Core.Events.AbsorberUI
{
    [AbsLog("")]
    public partial class AbsorberUINetworkEventRPC : AbsorberNetworkSingleton<AbsorberUINetworkEventRPC>
    {
        #region Fields and Properties

        /// <summary>
        /// Created in Awake, so the list exists by the time OnNetworkSpawn subscribes to its change
        /// event.
        /// </summary>
        [NonSerialized] // Just to make sure it doesn't have a serializer
        private NetworkList<GUIToggleState> networkedToggleStates;

        /// <summary>
        /// Created lazily; OnRuntimeInitializeOnLoadMethod replaces it at play start if a logger
        /// was already fetched.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<AbsorberUINetworkEventRPC>());

        /// <summary>
        /// Filters out events so that only local events are excecuted
        /// </summary>
        public List<EventUIType> filteredEvents = new();

        /// <summary>
        /// Only these types get an entry in the networked list; UpdateGUIState and
        /// ToggleEvent_ServerLogic ignore every other type.
        /// </summary>
        public List<EventUIType> sharedEvents = new();
        /// <summary>
        /// Applied by the server right after seeding; entries whose type is not in sharedEvents
        /// have no effect.
        /// </summary>
        public List<GUIToggleState> defaultStates = new ();
        #endregion

        #region Network Messages

        public override void Awake()
        {
            base.Awake();
            if (networkedToggleStates == null)
            {
                networkedToggleStates = new NetworkList<GUIToggleState>();
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();
            // Subscribes before the server seeds the list, so the handler is attached when the
            // seeding changes are made.
            networkedToggleStates.OnListChanged += NetworkedToggleStates_OnListChanged;
            if (NetworkManager.IsHost || NetworkManager.IsServer)
            {
                InitNetworkedToggleStates();
            }
            else
            {
                StartCoroutine(InitLocalChanges());
            }

            // Runs on every peer, server and client alike, once spawning has finished.
            AbsorberUIEventHandler.Instance.InvokeEvent(EventUIType.QRAlignment, true);
        }

        public override void OnNetworkDespawn()
        {
            networkedToggleStates.OnListChanged -= NetworkedToggleStates_OnListChanged;
            base.OnNetworkDespawn();
        }
        private void InitNetworkedToggleStates()
        {
            // Walks the enum in declaration order, so the list order follows the enum, not
            // sharedEvents. Example: sharedEvents {C, A} and defaultStates {(C, true), (B, true)}
            // give [A:false, C:false], then C becomes true and B is skipped because it has no
            // entry.
            foreach (var placedCubeType in Enum.GetValues(typeof(EventUIType)))
            {
                if (sharedEvents.Contains((EventUIType)placedCubeType))
                {
                    GUIToggleState guiToggleState = new GUIToggleState((EventUIType)placedCubeType, false);
                    networkedToggleStates.Add(guiToggleState);
                }
            }
            
            foreach (var state in defaultStates)
            {
                UpdateGUIState(state.eventType, state.value);
            }
        }

        private IEnumerator InitLocalChanges()
        {
            // Waits so that the replayed events reach registered listeners instead of an empty
            // event table.
            yield return new WaitUntil(() =>
            {
                return !AbsorberUIEventHandler.Instance.IsEventDictionaryEmpty();
            });
            
            // Replays whatever values the client has already received for the list, in list order.
            foreach (var state in networkedToggleStates)
            {
                AbsorberUIEventHandler.Instance.InvokeEvent(state.eventType, new AbsorberUIEventData()
                {
                    Type = state.eventType,
                    Data = state.value,
                });
            }
        }
        
        private void ClientRPCSetup(AbsorberUIEventData e)
        {
            // Only the owner sends; any other peer returns without doing anything.
            if (!IsOwner)
                return;
            SerializationWrapper wrapper = new SerializationWrapper();
            if (e.Data == null)
            {
                // With no payload the wrapper keeps SerializeType.None, so nothing but the type
                // tag is written.
                UINetworkEvent_ClientRPC(e.Type, wrapper);
                return;
            }
            if (e.Data is int)
            {
                wrapper.Type = SerializationWrapper.SerializeType.Integer;
                wrapper.Value = e.Data;
            }
            else if (e.Data is string)
            {
                wrapper.Type = SerializationWrapper.SerializeType.String;
                wrapper.Value = e.Data;
            }
            else if (e.Data is bool)
            {
                wrapper.Type = SerializationWrapper.SerializeType.Bool;
                wrapper.Value = e.Data;
                // Bool payloads are also written into the networked list; int and string payloads
                // are only sent. Any other payload type is sent as None with no value.
                UpdateGUIState(e.Type, (bool)e.Data);
            }
            UINetworkEvent_ClientRPC(e.Type, wrapper);
            
        }

        private void UpdateGUIState(EventUIType eventType, bool state)
        {
            GUIToggleState guiToggleState = new();
            // Linear search that updates only the first entry of the given type; if no entry
            // matches, the call does nothing.
            for (int i = 0; i < networkedToggleStates.Count; i++)
            {
                if (networkedToggleStates[i].eventType == eventType)
                {
                    guiToggleState.eventType = eventType;
                    guiToggleState.value = state;
                    networkedToggleStates.Set(i, guiToggleState, true);
                    return; // Exit early since we found and updated the state
                }
            }
        }

        public bool IsEventTypeInList(EventUIType eventType)
        {
            foreach (var t in networkedToggleStates)
            {
                if (t.eventType.Equals(eventType))
                    return true;
            }

            return false;
        }

        public GUIToggleState GetGUIToggleStateByName(string name)
        {
            // Parsing ignores case, so "qralignment" matches QRAlignment. An unparsable name or a
            // type with no entry returns default(GUIToggleState): the enum's zero value with
            // false.
            if (Enum.TryParse<EventUIType>(name, true, out EventUIType eventType))
            {
                foreach (var t in networkedToggleStates)
                {
                    if (t.eventType.Equals(eventType))
                        return t;
                }
            }

            return new GUIToggleState();
        }

        public GUIToggleState GetGUIToggleStateByType(EventUIType eventType)
        {
            foreach (var t in networkedToggleStates)
            {
                if (t.eventType.Equals(eventType))
                    return t;
            }

            return new GUIToggleState();
        }
        /// <summary>
        /// Entry point for changing a shared toggle: it needs a spawned object, and on clients the
        /// change is routed through the server RPC rather than written locally.
        /// </summary>
        public void ToggleEvent(EventUIType eventType, bool toggleValue)
        {
            if (!IsSpawned)
            {
                Logger.Warning(this, $"Attempted to call {eventType} event before spawning ({toggleValue})");
                return;
            }

            if (!IsServer)
            {
                ToggleEvent_ServerRPC(eventType, toggleValue);
                return;
            }
            ToggleEvent_ServerLogic(eventType, toggleValue);
        }

        private void ToggleEvent_ServerLogic(EventUIType eventType, bool toggleValue)
        {
            if(IsEventTypeInList(eventType))
            {
                // The state is a struct copy, so SetValue changes only this copy; UpdateGUIState
                // writes it back into the list.
                GUIToggleState state = GetGUIToggleStateByType(eventType);
                state.SetValue(toggleValue);
                UpdateGUIState(eventType, state.value);
            }
        }

        public void SendOutNetworkedEvent(EventUIType eventType, bool value)
        {
            if (!IsSpawned)
            {
                Logger.Warning(this, $"Attempted to call {eventType} event before spawning ({value})");
                return;
            }

            // Always goes through the server RPC, even when this peer is the server or host.
            SendOutNetworkedEvent_ServerRPC(eventType, value);
        }
        
        private static ILogger Logger => _loggerLazy.Value;
        
        /// <summary>
        /// Runs at play start even when domain reload is off, so a logger cached in a previous play
        /// session is replaced.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<AbsorberUINetworkEventRPC>());
            }
        }
        
        /// <summary>
        /// The writer sends the Type tag first and the reader reads it back, so both sides take the
        /// same switch branch. For None no value is written and Value is left untouched. When
        /// writing, Value must hold the type named by Type or its cast throws InvalidCastException.
        /// </summary>
        internal struct SerializationWrapper : INetworkSerializable
        {
            public enum SerializeType
            {
                None,
                Bool,
                Integer,
                String
            }
            public SerializeType Type;
            public object Value;
            public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
            {
                serializer.SerializeValue(ref Type);
                switch (Type)
                {
                    case SerializeType.Integer:
                        // The reader starts from 0 and SerializeValue fills it; the writer sends
                        // the boxed int.
                        int integer = serializer.IsReader ? 0 : (int)Value;
                        serializer.SerializeValue(ref integer);
                        Value = integer;
                        break;
                    case SerializeType.String:
                        string str = serializer.IsReader ? null : (string)Value;
                        serializer.SerializeValue(ref str);
                        Value = str;
                        break;
                    case SerializeType.Bool:
                        // On the reader the short-circuit skips the cast, so a null Value is not
                        // unboxed.
                        bool boolValue = !serializer.IsReader && (bool)Value;
                        serializer.SerializeValue(ref boolValue);
                        Value = boolValue;
                        break;
                        
                }

            }
            /// <summary>
            /// Unboxes; it throws if Value is not an int, for example when Type is String or None.
            /// </summary>
            public int GetValueAsInt() { return (int)Value; }
            public string GetValueAsString() { return (string)Value; }
        }
        
                
        /// <summary>
        /// NetworkList requires an unmanaged, IEquatable element; equality compares both eventType
        /// and value.
        /// </summary>
        public struct GUIToggleState : IEquatable<GUIToggleState> , INetworkSerializable
        {
            public EventUIType eventType;
            public bool value;

            public GUIToggleState(EventUIType type, bool initValue)
            {
                this.eventType = type;
                this.value = initValue;
            }

            /// <summary>
           /// Compares two <see cref="GUIToggleState"/> instances for equality.
           /// </summary>
           /// <param name="other">The other <see cref="GUIToggleState"/> to compare with.</param>
           /// <returns>True if both instances have the same <see cref="eventType"/> and <see cref="value"/>; otherwise, false.</returns>
            public bool Equals(GUIToggleState other)
            {
                if (this.eventType == other.eventType && this.value == other.value)
                    return true;

                return false;
            }
            
           /// <summary>
           /// Serializes or deserializes the GUIToggleState instance for network transmission.
           /// </summary>
           /// <typeparam name="T">The type of the serializer, which must implement <see cref="IReaderWriter"/>.</typeparam>
           /// <param name="serializer">The serializer used to serialize or deserialize the GUIToggleState.</param>
            public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
            {
                serializer.SerializeValue(ref eventType);
                serializer.SerializeValue(ref value);
            }
            
            /// <summary>
            /// Sets the <see cref="value"/> of the <see cref="GUIToggleState"/> instance.
            /// </summary>
            /// <param name="newValue">The new value to set.</param>
            /// <returns>The updated <see cref="value"/> of the <see cref="GUIToggleState"/> instance.</returns>
            public bool SetValue(bool newValue)
            {
                // Changes only the instance it is called on; a copy read from
                // networkedToggleStates does not update the list until it is written back with
                // Set.
                value = newValue;
                return value;
            }
        }
        #endregion
    }
}
