/*
 * Turns a protobuf message into a simulation mode. For a SimulationState message, it shows the UI
 * simulation message only while the mode is Running and returns that mode. Any other message type,
 * or null, yields NotStarted and raises no UI event.
 */
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Network;
using Absorber.Protocol;
using Google.Protobuf;

namespace _Absorber.Infrastructure.Messages.SystemMessage
{
    public class SimulationStateSystemMessageHandler
    {
        public SimulationState.Types.SimulationMode MessageHandler(IMessage msg)
        {
            // Convert the message.
            var simulationStateMsg = msg as SimulationState;
            if (simulationStateMsg != null)
            {
                AbsorberNetworkSingleton<AbsorberUINetworkEventRPC>
                    .Instance
                    .ToggleEvent(EventUIType.SimulationMessageDisplayEvent, simulationStateMsg.Mode == SimulationState.Types.SimulationMode.Running);
                
                return simulationStateMsg.Mode;
            }
            else
            {
                return SimulationState.Types.SimulationMode.NotStarted;
            }
        }
    }
}
