/*
 * Topbar settings button controller: a click on the bound element only writes an information log
 * entry through the class's lazily created logger.
 */
using System;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.Popup;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Ulink.Runtime;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UIElements;
using CommandStream = Doozy.Runtime.Signals.StreamId.CommandStream;
using ZLogger;

namespace _Absorber.AppUI.Controllers.Topbar;

[AbsLog]
public class SettingsController : IUlinkController
{
    private VisualElement _root;

    public bool RuntimeOnly { get; }

    public void OnSerialize(VisualElement element)
    {
        _root = element;
    }

    public void Bind()
    {
        // Unbind unregisters from whatever _root holds at that moment, so it needs the same
        // element reference that Bind registered on.
        _root?.RegisterCallback<ClickEvent>(OnSettingsClicked);
    }

    public void Unbind()
    {
        _root?.UnregisterCallback<ClickEvent>(OnSettingsClicked);
        
    }
    
    private void OnSettingsClicked(ClickEvent evt)
    {
        Logger.ZLogInformation($"Clicked settings");  
    }

    private static ILogger Logger => _loggerLazy.Value;
    private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<SettingsController>());

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    private static void OnRuntimeInitializeOnLoadMethod()
    {
        // At subsystem registration on play start, a logger created in a previous run is dropped
        // so the first log call builds a new one.
        if (_loggerLazy.IsValueCreated)
        {
            _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<SettingsController>());
        }
    }
}
