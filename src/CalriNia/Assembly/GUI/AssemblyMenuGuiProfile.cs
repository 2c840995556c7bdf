/*
 * Asset profile holding the panel prefab that AssemblyMenuGuiController instantiates.
 */
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.Assembly.GUI
{
	[CreateAssetMenu(menuName = "CalriNia/Assembly Extension/Assembly Menu GUI Profile", fileName = "AssemblyMenuGuiProfile.asset")]
	public class AssemblyMenuGuiProfile : BaseCalnoDexGUIProfile
	{
		public AssemblyMenuGuiPanel AssemblyMenuGuiPanel;
	}
}
