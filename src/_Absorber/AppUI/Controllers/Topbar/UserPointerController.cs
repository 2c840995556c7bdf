/*
 * Keeps a toggle in step with the camera pointer status on the input action-map singleton: Bind
 * reads the status into the toggle, and each toggle change writes it back.
 */
using _Absorber.AppUI.Builder.Elements.Toggle;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.InputManager.ActionMaps;
using JetBrains.Annotations;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Controllers.Topbar;

[UsedImplicitly]
public class UserPointerController : IconToggleControllerBase
{
    public override void Bind()
    {
        base.Bind();
        Element.SetValueWithoutNotify(ActionMapContainer.Instance.Camera.CameraPointerStatus);
    }

    protected override void OnStateChanged(bool isOn)
    {
        ActionMapContainer.Instance.Camera.CameraPointerStatus = isOn;
    }
}
