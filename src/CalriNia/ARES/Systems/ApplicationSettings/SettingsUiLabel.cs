using CalriNia.VeldeLin.Core.GUI;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;

namespace CalriNia.ARES.Systems.ApplicationSettings
{
	/// <summary> Label object for menu options </summary>
	public class SettingsUiLabel : CalriNiaGUIElement
	{
		public GameObject TitleLabel;

		/// <summary> Setting up label </summary>
		public void SetLabelText(LocalizedString title)
		{
			AddLocaIDToLocalizedContent(TitleLabel, title);
		}

		/// <summary> Enable localisation for this label </summary>
		public void EnableLocalization(bool setEnabled)
		{
			// Includes inactive children. Throws if TitleLabel has no LocalizeStringEvent anywhere
			// below it.
			TitleLabel.GetComponentInChildren<LocalizeStringEvent>(true).enabled = setEnabled;
		}

		public string GetLabelText()
		{
			// Reads TMP_Text on TitleLabel itself, not its children, and returns whatever text is
			// shown now.
			return TitleLabel.GetComponent<TMP_Text>().text;
		}
	}
}
