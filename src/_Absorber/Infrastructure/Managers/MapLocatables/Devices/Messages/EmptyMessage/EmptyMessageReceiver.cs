/*
 * Gives a fixed "N/A" text for message data that carries no value.
 */
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Abstract;
using _Absorber.Infrastructure.Utility;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.EmptyMessage
{
    public class EmptyMessageReceiver : IBindableData
    {
        public string Print()
        {
            return "N/A";
        }
    }
}
