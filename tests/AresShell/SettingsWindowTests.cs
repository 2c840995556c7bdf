using System.IO;
using System.Linq;
using CalriNia.ARES.GlobalGUI.Toggles;
using CalriNia.ARES.Systems.ApplicationSettings;
using CalriNia.VeldeLin.Core.Application;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.AresShell
{
    /// <summary>
    /// The settings window: a tab per category with exposed settings; a category's tab shows a row per setting with its widget;
    /// a widget's change is the setting's new value until saved - the save button writes the category to the user's settings
    /// file and closes the window, while closing with unsaved changes asks, and "discard" puts the saved values back.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class SettingsWindowTests
    {
        private readonly AresAppFixture _app;
        public SettingsWindowTests(AresAppFixture app) => _app = app;

        // A category of the app's settings with a bool (its last two tabs are the AR and VR ones, offered by device type).
        private const string Category = "VirtualReality";
        private const string Key = "Teleport";

        private static bool Teleport()
        {
            Assert.True(CalnoDex.ApplicationSettingsProvider.TryGetValueFromSettings(Category, Key, out bool value));
            return value;
        }

        /// <summary>The window's tabs, by category (the window keeps their names).</summary>
        private static readonly System.Reflection.FieldInfo Tabs =
            typeof(BaseSettingsWindow<SettingsManager>).GetField("_settingTabs", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

        /// <summary>Opens the window and clicks the category's tab; returns the window.</summary>
        private GameObject OpenOnCategoryTab(SettingsManager settings)
        {
            settings.OpenGUI();
            var window = Object.FindObjectOfType<SettingMenuGUIElement>().gameObject;
            int tab = ((System.Collections.Generic.List<string>)Tabs.GetValue(settings)).IndexOf(Category);
            _app.Session.Click(window.GetComponentInChildren<SettingsMenuFlatHeader>().ConfigTabs[tab].GetComponentInChildren<Microsoft.MixedReality.Toolkit.UI.Interactable>());
            return window;
        }

        [Fact]
        public void SaveWritesTheChangedSettingAndDiscardOnClosePutsTheSavedValueBack()
        {
            Assert.True(_app.AllServicesInitialized);
            var settings = Object.FindObjectOfType<SettingsManager>();
            Assert.True(_app.Session.WaitUntilInitialized(settings));
            Assert.True(_app.Session.TickUntil(() => settings.IsSettingsInitialized));
            string users = CalnoDex.UserManagementService.UserDirectoryPath;
            string userFile = Path.Combine(users, CalnoDex.UserManagementService.GetCurrentUser().Credentials.UserName, "SettingsUser", Category + "Settings.data");
            bool before = Teleport();
            try
            {
                var window = OpenOnCategoryTab(settings);
                var row = Object.FindObjectsOfType<SettingsBoolGUIType>().Single(w => w.Key == Key);
                Assert.Equal(before, (bool)row.Value);
                Assert.Equal("Surrounding", Object.FindObjectsOfType<SettingsIntGUIType>().First().Key);

                row.GetComponentInChildren<CheckmarkToggle>().Toggle();
                Assert.Equal(!before, Teleport());
                Assert.True(_app.Session.TickUntil(() => settings.IsDirty, 5));
                _app.Session.Click(window.Button("Save"));
                Assert.True(_app.Session.TickUntil(() => !settings.IsDirty && Object.FindObjectOfType<SettingMenuGUIElement>() == null, 10));
                Assert.Contains(Key, File.ReadAllText(userFile));

                // Changed again, then closed: the unsaved-changes question's "discard" puts the saved value back.
                window = OpenOnCategoryTab(settings);
                Object.FindObjectsOfType<SettingsBoolGUIType>().Single(w => w.Key == Key).GetComponentInChildren<CheckmarkToggle>().Toggle();
                Assert.Equal(before, Teleport());
                Assert.True(_app.Session.TickUntil(() => settings.IsDirty, 5));
                _app.Session.Click(window.Button("Close"));
                Assert.NotNull(Object.FindObjectOfType<SettingMenuGUIElement>());
                // The question's second button: discard the changes.
                _app.Session.InFrame(settings.CloseButtonNotification.ButtonContainer[1].NotificationCallbackAction);
                Assert.True(_app.Session.TickUntil(() => Teleport() == !before && Object.FindObjectOfType<SettingMenuGUIElement>() == null, 10));
            }
            finally
            {
                if (Object.FindObjectOfType<SettingMenuGUIElement>() != null) _app.Session.InFrame(settings.CloseGUI);
                CalnoDex.ApplicationSettingsProvider.TrySetValueToSettings(Category, Key, before, false);
            }
        }
    }
}
