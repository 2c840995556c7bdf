using System;

namespace _Absorber.Settings.Templates
{
    [Serializable]
    public class ServerSettings
    {
        /// <summary>
        /// Netcode server address and port.
        /// </summary>
        public string ServerIP;
        public ushort ServerPort;

        /// <summary>
        /// Device and simulator link: messages arrive on IMessageListenPort, requests go to
        /// SimulationIP on IMessageRequestPort.
        /// </summary>
        public string SimulationIP;
        public int IMessageListenPort;
        public int IMessageRequestPort;

        public int HttpTimeOutSeconds;

        /// <summary>
        /// Address of the weather server the host asks for the map centre's current weather
        /// (OpenWeatherMap's current-weather API under this address); no default.
        /// </summary>
        public string WeatherServerPath;

        /// <summary>
        /// Treats the app as offline (no internet services) whatever the connection check says.
        /// </summary>
        public bool ForceOffline;
    }
}
