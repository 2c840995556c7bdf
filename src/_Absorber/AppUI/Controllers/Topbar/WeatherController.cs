/*
 * Toggle controller whose state changes have no effect, since OnStateChanged is empty.
 */
using _Absorber.AppUI.Builder.Elements.Toggle;
using JetBrains.Annotations;
using UnityEngine;

namespace _Absorber.AppUI.Controllers.Topbar;

[UsedImplicitly]
public class WeatherController : IconToggleControllerBase
{
    protected override void OnStateChanged(bool isOn) { }
}
