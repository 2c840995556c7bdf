/*
 * Shared base for popup controllers that drive a popup element from a popup data object.
 * OnSerialize stores the element, Bind sets the header and the optional OK and Cancel buttons from
 * the data and marks it showing, and Unbind detaches the same handlers. Every close path goes
 * through ClosePopup, which clears IsShowing and raises OnClosed. The generic class accepts only
 * popups with a GenericHeader and an OkCancelButtonGroupElement footer, so Header and Footer are
 * available.
 */
using System;
using _Absorber.AppUI.Builder.Elements.CompoundComponents;
using _Absorber.AppUI.Builder.Elements.CompoundComponents.Footer;
using _Absorber.AppUI.Builder.Elements.CompoundComponents.Header;
using _Absorber.AppUI.Utility.Element;
using _Absorber.Core.Popup;
using _Absorber.Core.Popup.Abstract;
using _Absorber.Infrastructure.Popup;
using JetBrains.Annotations;
using Ulink.Runtime;
using UnityEngine;
using UnityEngine.UIElements;
using IPopupData = _Absorber.Core.Popup.Abstract.IPopupData;

namespace _Absorber.AppUI.Controllers.Popup;

public abstract class PopupControllerBase : IUlinkController
{
    protected readonly IPopupData Data;

    public abstract void OnSerialize(VisualElement element);
    public abstract void Bind();
    public abstract void Unbind();

    public virtual bool RuntimeOnly { get; }

    protected PopupControllerBase(IPopupData data)
    {
        Data = data;
    }

    protected virtual void ClosePopup()
    {
        Data.IsShowing = false;
        Data.OnClosed?.Invoke();
    }
}

public abstract class PopupControllerBase<T> : PopupControllerBase
    where T : GenericPopupMenu<GenericHeader, OkCancelButtonGroupElement>
{
    protected T Popup;

    protected PopupControllerBase(IPopupData data) : base(data)
    {
    }

    public override void OnSerialize(VisualElement element)
    {
        if (element is not T popup)
            throw new ArgumentNullException(nameof(element), $"Popup element must be of type {typeof(T).Name}");

        Popup = popup;
    }

    public override void Bind()
    {
        Popup.MakeDraggable();
        Popup.Header.SetPopupType(Data.Type);

        // Data must implement ILocalizedPopup or the cast throws. A custom title wins; otherwise
        // the title follows the message type, and any type other than Warning or Error shows the
        // Info title.
        Popup.Header.LocalizedText = ((ILocalizedPopup)Data).LocalizedCustomTitle ?? Data.Type switch
        {
            PopupMessageType.Info => Locale_Popup.Info,
            PopupMessageType.Warning => Locale_Popup.Warning,
            PopupMessageType.Error => Locale_Popup.Error,
            _ => Locale_Popup.Info
        };
        Popup.Header.OnCloseButtonClicked += ClosePopup;

        if (Data is IPopupButtons popupButtons)
        {
            // A button is wired only when it has a callback or a label. With a label but no OnOk,
            // adding the null callback changes nothing and OK just closes. The callback is added
            // before ClosePopup, so on click it runs first.
            if (popupButtons.OnOk != null || ((ILocalizedPopupButtonLabels)popupButtons).LocalizedOkButtonLabel != null)
            {
                Popup.Footer.OkButton.LocalizedText = ((ILocalizedPopupButtonLabels)popupButtons).LocalizedOkButtonLabel ?? new();
                Popup.Footer.OkButton.clicked += popupButtons.OnOk;
                Popup.Footer.OkButton.clicked += ClosePopup;
            }

            if (popupButtons.OnCancel != null || ((ILocalizedPopupButtonLabels)popupButtons).LocalizedCancelButtonLabel != null)
            {
                Popup.Footer.CancelButton.LocalizedText = ((ILocalizedPopupButtonLabels)popupButtons).LocalizedCancelButtonLabel ?? new();
                Popup.Footer.CancelButton.clicked += popupButtons.OnCancel;
                Popup.Footer.CancelButton.clicked += ClosePopup;
            }
        }
        

        Data.IsShowing = true;
        Data.Initialized?.Invoke();
    }

    public override void Unbind()
    {
        // Removing a handler that was never added does nothing, so these lines also hold when a
        // button was left unwired in Bind.
        Popup.Header.OnCloseButtonClicked -= ClosePopup;
        Popup.Footer.OkButton.clicked -= ClosePopup;
        Popup.Footer.CancelButton.clicked -= ClosePopup;

        if (Data is IPopupButtons popupButtons)
        {
            Popup.Footer.OkButton.clicked -= popupButtons.OnOk;
            Popup.Footer.CancelButton.clicked -= popupButtons.OnCancel;
        }
    }
}
