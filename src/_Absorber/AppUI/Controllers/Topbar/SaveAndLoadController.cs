/*
 * Forwards clicks on the serialized element as an OpenSaveMenu command signal. Bind and Unbind add
 * and remove the same click handler, and both do nothing until OnSerialize has stored an element.
 */
using Doozy.Runtime.Signals;
using JetBrains.Annotations;
using Ulink.Runtime;
using UnityEngine;
using UnityEngine.UIElements;
using CommandStream = Doozy.Runtime.Signals.StreamId.CommandStream;

namespace _Absorber.AppUI.Controllers.Topbar;

[UsedImplicitly]
public class SaveAndLoadController : IUlinkController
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
        // Removal works because a delegate made from the same instance method compares equal to
        // the one that was registered.
        _root?.UnregisterCallback<ClickEvent>(TakeSnapshot);
    }
    
    


    private void TakeSnapshot(ClickEvent evt)
    {
        // The empty string is the signal message; only the stream id matters to receivers.
        Signal.Send(CommandStream.OpenSaveMenu, "");
    }
}
