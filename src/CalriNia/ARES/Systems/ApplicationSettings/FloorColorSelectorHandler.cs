using CalriNia.Services.ApplicationSettingsProvider;
using Zenject;

namespace CalriNia.ARES.Systems.ApplicationSettings
{
	/// <summary>
	/// The floor colour buttons of the VR settings. The selected button index is the stored
	/// setting that SkyboxGround reads back into a colour.
	/// </summary>
	public class FloorColorSelectorHandler : ColorSelectorHandler
	{
		[Inject]
		private SettingsIOMediator _settingsIOMediator;

		public void SaveFloorColorSetting()
		{
			var serializer = new AresSettingSerializer(SettingCategory.VirtualReality.Id, _settingsIOMediator);
			serializer.SetIntData(SettingCategory.VirtualReality.SKYBOX_GROUND_UI_SELECTED_COLOR, SelectedIndex);
		}
	}
}
