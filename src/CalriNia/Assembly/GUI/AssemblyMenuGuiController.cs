/*
 * Controller that builds and tears down the assembly menu panel from its profile. InitializeGUI
 * instantiates the panel prefab only while no panel exists, so repeated calls reuse it. DestroyGui
 * reverses this, and the return value of each is the panel's detachable menu, or null when there
 * was nothing to destroy.
 */
using CalriNia.ARES.GlobalGUI.DetachableGUIElement;
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.Assembly.GUI
{
	public class AssemblyMenuGuiController : ARESDetachableMenuGUIController
	{
		private AssemblyMenuGuiProfile _guiProfile = null;
        
		private AssemblyMenuGuiPanel _assemblyMenuGuiPanel = null;

		public AssemblyMenuGuiController(AssemblyMenuGuiProfile profile, AssemblyMenuGuiActions guiActions) : base(
			guiActions)
		{
			_guiProfile = profile;
		}

		protected override ICalriNiaGUIElement InitializeGUI()
		{
			if (!_assemblyMenuGuiPanel)
			{
				_assemblyMenuGuiPanel = Object.Instantiate(_guiProfile.AssemblyMenuGuiPanel);
				base.InitializeGUI(_assemblyMenuGuiPanel.gameObject);
			}

			return _assemblyMenuGuiPanel.DetachableMenu;
		}

		protected override ICalriNiaGUIElement DestroyGui()
		{
			if (_assemblyMenuGuiPanel)
			{
				var assemblyMenuGuiPanel = _assemblyMenuGuiPanel;
				// The field is cleared before the base destroys the object, so a later
				// InitializeGUI builds a fresh panel instead of reusing a destroyed one.
				_assemblyMenuGuiPanel = null;
				base.DestroyGui(assemblyMenuGuiPanel.gameObject, true);
				return assemblyMenuGuiPanel.DetachableMenu;
			}
			return null;
		}
	}
}
