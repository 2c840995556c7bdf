/*
 * Message popup controller that first applies the base class's shared header, button and
 * showing-state setup. When the data is a MessagePopup it then puts the localized content into the
 * popup's content label; for other data the label is left untouched.
 */
using System;
using _Absorber.AppUI.Builder.Elements.CompoundComponents;
using _Absorber.AppUI.Builder.Elements.CompoundComponents.Footer;
using _Absorber.AppUI.Builder.Elements.CompoundComponents.Header;
using _Absorber.AppUI.Builder.Elements.Popup;
using _Absorber.AppUI.Utility;
using _Absorber.AppUI.Utility.Element;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Popup;
using _Absorber.Infrastructure.Popup;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Ulink.Runtime;
using UnityEngine;
using UnityEngine.UIElements;
using IPopupData = _Absorber.Core.Popup.Abstract.IPopupData;

namespace _Absorber.AppUI.Controllers.Popup;

[AbsLog]
public class MessagePopupController : PopupControllerBase<MessagePopupElement>
{

    public MessagePopupController(IPopupData data) : base(data)
    {
    }

    public override void Bind()
    {
        base.Bind();
        
        if (Data is MessagePopup msgPopup)
        {
            Popup.ContentLabel.LocalizedText = msgPopup.LocalizedContent;
        }
    }

    private static ILogger Logger => _loggerLazy.Value;
    private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<MessagePopupController>());

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    private static void OnRuntimeInitializeOnLoadMethod()
    {
        // Unity runs this at subsystem registration when play starts; if a logger was already
        // created in an earlier run whose static state survived, the Lazy is replaced so the next
        // use builds a new one.
        if (_loggerLazy.IsValueCreated)
        {
            _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<MessagePopupController>());
        }
    }
}
