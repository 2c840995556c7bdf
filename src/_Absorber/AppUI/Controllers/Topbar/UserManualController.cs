/*
 * Opens the user manual when the bound element is clicked. The link comes from a localized string
 * resolved at click time, so it follows the current locale. It is opened only while the
 * application settings report a connected online status; any other status only writes an
 * information log entry.
 */
using System;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Ulink.Runtime;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UIElements;
using ZLogger;

namespace _Absorber.AppUI.Controllers.Topbar;

[AbsLog]
[UsedImplicitly]
public class UserManualController : IUlinkController
{
    private VisualElement _root;
    private static readonly LocalizedString ManualOnlinePath = Locale_Links.UserManual;

    public bool RuntimeOnly { get; }

    public void OnSerialize(VisualElement element)
    {
        _root = element;
    }

    public void Bind()
    {
        _root?.RegisterCallback<ClickEvent>(OpenUserManual);
    }

    public void Unbind()
    {
        _root?.UnregisterCallback<ClickEvent>(OpenUserManual);
    }
    
    private void OpenUserManual(ClickEvent evt)
    {
        // The singleton's current value is read on every click, so a change in connectivity takes
        // effect on the next click.
        if (ApplicationSettingsManager.Instance.CurrentOnlineStatus is ApplicationSettingsManager.OnlineStatus.Connected)
        {
            OpenOnlineManual();
            return;
        }
        Logger.ZLogInformation($"Open the Manual from the Launcher");
       
    }
    
    private void OpenOnlineManual()
    {
        // Application.OpenURL hands the resolved link to the platform, usually the default
        // browser.
        UnityEngine.Application.OpenURL(ManualOnlinePath.GetLocalizedString());
    }

    private static ILogger Logger => _loggerLazy.Value;
    private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<UserManualController>());

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    private static void OnRuntimeInitializeOnLoadMethod()
    {
        if (_loggerLazy.IsValueCreated)
        {
            _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<UserManualController>());
        }
    }
}
