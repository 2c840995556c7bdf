using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.GlobalGUI.VirtualKeyboard
{
	/// <summary>
	/// Profile asset for the virtual keyboard, created from the CalriNia/ARES asset menu.
	/// </summary>
	[CreateAssetMenu(menuName = "CalriNia/ARES/Global GUI/Virtual Keyboard GUI Profile", fileName = "VirtualKeyboardGUIProfile.asset", order = 0)]
	public class VirtualKeyboardGUIProfile : BaseCalnoDexGUIProfile
	{
		public GameObject KeyboardPrefab;
	}
}
