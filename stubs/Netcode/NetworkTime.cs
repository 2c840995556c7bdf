// Stand-in for Unity.Netcode.NetworkTime (Netcode for GameObjects): a time in seconds and its tick at a tick rate.
using System;

namespace Unity.Netcode
{
    public struct NetworkTime
    {
        private readonly double m_TimeSec;
        private readonly uint m_TickRate;

        public NetworkTime(uint tickRate, double timeSec)
        {
            m_TickRate = tickRate;
            m_TimeSec = timeSec;
        }

        public NetworkTime(uint tickRate, int tick, double tickOffset = 0d) : this(tickRate, tick / (double)tickRate + tickOffset)
        {
        }

        public uint TickRate => m_TickRate;

        public double Time => m_TimeSec;

        public float TimeAsFloat => (float)m_TimeSec;

        public double FixedTime => m_TickRate == 0 ? 0 : Tick * FixedDeltaTimeAsDouble;

        public float FixedDeltaTime => (float)FixedDeltaTimeAsDouble;

        public double FixedDeltaTimeAsDouble => m_TickRate == 0 ? 0 : 1.0 / m_TickRate;

        /// <summary>
        /// Floors time times rate, so a negative time rounds down, where Netcode truncates toward
        /// zero and rounds a fraction of .999999999999 or more up.
        /// </summary>
        public int Tick => m_TickRate == 0 ? 0 : (int)Math.Floor(m_TimeSec * m_TickRate);

        public double TickOffset => m_TimeSec - FixedTime;

        public NetworkTime ToFixedTime() => new NetworkTime(m_TickRate, FixedTime);

        public static NetworkTime operator -(NetworkTime a, NetworkTime b) => new NetworkTime(a.TickRate, a.Time - b.Time);

        public static NetworkTime operator +(NetworkTime a, NetworkTime b) => new NetworkTime(a.TickRate, a.Time + b.Time);

        public static NetworkTime operator +(NetworkTime a, double b) => new NetworkTime(a.TickRate, a.Time + b);

        public static NetworkTime operator -(NetworkTime a, double b) => new NetworkTime(a.TickRate, a.Time - b);
    }
}
