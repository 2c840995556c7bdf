using _Absorber.AppUI.Builder.Elements.Toggle;
using Doozy.Runtime.Signals;
using JetBrains.Annotations;
using UnityEngine.UIElements;
using CommandStream = Doozy.Runtime.Signals.StreamId.CommandStream;

namespace _Absorber.AppUI.Controllers.Topbar;

/// <summary>
/// Avatar toggle: starts in the on state and reports every change as a signal.
/// </summary>
[UsedImplicitly]
public class UserAvatarController : IconToggleControllerBase
{
    public override void Bind()
    {
        base.Bind();
        // Set without notify so binding does not send an AvatarToggle signal on startup.
        Element.SetValueWithoutNotify(true);
    }

    protected override void OnStateChanged(bool isOn)
    {
        Signal.Send(CommandStream.AvatarToggle, isOn, "");
    }
}
