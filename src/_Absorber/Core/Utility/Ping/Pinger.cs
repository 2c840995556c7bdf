/*
 * Checks whether a host answers a ping, either a default host fixed at construction or one given
 * per call. Both public checks go through PingConnection, which sends one synchronous ping on a
 * single shared Ping instance and turns any failure into false. Dispose releases that Ping, after
 * which checks fail inside the try and return false.
 */
#region USING_DIRECTIVES

using System;
using System.Net.NetworkInformation;
using _Absorber.Core.Extensions.Logging;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
using ZLogger;

#endregion

namespace _Absorber.Core.Utility.Ping 
{
    [AbsLog]
    public class Pinger: IDisposable
    {
        #region MEMBERS

        private readonly string _hostAddress;
        private readonly System.Net.NetworkInformation.Ping _ping = new System.Net.NetworkInformation.Ping();

        #endregion

        #region CONSTRUCTOR
        public Pinger(string hostAddress = "")
        {
            Logger.ZLogTrace($"Pinger Init");

            _hostAddress = hostAddress;
        }

        #endregion

        #region INTERFACE

        /// <summary>
        /// Check Connection to the specified host URL.
        /// </summary>
        /// <param name="hostAddress">The host.</param>
        public bool CheckConnectionTo(string hostAddress) {
            return PingConnection(hostAddress);
        }

        /// <summary>
        /// Check connection to the default host, which is set in the constructor.
        /// </summary>
        public bool CheckConnection() 
        {
            Logger.ZLogTrace($"Pinger CheckConnection");
            // A null, empty or whitespace-only default host, including the constructor's empty
            // default, is refused without sending a ping.
            if (string.IsNullOrWhiteSpace( _hostAddress ) ) 
            {
                Logger.ZLogWarning($"Didn't setup default host value.");
                return false;
            }

            return PingConnection(_hostAddress);
        }

        #endregion
        
        #region IDISPOSABLE
        
        public void Dispose(){
            Logger.ZLogTrace($"Pinger Dispose");
            _ping?.Dispose();
        }
        
        #endregion

        #region HELPER_METHODS

        private bool PingConnection(string hostAddress)
        {
	        Logger.ZLogTrace($"Pinger PingConnection({hostAddress})");
            try {
                // Blocks the calling thread until a reply arrives or the default timeout ends; any
                // status other than Success, such as TimedOut, counts as no connection.
                var reply = _ping.Send(hostAddress);
                return ( reply.Status == IPStatus.Success );
            }
            catch ( Exception ) {
                return false;
            }
        }

        #endregion

        #region LOGGING

        private static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// Runs at Unity's subsystem registration; if a logger was already created, the Lazy is
        /// replaced so the next use fetches a fresh one.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod() {
            if (_loggerLazy.IsValueCreated){
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<Pinger>());
            }
        }
        private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<Pinger>());

        #endregion
    }
}
