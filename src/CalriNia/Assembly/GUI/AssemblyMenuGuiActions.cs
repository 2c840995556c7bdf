/*
 * Action set for the assembly menu, adding nothing to the base.
 */
using CalriNia.VeldeLin.Core.GUI;

namespace CalriNia.Assembly.GUI
{
	public class AssemblyMenuGuiActions : CalriNiaGUIActions
	{
		public AssemblyMenuGuiActions() {}
	}
}
