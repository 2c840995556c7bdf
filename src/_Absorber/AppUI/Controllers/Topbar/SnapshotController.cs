/*
 * Turns a click on the bound element into a screenshot command. It sends a Doozy signal on the
 * Screenshot command stream, and whichever listener handles that stream does the capture.
 */
using System;
using _Absorber.Core.Extensions.Logging;
using Doozy.Runtime.Signals;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Ulink.Runtime;
using UnityEngine;
using UnityEngine.UIElements;
using CommandStream = Doozy.Runtime.Signals.StreamId.CommandStream;

namespace _Absorber.AppUI.Controllers.Topbar;

[AbsLog]
public class SnapshotController : IUlinkController
{
    private VisualElement _root;

    public bool RuntimeOnly { get; }
    
    public void OnSerialize(VisualElement element)
    {
        _root = element;
    }

    public void Bind()
    {
        _root?.RegisterCallback<ClickEvent>(TakeSnapshot);
    }

    public void Unbind()
    {
        _root?.UnregisterCallback<ClickEvent>(TakeSnapshot);
    }
    
    


    private void TakeSnapshot(ClickEvent evt)
    {
        // The signal carries a boolean false; this controller neither waits for nor checks any
        // result.
        Signal.Send(CommandStream.Screenshot, false, "");
    }
    
    private static ILogger Logger => _loggerLazy.Value;
    private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<SnapshotController>());

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    private static void OnRuntimeInitializeOnLoadMethod()
    {
        // Renews the logger holder at play start if one was already created, so a logger is not
        // reused across runs.
        if (_loggerLazy.IsValueCreated)
        {
            _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<SnapshotController>());
        }
    }
}
