/*
 * Panel component exposing its detachable menu and initializing its training-mode tab header when
 * awakened.
 */
using CalriNia.ARES.Systems.Hierarchy;
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.Assembly.GUI
{
	public class AssemblyMenuGuiPanel : CalriNiaGUIElement
	{
		[field: SerializeField] public DetachableMenu DetachableMenu { get; private set; }
		
		[SerializeField] private TabHeaderHandler _trainingModeTabHandler = null;

		private void Awake()
		{
			_trainingModeTabHandler.Initialize();
		}
	}
}
