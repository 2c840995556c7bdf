/*
 * Part of the generic point collection; it routes list change events by kind, passing along only
 * the index or value each kind needs.
 */
using Unity.Netcode;

namespace _Absorber.Core.Network.Primatives
{
    public abstract partial class NetworkPointCollection<T>
    {
        /// <summary>
        /// Turns each change of the networked point list into the matching OnListUpdate_* call,
        /// on every peer once the collection is set up.
        /// </summary>
        private void OnListChange(NetworkListEvent<T> changeEvent)
        {
            switch (changeEvent.Type)
            {
                case NetworkListEvent<T>.EventType.Add:
                    OnListUpdate_AddPoint(changeEvent.Value);
                    break;
                case NetworkListEvent<T>.EventType.Insert:
                    // Insert passes the value before the index, the reverse of the Value case.
                    OnListUpdate_InsertPoint(changeEvent.Value, changeEvent.Index);
                    break;
                case NetworkListEvent<T>.EventType.Remove:
                // Remove and RemoveAt share one path, both handled by the index the event reports.
                case NetworkListEvent<T>.EventType.RemoveAt:
                    OnListUpdate_RemovePoint(changeEvent.Index);
                    break;
                case NetworkListEvent<T>.EventType.Value:
                    OnListUpdate_UpdatePoint(changeEvent.Index, changeEvent.Value);
                    break;
                case NetworkListEvent<T>.EventType.Clear:
                    OnListUpdate_Clear();
                    break;
                case NetworkListEvent<T>.EventType.Full:
                    // Full carries no single index or value, so its handler takes no arguments.
                    OnListUpdate_Full();
                    break;
            }
        }
    }
}
