/*
 * Remembers one integer setting by category and field and writes OriginalValue back through the
 * settings provider when Reset is called, ignoring whether the write succeeded.
 */
using CalriNia.VeldeLin.Core.Services;

namespace CalriNia.Services.MultiUser.SubServices.SessionHandler
{
    public class SettingsResetData
    {
        public string SettingsCategory;
        public string SettingsField;
        public int OriginalValue;
        private readonly ICalnoDexSettingsProvider _settingsProvider;

        public SettingsResetData(ICalnoDexSettingsProvider settingsProvider)
        {
            _settingsProvider = settingsProvider;
        }
        public void Reset()
        {
            _settingsProvider.TrySetValueToSettings(SettingsCategory, SettingsField, OriginalValue, false);
        }
    }
}
