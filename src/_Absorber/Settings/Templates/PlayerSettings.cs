using System;

namespace _Absorber.Settings.Templates
{
    [Serializable]
    public class PlayerSettings
    {
        public string PlayerName;

        /// <summary>
        /// When set, this player starts as the host.
        /// </summary>
        public bool IsHost;

        /// <summary>
        /// Holographic Remoting target and its video stream.
        /// </summary>
        public string HololensIpAddress;
        public uint HololensBitRate;
        public string HololensVideoCodec;

        public ushort AudioPort;
    }
}
