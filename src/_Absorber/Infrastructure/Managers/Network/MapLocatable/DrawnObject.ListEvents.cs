/*
 * Turns each change of the replicated drawn-point list into a call on the matching OnListUpdate_
 * handler, then refreshes the derived line values. Every peer runs it, so the visuals follow the
 * list wherever it was edited.
 */
using _Absorber.Core.Devices.Messages.MessageStructs;
using Unity.Netcode;

namespace _Absorber.Infrastructure.Managers.Network.MapLocatable
{
    public abstract partial class DrawnObject
    {
        /// <summary>
        /// Every peer turns each change of the networked point list into the matching visual
        /// update, then recomputes the line's length and altitude deltas.
        /// </summary>
        private void OnListChange(NetworkListEvent<NetworkDrawnPoint> changeEvent)
        {
            switch (changeEvent.Type)
            {
                case NetworkListEvent<NetworkDrawnPoint>.EventType.Add:
                    OnListUpdate_AddPoint(changeEvent.Value);
                    break;
                case NetworkListEvent<NetworkDrawnPoint>.EventType.Insert:
                    OnListUpdate_InsertPoint(changeEvent.Value, changeEvent.Index);
                    break;
                case NetworkListEvent<NetworkDrawnPoint>.EventType.Remove:
                // Both removal kinds go by the event's index, so a removal by value is applied the
                // same way as a removal by position.
                case NetworkListEvent<NetworkDrawnPoint>.EventType.RemoveAt:
                    OnListUpdate_RemovePoint(changeEvent.Index);
                    break;
                case NetworkListEvent<NetworkDrawnPoint>.EventType.Value:
                    OnListUpdate_UpdatePoint(changeEvent.Index, changeEvent.Value);
                    break;
                case NetworkListEvent<NetworkDrawnPoint>.EventType.Clear:
                    OnListUpdate_Clear();
                    break;
                case NetworkListEvent<NetworkDrawnPoint>.EventType.Full:
                    OnListUpdate_Full();
                    break;
            }

            // Runs after every event, even a kind that no case matches, so the derived values
            // always reflect the list once its handler has run.
            UpdateReactiveProperties();
        }
    }
}
