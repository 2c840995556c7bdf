using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Definitions.UserInterface;
using UnityEngine;

namespace CalriNia.ARES.Systems.ApplicationSettings
{
	/// <summary>
	/// Holds the scene references of a settings panel. T ties the panel to a mediator type, and no
	/// behaviour is added here.
	/// </summary>
	public abstract class SettingsGUIBehaviour<T> : CalriNiaGUIElement where T : BaseCalriNiaGUIMediator
	{
		/// <summary> Tab reference </summary>
		public RectTransform SettingsHeaderParent;

		/// <summary> Tab's content reference </summary>
		public RectTransform SettingsItemsParent;

		/// <summary> Should save all containers to its providers </summary>
		public CalriNiaAction SaveButton;

		/// <summary> Reset content to certain settingsProviders </summary>
		public CalriNiaAction ResetButton;

		/// <summary>
		/// Should enable this block while all clickable components should not be clickable
		/// under special states (dependencies)
		/// </summary>
		public RectTransform Blocker;
	}
}
