// Stand-in for Unity.Netcode.NetworkTickSystem (Netcode for GameObjects): advances network time with the frame clock and raises Tick once per tick.
using System;

namespace Unity.Netcode
{
    public class NetworkTickSystem
    {
        public const int NoTick = int.MinValue;

        public event Action Tick;

        public NetworkTickSystem(uint tickRate, double localTimeSec, double serverTimeSec)
        {
            TickRate = tickRate == 0 ? 30u : tickRate;
            LocalTime = new NetworkTime(TickRate, localTimeSec);
            ServerTime = new NetworkTime(TickRate, serverTimeSec);
        }

        public uint TickRate { get; }

        public NetworkTime LocalTime { get; internal set; }

        public NetworkTime ServerTime { get; internal set; }

        /// <summary>Moves the clocks to the given local and server times (a client's server time is its own plus the server's offset) and fires Tick for each tick passed.</summary>
        public void UpdateTick(double localTimeSec, double serverTimeSec)
        {
            var previousTick = LocalTime.Tick;
            LocalTime = new NetworkTime(TickRate, localTimeSec);
            ServerTime = new NetworkTime(TickRate, serverTimeSec);
            var ticks = LocalTime.Tick - previousTick;
            for (var i = 0; i < ticks; i++)
                Tick?.Invoke();
        }
    }
}
