using System;
using _Absorber.Infrastructure.Managers.Absorber;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using _Absorber.Infrastructure.Network.ConnectionApproval;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;

namespace Absorber.Player
{
    /// <summary>What a started Absorber player holds: the scene's root objects the host built, and the frame loop.</summary>
    public sealed class AbsorberSession
    {
        public AbsorberSession(AbsorberStartOptions options) => Options = options;

        public AbsorberStartOptions Options { get; }
        public NetworkManager NetworkManager { get; internal set; }
        public UnityTransport Transport { get; internal set; }
        public AbsorberConnectionApproval ConnectionApproval { get; internal set; }
        public ApplicationSettingsManager SettingsManager { get; internal set; }
        public AbsorberBootstrapper Bootstrapper { get; internal set; }

        /// <summary>Runs frames until the condition holds, the app quits, or the time is up (real seconds).</summary>
        public bool RunUntil(Func<bool> condition, double maxSeconds = 30)
        {
            var started = DateTime.UtcNow;
            while (!condition())
            {
                if (!Engine.Tick()) return condition();
                if ((DateTime.UtcNow - started).TotalSeconds > maxSeconds) return false;
                System.Threading.Thread.Sleep(5);
            }
            return true;
        }

        /// <summary>Quits the app as its own code would (Application.Quit) and returns the exit code the player ends with.</summary>
        public int Quit(int exitCode = 0)
        {
            Application.Quit(exitCode);
            Engine.Tick();
            return Engine.ExitCode;
        }
    }
}
