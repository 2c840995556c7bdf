/*
 * Icon toggle controller that does nothing when its toggle state changes.
 */
namespace _Absorber.AppUI.Controllers.Topbar
{
	public class PaintToolController : IconToggleControllerBase
	{
		protected override void OnStateChanged(bool isOn) { }
	}
}
