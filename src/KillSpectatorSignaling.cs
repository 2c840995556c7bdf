using UnityEngine;
using System.Diagnostics;
using System;

/// <summary>
/// On Awake, kills every running process whose name is exactly "SpectatorServer". Errors raised
/// while checking or killing one process are logged, and the loop moves on to the next process.
/// </summary>
public class KillSpectatorSignaling : MonoBehaviour
{
    private string SpectatorProcessName = "SpectatorServer";

    void Awake()
    {
        KillAllSpectatorProcesses();
    }
    
    public void KillAllSpectatorProcesses()
    {
        Process[] processes = Process.GetProcesses();
    
        foreach (Process process in processes)
        {
            try
            {
                if (process.ProcessName == SpectatorProcessName && !process.HasExited)
                {
                    UnityEngine.Debug.Log("Found a running SpectatorServer Process. Trying to kill it.", this);
                    process.Kill();
                }
            }
            catch (InvalidOperationException ex)
            {
                UnityEngine.Debug.Log(ex.Message);
                // process has already exited
            }
            catch (Exception e)
            {
                UnityEngine.Debug.Log(e.Message);
            }
        }
    }
}
