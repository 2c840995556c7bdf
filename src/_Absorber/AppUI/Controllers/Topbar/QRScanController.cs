/*
 * Opens a QR scanning popup when the bound element is clicked. One ElementPopup wrapping a
 * QRScanElement is created per controller and reused for every click. The element receives
 * ClosePopup so it can close the popup that hosts it.
 */
using System;
using _Absorber.AppUI.Builder.Elements.Popup;
using _Absorber.AppUI.Builder.Elements.Toggle;
using _Absorber.AppUI.Views;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Popup;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Ulink.Runtime;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Controllers.Topbar;

[AbsLog]
public class QRScanController : IUlinkController
{
    private VisualElement _root;
    private readonly _Absorber.Infrastructure.Popup.PopupData _popup;

    public bool RuntimeOnly { get; }
    
    public QRScanController()
    {
        _popup = new ElementPopup(new QRScanElement(ClosePopup));
    }

    public void OnSerialize(VisualElement element)
    {
        _root = element;
    }

    public void Bind()
    {
        // The null-conditional skips registration when OnSerialize supplied no element, so clicks
        // then open nothing.
        _root?.RegisterCallback<ClickEvent>(OnButtonClicked);
    }

    public void Unbind()
    {
        _root?.UnregisterCallback<ClickEvent>(OnButtonClicked);
    }
    
    private void OnButtonClicked(ClickEvent evt)
    {
        _popup.Show();
    }
    
    private void ClosePopup()
    {
        _popup.Close();
    }

    private static ILogger Logger => _loggerLazy.Value;
    private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<QRScanController>());

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    private static void OnRuntimeInitializeOnLoadMethod()
    {
        // Replaces an already-created logger at play start so it is not carried over from an
        // earlier run.
        if (_loggerLazy.IsValueCreated)
        {
            _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<QRScanController>());
        }
    }
        
}
