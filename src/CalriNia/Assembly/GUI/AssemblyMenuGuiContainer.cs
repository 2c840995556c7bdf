/*
 * Serializable container that tells the GUI framework to build an AssemblyMenuGuiController for
 * its profile.
 */
using System;
using CalriNia.ARES.GlobalGUI;
using Microsoft.MixedReality.Toolkit.Utilities;

namespace CalriNia.Assembly.GUI
{
	[Serializable]
	public class AssemblyMenuGuiContainer : ARESBaseCalriNiaGUIContainer<AssemblyMenuGuiProfile>
	{
		protected override SystemType GetGUIControllerType => typeof(AssemblyMenuGuiController);
	}
}
