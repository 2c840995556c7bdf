/*
 * Fills a popup's list view with context-menu options and closes the popup when an option is
 * picked or focus leaves it. OnSerialize must run before Bind, because Bind works on the captured
 * popup element. Bind wires focus handling and the list callbacks, then marks the shared popup
 * data as showing. Closing only clears that data's showing flag and raises its closed callback;
 * Unbind removes the blur listener.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Absorber.AppUI.Builder.Elements.Popup;
using _Absorber.AppUI.Builder.Elements.Toggle;
using _Absorber.AppUI.Controllers.ContextOption;
using _Absorber.AppUI.Utility;
using _Absorber.AppUI.Utility.Element;
using _Absorber.Core.Popup;
using _Absorber.Core.Popup.Abstract;
using _Absorber.Infrastructure.UI.ContextMenu;
using Ulink.Runtime;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Controllers.Popup;

[Obsolete]
public class ContextOptionsPopupController : IUlinkController
{
    private ContextOptionsPopupElement _popup;
    private readonly IPopupData _data;
    private readonly List<IContextMenuOption> _options;

    public bool RuntimeOnly { get; }

    public ContextOptionsPopupController(IPopupData data, IEnumerable<IContextMenuOption> options)
    {
        _data = data;
        // Only options reporting IsValid are kept, copied once into a list so the index passed to
        // BindItem addresses the same items the list view shows.
        _options = options.Where(x => x.IsValid).ToList();
    }

    public void OnSerialize(VisualElement element)
    {
        if (element is not ContextOptionsPopupElement popupElement)
        {
            throw new MissingVisualElement(nameof(element));
        }

        _popup = popupElement;
    }

    public void Bind()
    {
        _popup.IsFocusable(true);
        _popup?.RegisterCallback<BlurEvent>(OnLoseFocus);

        _popup.Focus();

        var listView = _popup.View;
        listView.makeItem = MakeItem;
        listView.bindItem = BindItem;
        listView.itemsSource = _options;

        _data.IsShowing = true;
        _data.Initialized?.Invoke();
        _popup.Focus();
    }

    public void Unbind()
    {
        _popup?.UnregisterCallback<BlurEvent>(OnLoseFocus);
    }

    private VisualElement MakeItem()
    {
        var itemElement = new SimpleRowItemElement();
        var itemController = new ContextOptionItemController(itemElement);
        // The row's controller is kept in userData so BindItem can find it again when the list
        // view reuses this row for another index.
        itemElement.userData = itemController;

        itemController.OptionSelected += OnOptionSelected;

        return itemElement;
    }

    private void BindItem(VisualElement item, int index)
    {
        if (item.userData is ContextOptionItemController controller)
        {
            controller.Initialize(_options[index]);
        }
    }

    private void OnLoseFocus(BlurEvent evt)
    {
        var currentTarget = (VisualElement)evt.currentTarget;
        // Blur caused by focus moving to an element inside the popup, such as one of its rows,
        // keeps it open; focus moving elsewhere or to nothing closes it.
        if (evt.relatedTarget is VisualElement relatedTarget && currentTarget.Contains(relatedTarget))
        {
            return;
        }

        ClosePopup();
    }


    private void OnOptionSelected()
    {
        ClosePopup();
    }

    private void ClosePopup()
    {
        _data.IsShowing = false;
        _data.OnClosed?.Invoke();
    }
}
