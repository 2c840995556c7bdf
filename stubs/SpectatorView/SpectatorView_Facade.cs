// Stand-in for the spectator streaming add-on's SpectatorView_Facade (prefab facade over the external WebRTC signalling server "SpectatorServer"): holds what the app hands it; no signalling server runs here.
using System;
using System.Collections.Generic;
using SpectatorView;
using UnityEngine;

public class SpectatorView_Facade : MonoBehaviour
{
    /// <summary>Raised when a spectator connects or disconnects (never here: no spectator can reach this stand-in).</summary>
    public event Action<SpectatorConnectionState> OnSpectatorConnectionChanged;

    /// <summary>The port the signalling server listens on.</summary>
    public int SignalingPort { get; private set; }

    /// <summary>Whether the signalling server would be up: true until ResetSignalingServer, again after TryRestartSignalingServer.</summary>
    public bool IsSignalingServerRunning { get; private set; } = true;

    /// <summary>The addresses ("ip:port - interface") shown to spectators for connecting.</summary>
    public List<string> AvailableIpAddresses { get; set; } = new List<string>();

    public void SetSignalingPort(int port)
    {
        SignalingPort = port;
    }

    /// <summary>Stops the signalling server.</summary>
    public void ResetSignalingServer()
    {
        IsSignalingServerRunning = false;
    }

    /// <summary>Starts the signalling server again if it is stopped; true when it runs afterwards.</summary>
    public bool TryRestartSignalingServer()
    {
        IsSignalingServerRunning = true;
        return IsSignalingServerRunning;
    }
}
